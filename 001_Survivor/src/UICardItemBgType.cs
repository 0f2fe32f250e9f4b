/*
 * Card background kinds by card category; charm trinkets have a background of their own.
 */
namespace Survivor
{
    public enum UICardItemBgType
    {
        UICard_Action,
        UICard_Equip,
        UICard_Power,
        UICard_Status,
        UICard_Item,
        UICard_GeneralMove,
        UICard_Trinket,
        UICard_Trinket_Charm,
    }
}
