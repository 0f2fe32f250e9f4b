namespace Survivor
{
    public enum ActionVisualThrowTrailEffect
    {
        /// <summary>
        /// Trail drawn behind a thrown object. EffectThrowItem turns on the child trail whose
        /// index matches the value; None shows no trail.
        /// </summary>
        None,
    }
}
