namespace Survivor
{
    /// <summary>
    /// Prefix of the keys of random messages: "{type}_{value}", e.g. "AtmosphereRate_Bad".
    /// </summary>
    public enum RandomMessageType
    {
        AtmosphereRate,
    }
}
