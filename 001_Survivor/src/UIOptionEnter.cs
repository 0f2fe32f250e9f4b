/*
 * Where the options menu was opened from, and the outcome chosen on leaving it.
 */
namespace Survivor
{
    public enum UIOptionEnterStatus
    {
        MainMenu,
        GameProgressEvent,
        Fighting,
    }

    public enum UIOptionReturnStatus
    {
        Nothing,
        BackMainMenu,
        ExitGame,
        GiveupGame,
        ResetGame,
        BackMainMenuInFighting,
    }
}
