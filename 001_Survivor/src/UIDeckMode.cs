/*
 * Deck view modes: read only, or a card action to pick for.
 */
namespace Survivor
{
    public enum UIDeckMode
    {
        Read,
        SelectCard,
        RemoveCard,
        SwapCard,
        LevelupCard,
        UpgradeEquipment,
        UpgradeIncrease,
        CloneCard,
    }
}
