using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Cards that just came into the hand, each with the pile object it flies from (may be null).
    /// </summary>
    public class AddCardInfos
    {
        public List<AddCardInfo> infos = new List<AddCardInfo>();

        public AddCardInfos()
        {
        }

        public AddCardInfos(List<Card> cards, GameObject fromPile = null)
        {
            this.AddInfos(cards, fromPile);
        }

        public void AddInfos(List<Card> cards, GameObject fromPile)
        {
            if (cards == null)
            {
                return;
            }

            foreach (Card card in cards)
            {
                this.infos.Add(new AddCardInfo(card, fromPile));
            }
        }

        public bool HasAnyInfos()
        {
            return this.infos.Count > 0;
        }
    }
}
