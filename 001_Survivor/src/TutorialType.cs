/*
 * Tutorial topics, from block and energy to equipment, increase, the launch store and reload.
 */
namespace Survivor
{
    public enum TutorialType
    {
        Tute_Block,
        Tute_EnemyBlock,
        Tute_Energy,
        Tute_Equipment,
        Tute_GeneralMove,
        Tute_IncreaseInHands,
        Tute_IncreaseOnTile,
        Tute_LaunchStore,
        Tute_ReDrawPile,
        Tute_Reload, // 装填
    }
}
