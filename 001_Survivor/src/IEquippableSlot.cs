/*
 * A slot that holds a card which can be swapped; IsUsedInRound's out value says why a swap is
 * blocked.
 */
namespace Survivor
{
    /// <summary>
    /// 是否是可换装的槽
    /// </summary>
    public interface IEquippableSlot
    {
        bool ContainsCard(Card card);
        void RemoveCard(Card card);

        Card GetCard();
        void SetCard(Card card);
        
        bool CanEquippable(Card card);
        bool IsTwoHandSlot();               
        bool IsEquippingTwoHand();
        bool IsUsedInRound(out EquippableCantSwapType type);
        bool IsEmptySlot();
    }
}
