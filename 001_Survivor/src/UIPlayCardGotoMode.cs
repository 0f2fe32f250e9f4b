/*
 * Card goto modes, matching the UICardGoto sounds in GameSFX.
 */
namespace Survivor
{
    public enum UIPlayCardGotoMode
    {
        GetNewCard,
        LevelupCard,
        RemoveCard,
        SwapCard,
        Upgrade
    }
}
