/*
 * Serializable slot holding one Card for IEquippableSlot. It is never a two-hand slot, never
 * reports being used in the round, and counts as empty when card is null.
 */
using UnityEngine;

namespace Survivor
{
    [System.Serializable]
    public class ItemPackInfo : IEquippableSlot
    {
        public Card card;
        /// <summary>
        /// A null card is always accepted; any other card is refused only when it is the exact one
        /// already held.
        /// </summary>
        bool IEquippableSlot.CanEquippable(Card card)
        {
            if (card == null) return true;

            // 這些卡牌不能二次購買
            return this.card != card;
        }

        bool IEquippableSlot.ContainsCard(Card card)
        {
            if (card == null) return false;
            return this.card == card;
        }

        Card IEquippableSlot.GetCard()
        {
            return card;
        }

        bool IEquippableSlot.IsEquippingTwoHand()
        {
            if (card == null) return false;
            return card.isRequireTwoHands;
        }

        bool IEquippableSlot.IsTwoHandSlot()
        {
            return false;
        }

        bool IEquippableSlot.IsUsedInRound(out EquippableCantSwapType type)
        {
            type = EquippableCantSwapType.Used;
            return false;
        }

        /// <summary>
        /// Clears the slot whatever card is passed in.
        /// </summary>
        void IEquippableSlot.RemoveCard(Card card)
        {
            this.card = null;
        }

        void IEquippableSlot.SetCard(Card card)
        {
            this.card = card;
        }

        bool IEquippableSlot.IsEmptySlot()
        {
            return card == null;
        }
    }
}
