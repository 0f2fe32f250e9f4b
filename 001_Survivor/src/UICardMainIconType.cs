/*
 * Main icon shown on a card, such as attack, defend or first card.
 */
namespace Survivor
{
    public enum UICardMainIconType
    {
        Attack,
        Defend,
        Hemorrhage,
        FirstCard,
        Retain,
        NoCostActOnHit
    }
}
