/*
 * Serializable pairing of a card asset with how many of it to add; the constructor sets both
 * fields directly.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Survivor {
    [Serializable]
    public class AddableCardData {
        public CardData cardData;
        public int amount = 1;

        public AddableCardData(CardData cardData, int amount) {
            this.cardData = cardData;
            this.amount = amount;
        }
    }
}
