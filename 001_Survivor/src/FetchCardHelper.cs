/*
 * Draws card data at random without replacement, weighting each entry by a parallel chance list
 * that starts at 100 for every entry. The constructor keeps the passed list by reference, so each
 * draw also removes the card from the caller's list. UpdateChancesByDeck lowers the weights of
 * entries already in the deck and builds on the current weights, so calling it again shrinks them
 * further.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Survivor {
    public class FetchCardHelper {
        private List<CardData> srcDatas;
        private List<int> chances;
        static readonly int defaultChance = 100;
        static readonly int minChance = 5;

        /// <summary>
        /// A null or empty list leaves both lists null, so GetOne returns null and Get returns an
        /// empty list.
        /// </summary>
        public FetchCardHelper(List<CardData> srcDatas) {
            if (srcDatas == null || srcDatas.Count <= 0) {
                return;
            }
            this.srcDatas = srcDatas;
            /// init chances
            chances = new List<int>();
            for (int i = 0; i < srcDatas.Count; i++) {
                chances.Add(defaultChance);
            }
        }
        public CardData GetOne() {
            if (srcDatas == null || srcDatas.Count <= 0) {
                return null;
            }
            int totalWeight = 0;
            foreach (var chance in chances) {
                totalWeight += chance;
            }
            CardData cardData = null;
            // Random.Range with ints excludes the upper bound, so with weights [100, 50] the roll
            // is 0 to 149; a roll of 120 passes index 0 (running total 100) and picks index 1
            // (running total 150).
            int randomNumber = Random.Range(0, totalWeight);
            int currentWeight = 0;
            for (int i = 0; i < chances.Count; i++) {
                currentWeight += chances[i];
                if (randomNumber < currentWeight) {
                    cardData = srcDatas[i];
                    srcDatas.RemoveAt(i);
                    chances.RemoveAt(i);
                    break;
                }
            }
            return cardData;
        }
        //抽一批
        public List<CardData> Get(int cnt) {
            // Stops early once the pool runs out, so the result can hold fewer than cnt cards; a
            // cnt of zero or less gives an empty list.
            List<CardData> rst = new List<CardData>();
            for (int i = 0; i < cnt; i++) {
                var one = GetOne();
                if (one == null) {
                    break;
                }
                rst.Add(one);
            }
            return rst;
        }
        /// -.當牌組有牌ex:禮物-壓縮技術-暗影TP...等，壓迫下一次抽卡機會
        /// -.禮物出現機率減少50%（第一張折半，後續抽到則倍率教減少）
        /// -.稀有卡壓縮技術、暗影TP、後續抽到同張再次壓抑出現機率
        public void UpdateChancesByDeck(List<Card> deck) {
            if (srcDatas == null || srcDatas.Count <= 0) {
                return;
            }
            for (int i = 0; i < srcDatas.Count; i++) {
                CardData data = srcDatas[i];
                int amt = GetCountInDeck(data, deck);
                if (amt <= 0) {
                    continue;
                }
                //目前牌組有這牌，出現機會需要調整(減少)
                int nowChance = chances[i];
                // Each copy in the deck multiplies the weight again: other rarities by 0.6 (100,
                // 60, 36), Rare by 0.5 for the first copy and 0.05 after, SuperRare by 0.45 then
                // 0.05.
                for (int j = 0; j < amt; j++) {
                    float multValue = 0.6f;
                    switch (data.cardRare) {
                        case CardRare.Rare:
                        if (j == 0) {
                            multValue = 0.5f;
                        } else {
                            multValue = 0.05f;
                        }
                        break;
                        case CardRare.SuperRare:
                        if (j == 0) {
                            multValue = 0.45f;
                        } else {
                            multValue = 0.05f;
                        }
                        break;
                    }
                    nowChance = UnityEngine.Mathf.RoundToInt(nowChance * multValue);
                }
                // The floor keeps every entry drawable: a Rare with two copies falls from 50 to 5
                // or less and is set to 5.
                if (nowChance <= minChance) {
                    nowChance = minChance;
                }
                Debug.LogFormat("[FetchCardHelper] {0}(x{3}) [{1}]=>[{2}]", data.GetTitle(), chances[i], nowChance, amt);
                chances[i] = nowChance;
            }
        }
        /// <summary>
        /// Counts the deck cards whose data matches checkData by IsSameData.
        /// </summary>
        int GetCountInDeck(CardData checkData, List<Card> deck) {
            int rst = 0;
            foreach (var card in deck) {
                if (checkData.IsSameData(card.data)) {
                    rst++;
                }
            }
            return rst;
        }
    }
}
