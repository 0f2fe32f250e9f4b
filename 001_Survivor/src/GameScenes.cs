namespace Survivor
{
    /// <summary>
    /// Scene names: the main menu scene and the gameplay scene loaded on top of it.
    /// </summary>
    public static class GameScenes
    {
        public const string Main = "Main";
        public const string GamePlay = "GamePlay";
    }
}
