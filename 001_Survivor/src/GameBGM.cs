/*
 * Music tracks: menu, credits and GPE, then two fight tracks and a boss track for each arena, and
 * the final boss.
 */
namespace Survivor
{
    public enum GameBGM
    {
        Credit,
        FinalBossFight,
        FirstArenaBossFight,
        FirstArenaFight01,
        FirstArenaFight02,
        GPE,
        MainMenu,
        SecondArenaBossFight,
        SecondArenaFight01,
        SecondArenaFight02,
        ThridArenaBossFight,
        ThridArenaFight01,
        ThridArenaFight02
    }
}
