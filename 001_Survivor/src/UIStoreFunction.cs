/*
 * Store services for cards, and UIStoreMode, the store's card, item or launch mode.
 */
namespace Survivor
{
    public enum UIStoreFunctions
    {
        RemoveCard,
        SwapCard,
        SellCards,
        EquipCards,
        UpgradeEquipment,
        UpgradeIncrease,
    }
    
    public enum UIStoreMode
    {
        Card,
        Item,
        Launch
    }
}
