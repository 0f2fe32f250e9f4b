namespace Survivor
{
    /// <summary>
    /// Build flavour. The shipped build sets Steam in MainController.Awake (BUILD_STEAM).
    /// </summary>
    public enum BuildVersion
    {
        Dev,
        CloseTester,
        GameShow,
        Steam,
        SteamDemo,
        SteamPlaytest,
    }
}
