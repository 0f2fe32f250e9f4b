/*
 * Where a played card goes: destroyed, one of the piles, or recycled.
 */
namespace Survivor
{
    public enum PlayedCardToType
    {
        Destroy,        
        DiscardPile,    
        ExhaustPile,    
        DrawPile,
        Recycle,
    }
}
