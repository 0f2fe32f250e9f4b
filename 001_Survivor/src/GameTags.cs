namespace Survivor
{
    /// <summary>
    /// Tag names set on the characters' and items' GameObjects.
    /// </summary>
    public static class GameTags
    {
        public const string Hero = "Hero";
        public const string Enemy = "Enemy";
        public const string Item = "Item";
    }
}
