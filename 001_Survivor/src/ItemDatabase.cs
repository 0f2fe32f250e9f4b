using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Equipment, consumables and trinkets by asset name.
    /// </summary>
    [CreateAssetMenu]
    public class ItemDatabase : ScriptableDatabase<CardData>
    {
        public List<CardData> GetAllDatas()
        {
            return new List<CardData>(this.datas);
        }

        public List<CardData> GetAllDatas(CardType cardType)
        {
            return this.datas.FindAll(o => o != null && o.cardType == cardType);
        }

        /// <summary>
        /// Cards of the type at one of the rarities. Given unlockedDatas, a locked card (_isLock)
        /// comes only when it is in that list; without it, locks are not looked at. Cards in
        /// exclude are left out.
        /// </summary>
        public List<CardData> GetDatas(CardType cardType, CardRare[] cardRares, List<CardData> unlockedDatas = null, List<CardData> exclude = null)
        {
            return this.datas.FindAll(o =>
                o != null &&
                o.cardType == cardType &&
                cardRares != null && cardRares.Contains(o.cardRare) &&
                (unlockedDatas == null || !o._isLock || unlockedDatas.Contains(o)) &&
                (exclude == null || !exclude.Contains(o)));
        }
    }
}
