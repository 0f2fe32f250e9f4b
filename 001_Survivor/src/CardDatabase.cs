using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every deck card (combat, skill, power, status...) by asset name.
    /// </summary>
    [CreateAssetMenu]
    public class CardDatabase : ScriptableDatabase<CardData>
    {
        public CardData GetCardData(string key)
        {
            return this.GetData(key);
        }

        public List<CardData> GetAllDatas()
        {
            return new List<CardData>(this.datas);
        }
    }
}
