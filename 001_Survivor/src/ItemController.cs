/*
 * Manages the items placed on the tile board and picks card data for drops, stores and rewards.
 * Placed items come from an object pool and are tracked in usingItemBases. PutDownItem,
 * PutDownItemForce, RecycleUsingItem and RecycleAllUsingItemBases keep that list in step with the
 * pool and with each tile's AddItem. Init must supply a TileController before
 * CreateItemsForFighting runs, and Free drops that reference after recycling everything. Drop and
 * store methods build a rarity-to-weight dictionary from the stage index, pass it to
 * CardData.GetCardDataByRate, then fetch a card of the returned rarity from the item database,
 * stepping down to lower rarities when that lookup comes back empty.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using DrabeVan;
using Sirenix.OdinInspector;
using System;

namespace Survivor
{

    public class ItemController : MonoBehaviour, IDebugDrawable
    {

        [SerializeField] ObjectPool itemPool;
        [SerializeField] ItemDatabase itemDB;

        [SerializeField] List<CardData> rockCardDatas;
        [SerializeField] CardData diamondCardData;

        /// <summary>
        /// Equipment data listed here is passed as the exclusion list to every equipment lookup, so
        /// it never comes out of GetEquipmentCardDatas or anything built on it.
        /// </summary>
        [SerializeField] List<CardData> excludeEquipments;

        /// <summary>
        /// Anchor points used by GetAudiencePosition and GetAudiencePositions; each returned
        /// position is jittered around one of these transforms.
        /// </summary>
        [SerializeField] List<Transform> audiencePutItemPos;

        /// <summary>
        /// Holds every ItemBase taken from itemPool and placed on a tile. An item must be in this
        /// list for RecycleUsingItem to return it to the pool.
        /// </summary>
        public List<ItemBase> usingItemBases = null;
        TileController tileCtrl;

        private void OnValidate()
        {
            if (rockCardDatas.Count == 0)
            {
                Debug.LogError("[ItemCtrl] rockCardDatas is empty");
            }

            foreach (Transform audiencePos in audiencePutItemPos)
            {
            }
        }

        public void Init(TileController tileCtrl)
        {
            this.tileCtrl = tileCtrl;
        }

        /// <summary>
        /// Items are recycled before tileCtrl is cleared. After this, Init must run again before
        /// any call that reaches tileCtrl, such as CreateItemsForFighting.
        /// </summary>
        public void Free()
        {
            RecycleAllUsingItemBases();
            this.tileCtrl = null;
        }

        /// <summary>
        /// Each item's Free runs first, then the pool reclaims all of its objects in one call. The
        /// list is cleared last so it never names objects the pool has already taken back.
        /// </summary>
        public void RecycleAllUsingItemBases()
        {
            foreach (var item in usingItemBases)
            {
                item.Free();
            }
            itemPool.RecycleAllPoolObjects();
            usingItemBases.Clear();
        }

        #region CreateItem

        // 製造靜態的消耗品
        public void CreateItemsForFighting()
        {
            // Places five items, each drawn from rockCardDatas, on tiles picked from the board's
            // full radius.
            CreateItemsToTiles(rockCardDatas, 5);
        }

        public List<Card> GetCardOfRewardsOnEndFight()
        {
            List<Card> cards = new List<Card>();
            foreach (var item in GetItemOfRewardsOnEndFight())
            {
                cards.Add(item.card);
            }
            return cards;
        }

        public List<ItemBase> GetItemOfRewardsOnEndFight()
        {
            List<ItemBase> items = new List<ItemBase>();
            foreach (var item in usingItemBases)
            {
                // Basic-rarity consumables are left out of the rewards unless they are the diamond
                // card, and traps are always left out; every other placed item passes through.
                if (item.card.data.cardType == CardType.Item && item.card.data.cardRare == CardRare.Basic && item.card.data != diamondCardData) continue;
                if (item.card.data.cardType == CardType.Trap) continue;

                items.Add(item);
            }
            return items;
        }

        private void CreateItemsToTiles(List<CardData> cardDatas, int amount)
        {
            // Tiles are fetched once. Each of the amount rounds then picks one at random, so the
            // same tile can come up more than once, and PutDownItem moves the item to a free
            // neighbour within radius 2.
            List<TileUnit> tiles = tileCtrl.GetTiles(tileCtrl.maxRadiusOfTiles);
            if (tiles.Count == 0)
            {
                Debug.LogWarning("CreateItemsToTiles fail, no fetch any Tiles");
                // 代表沒格子放隨機道具，放置失敗
                return;
            }
            for (int i = 0; i < amount; i++)
            {
                int tileIndex = UnityEngine.Random.Range(0, tiles.Count);
                TileUnit locationTile = tiles[tileIndex];
                CardData cardData = cardDatas.GetRandomOne();
                // A null pick skips only this round, so fewer than amount items can end up placed.
                if (cardData == null) continue;
                Card card = new Card(cardData);
                ItemBase itemBase = PutDownItem(locationTile, card);
                // ShowView runs only for items that were actually placed; PutDownItem returns null
                // when no free neighbour is found.
                if (itemBase != null && itemBase.locationTile != null)
                {
                    itemBase.ShowView();
                }
            }
        }

        public Vector3 GetAudiencePosition()
        {
            Transform audiencePos = audiencePutItemPos.GetRandomOne();
            if (audiencePos == null)
            {
                Debug.LogWarning("[ItemCtrl] GetAudiencePosition fail, no GetAudiencePutItemPos");
                return Vector3.zero;
            }
            Vector3 pos = audiencePos.position;
            // Adds a random offset of up to one unit on x and y, so items dropped at the same
            // audience point do not land exactly on top of each other.
            pos.x += UnityEngine.Random.Range(-1f, 1f);
            pos.y += UnityEngine.Random.Range(-1f, 1f);
            return pos;
        }

        public List<Vector3> GetAudiencePositions(int requireCnt)
        {
            // A request larger than the number of audience points is clamped; for example, 5
            // requested with 3 points asks GetUniqueObjs for only 3.
            if (requireCnt > audiencePutItemPos.Count)
            {
                Debug.LogWarning("[ItemCtrl] GetAudiencePositions requireCnt too much");
                requireCnt = audiencePutItemPos.Count;
            }
            List<Vector3> positions = new List<Vector3>();
            List<Transform> uniqueObjs = audiencePutItemPos.GetUniqueObjs(requireCnt);
            foreach (var audiencePos in uniqueObjs)
            {
                Vector3 pos = audiencePos.position;
                pos.x += UnityEngine.Random.Range(-1f, 1f);
                pos.y += UnityEngine.Random.Range(-1f, 1f);
                positions.Add(pos);
            }
            return positions;
        }

        public ItemBase PutDownItem(TileUnit srcTile, Card card)
        {
            return PutDownItem(srcTile, card, 2);
        }

        public ItemBase PutDownItem(TileUnit srcTile, Card card, int radius)
        {
            if (srcTile == null) return null;
            // Only cards whose data passes IsItem can be placed. A null tile or card returns null
            // before anything is taken from the pool.
            if (card == null || card.data.IsItem() == false) return null;

            TileUnit freeNeighborTile = srcTile.GetNoItemNeighborTile(radius);
            if (freeNeighborTile == null)
            {
                Debug.LogWarning("[ItemCtrl] PutDownItem Fail can't found no item tile: " + srcTile.name);
                return null;
            }

            // The pooled object is initialised with its tile and card before the tile registers it
            // through AddItem.
            ItemBase newItemBase = itemPool.GetPoolObject<ItemBase>();
            newItemBase.Init(freeNeighborTile, card);
            // 放的時候或是destory的時候要通知freeNeighborTile回報自己的狀態
            freeNeighborTile.AddItem(newItemBase);
            usingItemBases.Add(newItemBase); // GetPoolObject是放置在場景上的使用堆疊，必須Recycle後才會return 
            return newItemBase;
        }

        public ItemBase PutDownItemForce(TileUnit dstTile, Card card)
        {
            if (dstTile == null) return null;
            if (card == null || card.data.IsItem() == false) return null;

            // Unlike PutDownItem, this targets dstTile itself. Any item already on the tile is
            // recycled first, so the tile ends up holding only the new one.
            if (dstTile.itemBase != null)
            {
                RecycleUsingItem(dstTile.itemBase);
            }

            ItemBase newItemBase = itemPool.GetPoolObject<ItemBase>();
            newItemBase.Init(dstTile, card);
            dstTile.AddItem(newItemBase);
            usingItemBases.Add(newItemBase);

            return newItemBase;
        }
        
        public void RecycleUsingItem(ItemBase item)
        { 
            if(item == null)
            {
                Debug.Log("[ItemCtrl] RecycleItem removeItem is null");
                return;
            }
            if(!usingItemBases.Contains(item))
            {
                Debug.LogWarning("[ItemCtrl] RecycleItem Fail, no find in usingItemBases " + item.name);
                return;
            }
            // Free runs before the object goes back to the pool. Removing it from usingItemBases
            // stops RecycleAllUsingItemBases from freeing it a second time later.
            item.Free();
            usingItemBases.Remove(item);
            itemPool.RecyclePoolObject(item.gameObject);
        }
        #endregion

        #region Get Item CardDatas
        /// <summary>
        /// Both unlock lookups go through MainController.instance, so that singleton must exist
        /// whenever a drop or store roll is made.
        /// </summary>
        private List<CardData> GetUnlockedItems()
        {
            return MainController.instance.unlockedInfo.GetUnlockedItems(itemDB);
        }

        private List<CardData> GetUnlockedTrinkes()
        {
            return MainController.instance.unlockedInfo.GetUnlockedTrinkets(itemDB);
        }

        public CardData GetCardData(string cardID)
        {
            return itemDB.GetData(cardID);
        }

        public List<CardData> GetEquipmentCardDatas(int amount, params CardRare[] cardRares)
        {
            List<CardData> unlockedItems = GetUnlockedItems();
            var results = itemDB.GetDatas(CardType.Equipment, cardRares, unlockedItems, excludeEquipments).GetUniqueObjs(amount);
            return results;
        }

        public CardData GetEquipmentCardData(CardRare cardRare)
        {
            var result = GetEquipmentCardDatas(1, cardRare);
            // On a miss, the rarity steps down one level and the method recurses, for example
            // SuperRare to Rare to Normal. Because GetLowRare maps Normal to Basic, a miss at
            // Normal returns null without trying Basic, and so does a miss at Basic.
            if (result == null || result.Count <= 0)
            {
                Debug.LogWarningFormat("[GetEquipmentCardData] Fail, no any [{0}] items", cardRare.ToString());
                CardRare lowRare = GetLowRare(cardRare);
                if (lowRare == CardRare.Basic)
                {
                    Debug.LogWarning("[GetEquipmentCardData] Fail, no any item find");
                    return null;
                }
                return GetEquipmentCardData(lowRare);
            }
            return result.First();
        }

        public List<CardData> GetItemCardDatas(int amount, params CardRare[] cardRares)
        {
            List<CardData> unlockedItems = GetUnlockedItems();
            return itemDB.GetDatas(CardType.Item, cardRares, unlockedItems).GetUniqueObjs(amount);
        }

        public CardData GetItemCardData(CardRare cardRare)
        {
            var result = GetItemCardDatas(1, cardRare);
            // Uses the same step-down as GetEquipmentCardData, but logs an error rather than a
            // warning when it runs out of rarities.
            if (result == null || result.Count <= 0)
            {
                Debug.LogWarningFormat("[GetItemCardData] Fail, no any [{0}] items", cardRare.ToString());
                CardRare lowRare = GetLowRare(cardRare);
                if (lowRare == CardRare.Basic)
                {
                    Debug.LogError("[GetItemCardData] Fail, no any item find");
                    return null;
                }
                return GetItemCardData(lowRare);                   
            }
            return result.First();
        }

        /// <summary>
        /// Maps each rarity to the one below it, with Basic as the floor. Any rarity not named in
        /// the switch also maps to Basic.
        /// </summary>
        private CardRare GetLowRare(CardRare cardRare)
        {
            switch(cardRare)
            {
                case CardRare.Basic:    return CardRare.Basic;
                case CardRare.Normal:   return CardRare.Basic;
                case CardRare.Rare:     return CardRare.Normal;
                case CardRare.SuperRare:return CardRare.Rare;
            }
            return CardRare.Basic;
        }

        // On enter new round to throw    
        public CardData GetThrowEquipmentOnRoundEnter(int indexOfStage, int levelOfStage)
        {
            // The values are relative weights per rarity, not percentages. Higher stage indexes
            // move weight away from Basic and toward Normal and Rare.
            Dictionary<CardRare, int> cardRareRate = new Dictionary<CardRare, int>();

            // 第三王國
            if (indexOfStage >= 2)
            {
                cardRareRate.Add(CardRare.Basic, 50);
                cardRareRate.Add(CardRare.Normal, 500);
                // Example: stage index 2 at level 3 gives Basic 50, Normal 500 and Rare 130.
                cardRareRate.Add(CardRare.Rare, 100 + levelOfStage * 10);
            }
            // 第二王國
            else if (indexOfStage >= 1)
            {
                cardRareRate.Add(CardRare.Basic, 300);
                cardRareRate.Add(CardRare.Normal, 600);
                // Example: stage index 1 at level 4 gives Basic 300, Normal 600 and Rare 70.
                cardRareRate.Add(CardRare.Rare, 50 + levelOfStage * 5);
            }
            // 第一王國
            else
            {
                // First kingdom at level 0 gives Normal and Rare a weight of zero, so only Basic
                // can be drawn.
                cardRareRate.Add(CardRare.Basic, 500);
                cardRareRate.Add(CardRare.Normal, levelOfStage * 50);
                cardRareRate.Add(CardRare.Rare, levelOfStage * 5);
            }

            // The rolled rarity is only a starting point, since GetEquipmentCardData may step down
            // when no card of that rarity is returned.
            CardRare rare = CardData.GetCardDataByRate(cardRareRate);
            return GetEquipmentCardData(rare);
        }

        // On fighting action finish to throw
        public CardData GetThrowEquipmentOnFinishAction(int indexOfStage, int levelOfStage, FightType fightType)
        {
            // Weights depend on both the stage and the fight type. A fight type other than
            // General, Elite or Boss adds no entries and leaves the dictionary empty.
            Dictionary<CardRare, int> cardRareRate = new Dictionary<CardRare, int>();

            // 第三王國
            if (indexOfStage >= 2)
            {
                switch (fightType)
                {
                    case FightType.General:
                        cardRareRate.Add(CardRare.Normal, 300);
                        // Example: a General fight at level 2 weighs Normal 300, Rare 600 and
                        // SuperRare 110.
                        cardRareRate.Add(CardRare.Rare, 500 + levelOfStage * 50);
                        cardRareRate.Add(CardRare.SuperRare, 100 + levelOfStage * 5);
                        break;

                    case FightType.Elite:
                        cardRareRate.Add(CardRare.Rare, 500);
                        cardRareRate.Add(CardRare.SuperRare, 500);
                        break;

                    case FightType.Boss:
                        cardRareRate.Add(CardRare.Rare, 100);
                        cardRareRate.Add(CardRare.SuperRare, 500);
                        break;
                }
            }
            // 第二王國
            else if (indexOfStage >= 1)
            {
                switch (fightType)
                {
                    case FightType.General:
                        cardRareRate.Add(CardRare.Normal, 500);
                        cardRareRate.Add(CardRare.Rare, 500 + levelOfStage * 50);
                        cardRareRate.Add(CardRare.SuperRare, 50 + levelOfStage * 5);
                        break;

                    case FightType.Elite:
                        cardRareRate.Add(CardRare.Normal, 10);
                        cardRareRate.Add(CardRare.Rare, 500);
                        cardRareRate.Add(CardRare.SuperRare, 200);
                        break;

                    case FightType.Boss:
                        cardRareRate.Add(CardRare.Rare, 300);
                        cardRareRate.Add(CardRare.SuperRare, 400);
                        break;
                }
            }
            // 第ㄧ王國
            else
            {
                switch (fightType)
                {
                    case FightType.General:
                        cardRareRate.Add(CardRare.Basic, 500);
                        // Example: a General fight at level 2 in the first kingdom weighs Basic
                        // 500, Normal 600 and Rare 60. Basic gets a weight in this branch only.
                        cardRareRate.Add(CardRare.Normal, 500 + levelOfStage * 50);
                        cardRareRate.Add(CardRare.Rare, 50 + levelOfStage * 5);
                        break;

                    case FightType.Elite:
                        cardRareRate.Add(CardRare.Normal, 100);
                        cardRareRate.Add(CardRare.Rare, 500);
                        cardRareRate.Add(CardRare.SuperRare, 10);
                        break;

                    case FightType.Boss:
                        cardRareRate.Add(CardRare.Rare, 500);
                        cardRareRate.Add(CardRare.SuperRare, 50);
                        break;
                }
            }
            CardRare rare = CardData.GetCardDataByRate(cardRareRate);
            return GetEquipmentCardData(rare);
        }


        // On fighting action finish to throw
        public CardData GetThrowItemOnFinishAction(int indexOfStage)
        {
            // Consumable drops ignore the level and the fight type; only the stage index changes
            // the weights, and Basic is never weighted.
            Dictionary<CardRare, int> cardRareRate = new Dictionary<CardRare, int>();

            // 第三王國
            if (indexOfStage >= 2)
            {
                cardRareRate.Add(CardRare.Normal, 300);
                cardRareRate.Add(CardRare.Rare, 400);
                cardRareRate.Add(CardRare.SuperRare, 200);
            }
            // 第二王國
            else if (indexOfStage >= 1)
            {
                    cardRareRate.Add(CardRare.Normal, 300);
                    cardRareRate.Add(CardRare.Rare, 300);
                    cardRareRate.Add(CardRare.SuperRare, 150);
            }
            // 第ㄧ王國
            else
            {
                    cardRareRate.Add(CardRare.Normal, 300);
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 100);
            }
            CardRare rare = CardData.GetCardDataByRate(cardRareRate);
            // If the Normal roll comes back empty, GetItemCardData returns null, because its
            // step-down stops before Basic.
            return GetItemCardData(rare);
        }
        #endregion
        #region Launch Store
        // 開局的商店展示
        // 比例 裝備*3多張+飾品*3
        public void FetchEquipmentDatasForLaunchStore(ref List<CardData> result, int requreEquips)
        {
            // Appends the result to the caller's list. Rarities are passed together in one lookup,
            // with no step-down fallback.
            List<CardData> equips = GetEquipmentCardDatas(requreEquips, CardRare.Normal, CardRare.Rare, CardRare.SuperRare);
            result.AddRange(equips);
        }

        public void FetchTrinketDatasForLaunchStore(ref List<CardData> result, List<CardData> exclude)
        {
            List<CardData> unlockedTri = GetUnlockedTrinkes();
            // Appends one SuperRare pick and then two picks from Basic, Normal and Rare. Each
            // lookup is filtered by the unlocked trinkets and by exclude.
            var superTrinket = itemDB.GetDatas(CardType.Trinket, new CardRare[1] { CardRare.SuperRare }, unlockedTri, exclude).GetUniqueObjs(1);
            result.AddRange(superTrinket);
            var normalTrinket = itemDB.GetDatas(CardType.Trinket, new CardRare[3] { CardRare.Basic, CardRare.Normal, CardRare.Rare }, unlockedTri, exclude).GetUniqueObjs(2);
            result.AddRange(normalTrinket);
        }

        // 計時器倒數打開的商店原本的結算裡抽選 一經實裝直接正式上線所以運算式也確定實裝不會調整了
        // exclude 可以額外添加排除較容易過熱特效或是和顧客有顯著關連性的道具
        public List<CardData> GetRewardTrinkets(List<CardData> exclude=null)
        {
            List<CardData> unlockTri = GetUnlockedTrinkes();
            List<CardData> result = new List<CardData>();
            // The caller's exclude list is edited in place. Walking it backwards lets entries be
            // removed without skipping the next one. An entry is removed, and so can be drawn
            // again, when any of its addCharaFlagsToSrcChara flag data passes HasAnyFlagParams for
            // a one-element array holding a default CharacterFlagParams.
            if(exclude != null) { 
                for (int i = exclude.Count-1; i >=0; i--) {
                    var find = exclude[i];
                    if (find == null) continue;
                    UnityEngine.Debug.Log("GetRewardTrinkets: 確認排除清單" + find.GetTitle() ); 
                    if (find.addCharaFlagsToSrcChara != null) {
                        bool hasFlag = false;
                        foreach (var affFlags in find.addCharaFlagsToSrcChara) {
                            if(affFlags.flagData.HasAnyFlagParams(new CharacterFlagParams[1]) ) hasFlag = true;                        
                        }
                        if (hasFlag) {
                            exclude.Remove(find);
                            UnityEngine.Debug.Log("GetRewardTrinkets: 可疊加，排除出清單" + find.GetTitle());
                        }
                    }
                } 
            }
            // Makes the same one-SuperRare-plus-two-lower request as
            // FetchTrinketDatasForLaunchStore, but returns the result as a new list.
            var superTrinket = itemDB.GetDatas(CardType.Trinket, new CardRare[1] { CardRare.SuperRare }, unlockTri, exclude).GetUniqueObjs(1);
            result.AddRange(superTrinket);
            var normalTrinket = itemDB.GetDatas(CardType.Trinket, new CardRare[3] { CardRare.Basic, CardRare.Normal, CardRare.Rare }, unlockTri, exclude).GetUniqueObjs(2);
            result.AddRange(normalTrinket);
            return result;
        }

        public List<CardData> GetSellItemsForStore(int indexOfStage)
        {
            List<CardData> result = new List<CardData>();
            Dictionary<CardRare, int> cardRareRate = new Dictionary<CardRare, int>();

            // 機率抽選->指定機率抽選指定數量
            for (int i = 0; i < 2; i++)
            {
                // Clearing is required because Dictionary.Add throws when a key is already
                // present, and the dictionary is shared by every roll in this method.
                cardRareRate.Clear();
                // 第三王國
                if (indexOfStage >= 2)
                {
                    cardRareRate.Add(CardRare.Rare, 300);
                }
                // 第二王國
                else if (indexOfStage >= 1)
                {
                    cardRareRate.Add(CardRare.Normal, 50);
                    cardRareRate.Add(CardRare.Rare, 300);
                }
                // 第ㄧ王國
                else
                {
                    cardRareRate.Add(CardRare.Normal, 400);
                    cardRareRate.Add(CardRare.Rare, 300);
                }

                // Normal Equipment
                CardRare rare = CardData.GetCardDataByRate(cardRareRate);
                CardData data = GetEquipmentCardData(rare);
                if (data != null) result.Add(data);
            }


            // 稀有以上
            for (int i = 0; i < 1; i++)
            {
                cardRareRate.Clear();

                // 第三王國
                if (indexOfStage >= 2)
                {
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 200);
                }
                // 第二王國
                else if (indexOfStage >= 1)
                {
                    cardRareRate.Add(CardRare.Normal, 100);
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 150);
                }
                // 第ㄧ王國
                else
                {
                    cardRareRate.Add(CardRare.Normal, 300);
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 50);
                }

                CardRare rare = CardData.GetCardDataByRate(cardRareRate);
                CardData data = GetEquipmentCardData(rare);
                if (data != null) result.Add(data);
            }


            // items 固定兩個消耗品
            int consumableCnt = 2;
            // Requests two consumables from Normal and Rare in one lookup, with no step-down
            // fallback.
            var consumable = GetItemCardDatas(consumableCnt, CardRare.Normal, CardRare.Rare);
            result.AddRange(consumable);

            // Rare Item
            for (int i = 0; i < 1; i++)
            {
                // Adds one last consumable, rolled only between Rare and SuperRare. The store's
                // list is therefore three equipment draws, the two-consumable request and this
                // draw, with null draws dropped.
                cardRareRate.Clear();

                // 第三王國
                if (indexOfStage >= 2)
                {
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 300);
                }
                // 第二王國
                else if (indexOfStage >= 1)
                {
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 200);
                }
                // 第ㄧ王國
                else
                {
                    cardRareRate.Add(CardRare.Rare, 200);
                    cardRareRate.Add(CardRare.SuperRare, 150);
                }


                CardRare rare = CardData.GetCardDataByRate(cardRareRate);
                CardData data = GetItemCardData(rare);
                if (data != null) result.Add(data);
            }


            return result;
        }
        #endregion

        #region Market

        public List<CardData> GetTrashDatas()
        {
            // No unlock list is passed here, unlike the other lookups in this class.
            return itemDB.GetDatas(CardType.Item, new CardRare[1] { CardRare.Basic });
        }
        #endregion

        #region Debug
        /// <summary>
        /// Runs the store roll total times and logs how often checkData appeared. A total of 0
        /// makes the float division 0/0, so NaN is logged.
        /// </summary>
        private void TestSellItemsForStore(int total, CardData checkData, int indexOfStage)
        {
            int checkCnt = 0;
            for (int i = 0; i < total; i++)
            {
                List<CardData> sellData = GetSellItemsForStore(indexOfStage);
                if (checkData != null && sellData.Contains(checkData))
                {
                    checkCnt++;
                }
            }
            Debug.LogFormat("TEST ITEM OF STORE RATE: [{0}]/[{1}][{2}%]", checkCnt, total, (float)(checkCnt) / total * 100);
        }
        /// <summary>
        /// Builds one opening store per iteration (three equipment plus trinkets, with no
        /// exclusions) and counts how often checkData is among the results.
        /// </summary>
        private void TestLaunchStore(int total, CardData checkData)           
        {
            int checkCnt = 0;
            for (int i = 0; i < total; i++)
            {
                List<CardData> result = new List<CardData>();             
                FetchEquipmentDatasForLaunchStore(ref result, 3);
                FetchTrinketDatasForLaunchStore(ref result, null);
                if (result.Contains(checkData))
                {
                    checkCnt++;
                }
            }
            Debug.LogFormat("TEST LAUNCH STORE RATE: [{0}]/[{1}][{2}%]", checkCnt, total, (float)(checkCnt) / total * 100);
        }

        /// <summary>
        /// Passes null so no exclusion list is edited, then counts how often checkData is among the
        /// rolled reward trinkets.
        /// </summary>
        private void TestRewardsOfTrinkets(int total, CardData checkData)
        {
            int checkCnt = 0;
            for (int i = 0; i < total; i++)
            {   
                List<CardData> result = GetRewardTrinkets(null);
                if (checkData != null && result.Contains(checkData))
                {
                    checkCnt++;
                }
            }
            Debug.LogFormat("TEST REWARDS OF TRINKET RATE: [{0}]/[{1}][{2}%]", checkCnt, total, (float)(checkCnt) / total * 100);
        }
        #endregion

        #region IDebugDraw
        string IDebugDrawable.tab { get => "Item"; }

        void IDebugDrawable.DrawStaticInfomation()
        {

        }

        /// <summary>
        /// Each button builds Cards from the database, sorts them by data name and plays them in
        /// the deck UI in Read mode. The method returns true when a button was pressed and false
        /// otherwise.
        /// </summary>
        bool IDebugDrawable.DrawDebugContent()
        {
            if (GUILayout.Button("Show All Cards"))
            {
                var allItems = new List<Card>();
                foreach (var data in itemDB.GetAllDatas())
                {
                    allItems.Add(new Card(data));

                }
                allItems.Sort(CompareItems);
                StartCoroutine(MainController.instance.uiRootCtrl.uiDeckCtrl.Play("All Items", "for test", "test", UIDeckMode.Read, allItems, null, true));
                return true;
            }
            if (GUILayout.Button("Equipments"))
            {
                var equipments = new List<Card>();
                foreach (var data in itemDB.GetAllDatas(CardType.Equipment))
                {
                    equipments.Add(new Card(data));

                }
                equipments.Sort(CompareItems);
                StartCoroutine(MainController.instance.uiRootCtrl.uiDeckCtrl.Play("Equipments", "for test", "test", UIDeckMode.Read, equipments, null, true));
                return true;
            }
            if (GUILayout.Button("Items"))
            {
                var items = new List<Card>();
                foreach (var data in itemDB.GetAllDatas(CardType.Item))
                {
                    items.Add(new Card(data));

                }
                items.Sort(CompareItems);
                StartCoroutine(MainController.instance.uiRootCtrl.uiDeckCtrl.Play("Items", "for test", "test", UIDeckMode.Read, items, null, true));
                return true;
            }
            if (GUILayout.Button("Trinkets"))
            {
                var items = new List<Card>();
                foreach (var data in itemDB.GetAllDatas(CardType.Trinket))
                {
                    items.Add(new Card(data));

                }
                items.Sort(CompareItems);
                StartCoroutine(MainController.instance.uiRootCtrl.uiDeckCtrl.Play("Trinket", "for test", "test", UIDeckMode.Read, items, null, true));
                return true;
            }
            return false;
        }

        /// <summary>
        /// string.CompareTo compares using the current culture, so the sort order follows that
        /// culture's rules.
        /// </summary>
        private int CompareItems(Card xCard, Card yCard)
        {
            return xCard.data.name.CompareTo(yCard.data.name);
        }

        #endregion
    }
}
