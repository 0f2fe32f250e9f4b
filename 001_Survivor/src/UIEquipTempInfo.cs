/*
 * Holds a working copy of a card layout: two hand slots, item-pack and trinket slots, and a list
 * of new or unplaced cards. SwapCard first removes the moving card, and whatever card it replaces,
 * from every container. It then puts each card in the other's slot and sends any hand card
 * displaced by a two-handed card to the new-card list. It returns every card it touched. Slot
 * lists keep fixed positions, and null marks an empty slot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class UIEquipTempInfo
    {
        // coin container
        public int coin;
        // trinket container
        public List<Card> trinkets = new List<Card>();

        /// <summary>
        /// A two-handed card is stored in both leftCard and rightCard at the same time.
        /// </summary>
        public Card leftCard;

        public Card rightCard;

        /// <summary>
        /// Positions 0 to 2 map to ItemPack00 to ItemPack02; removal writes null instead of
        /// shrinking the list, so the other indices stay where they are.
        /// </summary>
        public List<Card> itemPack = new List<Card>();

        /// <summary>
        /// Unplaced cards; the Recycle slot appends here, and any removal also takes the card out
        /// of this list.
        /// </summary>
        public List<Card> newCards = new List<Card>();

        // equipment container
        public UIEquipTempInfo(Card leftCard, Card rightCard, List<Card> itemPack, List<Card> newCards) {
            coin = 0;
            this.leftCard = leftCard;
            this.rightCard = rightCard;
            this.itemPack = itemPack;
            this.newCards = newCards;
        }

        // trinket container
        public UIEquipTempInfo(List<Card> trinkets, List<Card> newCards) {
            coin = 0;
            this.trinkets = trinkets;
            this.newCards = newCards;
        }

        /// <summary>
        /// Returns null when the slot is empty, when its index is past the list's length, or when
        /// the slot type, such as Recycle, has no single card.
        /// </summary>
        public Card GetCardBy(UIEquipSlotType dstSlot) {
            Card card = null;

            switch (dstSlot) {
                case UIEquipSlotType.Left:
                    card = leftCard;
                    break;
                case UIEquipSlotType.Right:
                    card = rightCard;
                    break;
                case UIEquipSlotType.ItemPack00:
                    if (itemPack.Count > 0) {
                        card = itemPack[0];
                    }
                    break;
                case UIEquipSlotType.ItemPack01:
                    if (itemPack.Count > 1) {
                        card = itemPack[1];
                    }
                    break;
                case UIEquipSlotType.ItemPack02:
                    if (itemPack.Count > 2) {
                        card = itemPack[2];
                    }
                    break;
                case UIEquipSlotType.Trinket00:
                    if (trinkets.Count > 0) {
                        card = trinkets[0];
                    }
                    break;
                case UIEquipSlotType.Trinket01:
                    if (trinkets.Count > 1) {
                        card = trinkets[1];
                    }
                    break;
                case UIEquipSlotType.Trinket02:
                    if (trinkets.Count > 2) {
                        card = trinkets[2];
                    }
                    break;
            }
            return card;
        }

        /// <summary>
        /// Example: srcCard sits in ItemPack00 and is two-handed, and it moves to Left, which holds
        /// a one-handed card A, while Right holds B. srcCard fills both hands, A moves to
        /// ItemPack00, B is put down into newCards, and the method returns [srcCard, A, B].
        /// </summary>
        public List<Card> SwapCard(Card srcCard, UIEquipSlotType srcSlot, UIEquipSlotType dstSlot) {
            List<Card> update_card_list = new List<Card>();

            // remove card from all pools
            RemoveCardFromAllEquipables(srcCard);
            update_card_list.Add(srcCard);

            // Read after srcCard has been removed, so if srcCard already sat in dstSlot this
            // returns null and no card is swapped back.
            Card dstCard = GetCardBy(dstSlot);

            if (dstCard != null) {
                // remove card from all pools
                RemoveCardFromAllEquipables(dstCard);
                update_card_list.Add(dstCard);
            }

            List<Card> putdownCards = new List<Card>();
            SetCardToEquipable(srcCard, dstSlot, putdownCards);
            // When the target slot was empty, dstCard is null, so this call does nothing and
            // srcSlot stays empty.
            SetCardToEquipable(dstCard, srcSlot, putdownCards);

            foreach (var card in putdownCards) {
                // 把脱下来的卡牌放到回收区域里
                SetCardToEquipable(card, UIEquipSlotType.Recycle);
                update_card_list.Add(card);
            }

            return update_card_list;
        }

        /// <summary>
        /// Clears every reference to the card, so removing a two-handed card empties both hands;
        /// item and trinket positions are set to null rather than removed.
        /// </summary>
        public void RemoveCardFromAllEquipables(Card removeCard) {
            if (leftCard == removeCard) {
                leftCard = null;
            }
            if (rightCard == removeCard) {
                rightCard = null;
            }
            if (newCards.Contains(removeCard)) {
                newCards.Remove(removeCard);
            }
            for (int i = 0; i < itemPack.Count; i++) {
                if (itemPack[i] == removeCard) {
                    itemPack[i] = null;
                }
            }
            for (int i = 0; i < trinkets.Count; i++) {
                if (trinkets[i] == removeCard) {
                    trinkets[i] = null;
                }
            }
        }

        /// <summary>
        /// A card placed in one hand evicts nothing unless it is two-handed; in that case the other
        /// hand's card is added to putdownCards, when that list is given, and then overwritten.
        /// Placement into an item or trinket slot is skipped if the list is shorter than that
        /// slot's index.
        /// </summary>
        private void SetCardToEquipable(Card card, UIEquipSlotType dstSlot, List<Card> putdownCards = null) {
            if (card == null) {
                return;
            }

            switch (dstSlot) {
                case UIEquipSlotType.Left:
                    leftCard = card;
                    if (card.isRequireTwoHands) {
                        if (rightCard != null && putdownCards != null) {
                            putdownCards.Add(rightCard);
                        }
                        rightCard = card;
                    }
                    break;

                case UIEquipSlotType.Right:
                    rightCard = card;
                    if (card.isRequireTwoHands) {
                        if (leftCard != null && putdownCards != null) {
                            putdownCards.Add(leftCard);
                        }
                        leftCard = card;
                    }
                    break;
                case UIEquipSlotType.Recycle:
                    newCards.Add(card);
                    break;

                case UIEquipSlotType.ItemPack00:
                    if (itemPack.Count > 0) {
                        itemPack[0] = card;
                    }
                    break;
                case UIEquipSlotType.ItemPack01:
                    if (itemPack.Count > 1) {
                        itemPack[1] = card;
                    }
                    break;
                case UIEquipSlotType.ItemPack02:
                    if (itemPack.Count > 2) {
                        itemPack[2] = card;
                    }
                    break;

                case UIEquipSlotType.Trinket00:
                    if (trinkets.Count > 0) {
                        trinkets[0] = card;
                    }
                    break;
                case UIEquipSlotType.Trinket01:
                    if (trinkets.Count > 1) {
                        trinkets[1] = card;
                    }
                    break;
                case UIEquipSlotType.Trinket02:
                    if (trinkets.Count > 2) {
                        trinkets[2] = card;
                    }
                    break;
                // Any other slot type only logs an error, and the card is not placed anywhere.
                default:
                    Debug.LogError("[UIDeckTempInfo] SetCardToEquipable fail, dstPanel: " + dstSlot.ToString());
                    break;
            }
        }
    }
}
