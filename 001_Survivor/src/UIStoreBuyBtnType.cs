/*
 * Store buy button state: priced in coins or in kill coins, or sold out.
 */
namespace Survivor
{
    public enum UIStoreBuyBtnType
    {
        Coin,
        KillCoin,
        SoldOut
    }
}
