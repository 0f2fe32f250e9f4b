namespace Survivor
{
    /// <summary>
    /// Sorting layer names for the sprites of characters, effects and items.
    /// </summary>
    public static class GameSortingLayers
    {
        public const string Character = "Character";
        public const string CharacterDead = "CharacterDead";
        public const string Effect = "Effect";
        public const string Item = "Item";
    }
}
