/*
 * Two currencies: ordinary coins and coins gained by kills.
 */
namespace Survivor
{
    public enum CoinType
    {
        Coin,
        KillCoin
    }
}
