/*
 * Holds one run's save state and builds each stage's event map. GameProgress keeps counters, HP,
 * card lists saved as CardInfo, trinket keys and flag counts. Its Get methods rebuild live Card
 * and CardData objects from databases, and most of them keep list positions aligned with slots.
 * The constructor creates one GameProgressEventsOfStage per arena. Each stage splits its slots
 * into per-type quotas, places up to one Fight per column by row weights, fills the remaining
 * cells from the quotas, and records completed events in saveds, from which kill-coin totals are
 * summed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// GameProgress <c>GameProgress</c> 
    /// 遊戲進程
    /// </summary>
    [Serializable]
    public class GameProgress
    {
        // gameVersion
        /// <summary>遊戲版本</summary>
        public string gameVersion;

        // fileName
        /// <summary>檔案名稱</summary>
        public string fileName;

        // totalPlaySec
        /// <summary>總遊玩秒數</summary>
        public double totalPlaySec;

        // totalPlayTime
        /// <summary>總遊玩時間</summary>
        public string totalPlayTime = string.Empty;

        // levelOfTotal
        /// <summary>總體目前等級</summary>
        public int levelOfTotal;

        // levelOfStage
        /// <summary>該章節目前等級</summary>
        public int levelOfStage;

        // indexOfStage
        /// <summary>目前章節</summary>
        public int indexOfStage;

        // exitGameInFightingCnt
        /// <summary>戰鬥中離開遊戲次數</summary>
        public int exitGameInFightingCnt;

        // _status
        /// <summary>進程狀態，使用ToEnum取得真實數值</summary>
        public string _status = string.Empty;

        // status
        /// <summary>進程狀態</summary>
        public GameProgressStatus status => _status.ToEnum<GameProgressStatus>();

        // arenaKeepInfo
        /// <summary>對戰保存資訊</summary>
        public ArenaKeepInfo arenaKeepInfo = new ArenaKeepInfo();

        // equipments
        /// <summary>保存目前裝備列表</summary>
        public List<CardInfo> equipments = new List<CardInfo>();

        // hp
        /// <summary>目前生命值</summary>
        public int hp;

        // hpMax
        /// <summary>目前狀態生命值的最大值</summary>
        public int hpMax;

        // itemPackLimit
        /// <summary>目前道具包容量</summary>
        public int itemPackLimit;

        // itemPack
        /// <summary>保存目前道具包</summary>
        public List<CardInfo> itemPack = new List<CardInfo>();

        // trinketCardData
        /// <summary>保存飾品欄上的飾品CardHandler (存key)</summary>
        public List<string> trinketCardDataStrs = new List<string>();

        // characterFlagKeepInfos
        /// <summary>保存角色特質資訊</summary>
        public List<CharacterFlagKeepInfo> characterFlagKeepInfos = new List<CharacterFlagKeepInfo>();

        // deck
        /// <summary>保存牌組</summary>
        public List<CardInfo> deck = new List<CardInfo>();

        // gameProgressEvents
        /// <summary>實際GPE的事件陣列</summary>
        public List<GameProgressEventsOfStage> gameProgressEvents = new List<GameProgressEventsOfStage>();
        
        //---------------------
        // METHOD : PUBLIC
        //---------------------
        public GameProgress(string file, string gameVersion)
        {
            // Counters start at zero and status at New. CreateEventsOfStage has to run here so
            // that gameProgressEvents has entries before SetKillCoinAndReplaceFirstGPE or the
            // kill-coin totals read it.
            this.gameVersion = gameVersion;
            this.fileName = file;
            levelOfTotal = 0;
            levelOfStage = 0;
            indexOfStage = 0;
            totalPlaySec = 0;
            SetStatus(GameProgressStatus.New);
            CreateEventsOfStage();
        }

        /// <summary> 設定殺幣數量 </summary>
        public void SetKillCoinAndReplaceFirstGPE(StatisticInfo statisticInfo, UnlockedInfo unlockedInfo)
        {
            // Kill coins carried over from the last run are added to those granted by defeated
            // stages, so 2 + 3 gives 5. A total of zero or less leaves both the keep info and the
            // first event untouched.
            var lastKillCoin = statisticInfo.lastKillCoinCnt;
            var defeatStageKillCoin = unlockedInfo.GetKillCoinByDefeatStages();
            var killCoin = lastKillCoin + defeatStageKillCoin;
            if(killCoin <= 0)
            {
                return;
            }
            // Needs at least one stage. The coins are written only once stage 0 exists, and that
            // stage's firstEvent then becomes LaunchStore.
            if(gameProgressEvents.Count <= 0)
            {
                Debug.LogWarning("[GameProgress] SetKillCoinAndReplaceFirstGPE fail, gameProgressEvents count is zero");
                return;
            }

            // Written into the current arenaKeepInfo object. A later UpdateArenaKeepInfo replaces
            // that object, so this value survives only if the passed keepInfo carries it.
            arenaKeepInfo.killCoin = killCoin;
            gameProgressEvents[0].SetFirstEventToLaunchStore();
        }

        /// <summary> 設定GameProgress的難度 </summary>
        public void SetDifficultyLevel(int difficultLevel)
        {
            arenaKeepInfo.difficultyLevel = difficultLevel;
        }
        
        /// <summary> 設定等級，往下一層 </summary>
        public void SetLevelToNext()
        {
            // Moves one level inside the current stage, so the run-wide counter and the
            // stage-local counter rise together.
            levelOfTotal++;
            levelOfStage++;
        }
        
        /// <summary> 設定章節，往下一層 </summary>
        public void SetStageToNext()
        {
            // Entering a new stage still counts as a level overall: total 4, stage 4, index 0
            // becomes total 5, stage 0, index 1.
            levelOfTotal++;
            levelOfStage = 0;
            indexOfStage++;
        }
        
        /// <summary> 累加遊戲遊玩秒數 </summary>
        public void AddPlayingSec(double addSec)
        {
            // The display string is rebuilt from the running total on each call. The hh specifier
            // shows only the hours part of the span, so 90000 seconds (one day and one hour)
            // displays as 01:00:00.
            totalPlaySec += addSec;
            TimeSpan ts = TimeSpan.FromSeconds(totalPlaySec);
            totalPlayTime = ts.ToString(@"hh\:mm\:ss");
        }

        /// <summary> 為每一個章節創建GameProgressEventsOfStage </summary>
        private void CreateEventsOfStage()
        {
            // Adds one stage per arena, each built to need 5 challenge wins before its Boss can be
            // fought.
            for (int loopCount = 0; loopCount < ConstValue.MAX_ARENA_CNT; loopCount++)
            {
                GameProgressEventsOfStage newOne = new GameProgressEventsOfStage(5);
                gameProgressEvents.Add(newOne);
            }
        }

        /// <summary> 更新生命 </summary>
        public void UpdateHp(CharacterBase characterBase)
        {
            hp = characterBase.hp;
            hpMax = characterBase.GetHpMaxForSave();
        }

        /// <summary> 更新裝備 </summary>
        public void UpdateEquipments(CharacterBase characterBase)
        {
            // Rebuilt from scratch on each call. An empty slot is saved as null rather than
            // skipped, so index i keeps matching equipment slot i, which GetEquipmentCardsFromDB
            // relies on.
            equipments.Clear();
            var cards = characterBase.GetEquipmentUniqueCardsKeepArray();
            for(var loopCount = 0; loopCount < cards.Count; loopCount++)
            {
                var card = cards[loopCount];
                if(card == null || card.cardInfo == null)
                {
                    equipments.Add(null);
                }
                else
                {
                    equipments.Add(card.cardInfo.ShallowCopy());
                }
            }
        }

        public void UpdateDeck(List<Card> cards)
        {
            // Unlike equipment, the deck keeps no placeholders. Null cards and cards without data
            // are dropped, and a null list leaves the deck empty.
            deck.Clear();
            if(cards == null)
            {
                return;
            }
            
            foreach(Card card in cards)
            {
                if(card == null || card.data == null)
                {
                    continue;
                }
                var newCopy = card.cardInfo.ShallowCopy();
                deck.Add(newCopy);
            }
        }


        /// <summary> 更新道具包 </summary>
        public void UpdateItemPack(List<ItemPackInfo> infos, int limit)
        {
            // The limit is stored even when infos is null, so a null list saves an empty pack with
            // that capacity.
            itemPack.Clear();
            itemPackLimit = limit;
            if(infos == null)
            {
                return;
            }
            foreach(var info in infos)
            {
                // A null info takes no slot at all, while an info with no card keeps its position
                // as a null entry. Positions therefore shift only for null infos.
                if(info == null)
                {
                    continue;
                }
                
                if(info.card == null)
                {
                    itemPack.Add(null);
                }
                else
                {
                    itemPack.Add(info.card.cardInfo.ShallowCopy());
                }
            }
        }

        /// <summary> 更新對戰保存資訊 </summary>
        public void UpdateArenaKeepInfo(ArenaKeepInfo keepInfo)
        {
            // Replaces the whole object, so killCoin or difficultyLevel set earlier on the old
            // object are kept only if keepInfo carries them.
            arenaKeepInfo = keepInfo.ShallowCopy();
        }
        
        // [For Stage Event Count] =========================

        /// <summary> 計算菁英事件完成總數 </summary>
        public int GetBeatEliteCnt()
        {
            // Sums elite wins over every stage's saved events, counting only saves whose hp is
            // above zero.
            int totalCnt = 0;
            foreach(GameProgressEventsOfStage data in gameProgressEvents)
            {
                totalCnt += data.GetBeatEliteCnt();
            }
            return totalCnt;
        }

        /// <summary> 計算Boss事件完成總數 </summary>
        public int GetBeatBossCnt()
        {
            // Same summing as GetBeatEliteCnt, but for Boss saves. GetKillCoinByBeatBoss returns
            // this total directly.
            int totalCnt = 0;
            foreach(GameProgressEventsOfStage data in gameProgressEvents)
            {
                totalCnt += data.GetBeatBossCnt();
            }
            return totalCnt;
        }
        
        // [For GameProgress Status] =========================
        /// <summary> 設定狀態 </summary>
        public void SetStatus(GameProgressStatus setStatus)
        {
            // The enum is stored as its name string, which is what the serialized _status field
            // holds; the status property parses it back.
            _status = setStatus.ToString();
        }
        
        // [For Arena] =========================

        /// <summary> 依據擊敗BOSS數量取得殺幣，每隻一幣 </summary>
        public int GetKillCoinByBeatBoss()
        {
            // One kill coin per boss win, so 3 wins give 3 coins.
            return GetBeatBossCnt();
        }

        /// <summary> 依據擊敗菁英數量取得殺幣，每兩隻一幣 </summary>
        public int GetKillCoinByBeatElite()
        {
            // Integer division drops the odd elite, so 5 elite wins give 2 coins.
            return GetBeatEliteCnt() / 2;
        }

        /// <summary> 依據殘留幣數換算殺幣 </summary>
        public int GetKillCoinByLeftCoin(int lastCoin)
        {
            // 計算自己殘餘的幣數轉換成整數數量
            var swapNextCoin = (lastCoin + arenaKeepInfo.coinAmount) / ConstValue.TOTAL_COIN_SWAP_KILL;
            // Adds the given coins to arenaKeepInfo.coinAmount and divides by
            // TOTAL_COIN_SWAP_KILL. For a sum of 25 and a divisor of 10 this gives 2, and
            // GetLeftCoinForNextPlay gives the 5 left over, so the two together account for every
            // coin.
            return swapNextCoin;
        }
        
        /// <summary> 取得換算殺幣後留給下次遊玩的幣數 </summary>
        public int GetLeftCoinForNextPlay(int lastCoin)
        {
            // 計算換算後剩下的幣數
            var leftCoin = (lastCoin + arenaKeepInfo.coinAmount) % ConstValue.TOTAL_COIN_SWAP_KILL;
            // Uses the same sum as GetKillCoinByLeftCoin, so both must see the same
            // arenaKeepInfo.coinAmount for the split to add up.
            return leftCoin;
        }

        /// <summary>
        /// Rebuilds live Cards at the same indexes as the saved equipment list. A null entry, or a
        /// key unknown to itemDB, leaves that slot null without a warning.
        /// </summary>
        public Card[] GetEquipmentCardsFromDB(ItemDatabase itemDB)
        {
            Card[] equipmentDataCard = new Card[equipments.Count];
            for(var loopCount = 0; loopCount < equipments.Count; loopCount++)
            {
                var cardInfo = equipments[loopCount];
                if(cardInfo == null)
                {
                    continue;
                }
                        
                var key = cardInfo.key;
                var cardData = itemDB.GetData(key);
                if(cardData == null)
                {
                    continue;
                }

                var shallowCopy = cardInfo.ShallowCopy();
                var newCard = new Card(cardData, shallowCopy);
                equipmentDataCard[loopCount] = newCard;
            }
            return equipmentDataCard;
        }
        
        /// <summary>
        /// Same slot-aligned rebuild as GetEquipmentCardsFromDB, except that a key missing from
        /// itemDB is logged.
        /// </summary>
        public Card[] GetItemPackCardsFromDB(ItemDatabase itemDB)
        {
            Card[] itemPackDataCard = new Card[itemPack.Count];
            for(var loopCount = 0; loopCount < itemPack.Count; loopCount++)
            {
                var cardInfo = itemPack[loopCount];
                if(cardInfo == null)
                {
                    continue;
                }
                        
                var shallowCopy = cardInfo.ShallowCopy();
                var key = shallowCopy.key;
                var cardData = itemDB.GetData(key);
                if(cardData == null)
                {
                    Debug.LogWarning("[CardCtrl] GetItemPackCardsFromDB fail, cardData is null: " + key);
                    continue;
                }

                var newCard = new Card(cardData, shallowCopy);
                itemPackDataCard[loopCount] = newCard;
            }
            return itemPackDataCard;
        }
        
        /// <summary> 取得牌庫 </summary>
        public List<Card> GetDeckCards(CardDatabase cardDB)
        {
            // Returns a compacted list looked up in a CardDatabase rather than an ItemDatabase.
            // Entries whose key is not in cardDB are logged and dropped, so result indexes may not
            // match deck indexes.
            var cards = new List<Card>();
            for(var loopCount = 0; loopCount < deck.Count; loopCount++)
            {
                var cardInfo = deck[loopCount].ShallowCopy();
                if(cardInfo == null)
                {
                    Debug.LogWarning("[GameProgress] GetDeckCards fail, cardInfo is null: " + loopCount);
                    continue;
                }
                        
                var key = cardInfo.key;
                var cardData = cardDB.GetCardData(key);
                if(cardData == null)
                {
                    Debug.LogWarning("[GameProgress] GetDeckCards fail, cardData is null: " + key);
                    continue;
                }

                var newCard = new Card(cardData, cardInfo);
                cards.Add(newCard);
            }
            return cards;
        }

        /// <summary>
        /// Saves each trinket slot by its CardData name. An empty slot is saved as an empty string
        /// so positions stay aligned for GetTrinketCardDatas.
        /// </summary>
        public void UpdateTrinkets(CardData[] cardDatas)
        {
            trinketCardDataStrs.Clear();
            foreach(var cardData in cardDatas)
            {
                var key = string.Empty;
                if(cardData != null)
                {
                    key = cardData.name;
                }
                
                trinketCardDataStrs.Add(key);
            }
        }

        /// <summary> 透過資料存檔轉換回CardData </summary>
        public CardData[] GetTrinketCardDatas(int arrayLength, ItemDatabase itemDB)
        {
            // The result has arrayLength slots. A saved slot stays null when its key is empty,
            // unknown to itemDB, or past the end: saved keys A, empty, B with arrayLength 2 give
            // [A, null] plus a warning for B.
            var cardDatas = new CardData[arrayLength];
            for(var loopCount = 0; loopCount < trinketCardDataStrs.Count; loopCount++)
            {
                var key = trinketCardDataStrs[loopCount];
                if(string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var cardData = itemDB.GetData(key);
                if(cardData == null)
                {
                    Debug.LogWarning("[GameProgress] GetTrinketCardDatas cardData is null: " + key);
                    continue;
                }
                
                if(loopCount >= cardDatas.Length)
                {
                    Debug.LogWarning("[GameProgress] GetTrinketCardDatas result too small: " + loopCount);
                    continue;
                }
                cardDatas[loopCount] = cardData;
            }
            return cardDatas;
        }

        /// <summary> 增加角色特質存檔 </summary>
        public void AddCharacterFlagKeepInfo(CharacterFlagData characterFlagData, int amount)
        {
            // Appends a new entry even when one with the same key exists, so duplicates are
            // possible. The remove methods below act only on the first match.
            var newInfo = new CharacterFlagKeepInfo(characterFlagData, amount);
            characterFlagKeepInfos.Add(newInfo);
        }
        
        /// <summary> 移除角色特質存檔 </summary>
        public void RemoveCharacterFlagKeepInfo(string key)
        {
            // Drops the first entry with this key whatever its amount, unlike
            // SubClearCharacterFlagKeepInfo, which counts the amount down.
            var info = characterFlagKeepInfos.Find(o => o.characterFlagDataKey == key);
            if(info == null)
            {
                Debug.LogWarning("RemoveCharacterFlagKeepInfo fail no find info: " + key);
                return;
            }
            characterFlagKeepInfos.Remove(info);
        }

        /// <summary> 移除其中一個角色特質存檔(次數制) </summary>
        public void SubClearCharacterFlagKeepInfo(string key)
        {
            var info = characterFlagKeepInfos.Find(o => o.characterFlagDataKey == key);
            if(info == null)
            {
                Debug.LogWarning("RemoveCharacterFlagKeepInfo fail no find info: " + key);
                return;
            }

            // Uses up one amount and removes the entry at zero or below. Amount 2 becomes 1 and
            // the entry stays; amount 1 becomes 0 and the entry is removed.
            info.amount--;
            if(info.amount <= 0)
            {
                characterFlagKeepInfos.Remove(info);
            }
        }

        /// <summary> 取的角色保存資料 </summary>
        public List<AddableCharacterFlagData> GetKeepCharacterFlagInfos(CharacterFlagDatabase charaFlagDB)
        {
            // Converts saved keys back to flag data. Null entries, keys missing from charaFlagDB
            // (logged), and amounts of zero or less are skipped, so the result can be shorter than
            // characterFlagKeepInfos.
            List<AddableCharacterFlagData> results = new List<AddableCharacterFlagData>();
            foreach(var info in characterFlagKeepInfos)
            {
                if(info == null)
                {
                    continue;
                }
                
                var key = info.characterFlagDataKey;
                var amount = info.amount;
                        
                var data = charaFlagDB.GetData(key);
                if(data == null)
                {
                    Debug.LogWarning("GetKeepCharacterFlagInfos fail DB no find flagData: " + key);
                    continue;
                }
                if(amount <= 0)
                {
                    continue;
                }

                results.Add(new AddableCharacterFlagData(data, amount));
            }
            return results;
        }

        public void AddExitGameInFighting()
        {
            // Only ever increases; nothing in this class resets it.
            exitGameInFightingCnt++;
        }
    }

    /// <summary>
    /// GameProgressEvent <c>GameProgressEvent</c> 
    /// Fight-聊天、戰鬥
    /// Elite-菁英、飾品包
    /// Boss-Boss戰鬥
    /// Store-商店、升級
    /// Rest-休息、回血
    /// Meditation-冥想、特質
    /// Event-事件或回憶
    /// </summary>
    [Serializable]
    public class GameProgressEvent
    {
        // eventIndex
        /// <summary>事件編號，對應於9宮格上的編號，0為最左上，8為最右下</summary>
        public int eventIndex;

        // eventType
        /// <summary>事件類型</summary>
        public GameProgressEventType eventType;

        // subEventType
        /// <summary>Event子事件類型，隨機發生的事件</summary>
        public GameProgressSubEventType subEventType;
        
        // fightKey
        /// <summary>利用key值讓每個Fight類型可保存特定的戰鬥內容</summary>
        public string fightKey;

        //---------------------
        // METHOD : PUBLIC
        //---------------------
        public GameProgressEvent(int eventIndex, GameProgressEventType eventType)
        {
            // The code assigns indexes as follows: firstEvent uses 0, grid cells use GetEventIndex
            // values starting at 1, and the boss uses GPE_MAX_LEVEL. subEventType and fightKey
            // keep their defaults until set.
            this.eventIndex = eventIndex;
            this.eventType = eventType;
        }

        /// <summary>初始化，SubEventType包含事件並且一次性秘寶的挑選</summary>
        public void SetSubEventType(GameProgressSubEventType subEventType)
        {
            this.subEventType = subEventType;
        }

        /// <summary>取得標題</summary>
        public string GetTitle()
        {   
            // Maps each event type to its localized title through StringDB_General. A type without
            // a case returns an empty string.
            switch(this.eventType)
            {
                case GameProgressEventType.Fight:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Fight);
                case GameProgressEventType.Elite:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Elite);
                case GameProgressEventType.Boss:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Boss);
                case GameProgressEventType.Store:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Store);
                case GameProgressEventType.Rest:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Rest);
                case GameProgressEventType.Meditation:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Meditation);
                case GameProgressEventType.Event:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Event);
                case GameProgressEventType.LaunchStore:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_LaunchStore);
                default:
                return string.Empty;
            }
        }
        
        /// <summary>取得描述</summary>
        public string GetDesc()
        {
            // Mirrors GetTitle with the description keys, so a new event type needs a case in both
            // switches to show text.
            switch(this.eventType)
            {
                case GameProgressEventType.Fight:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Fight);
                case GameProgressEventType.Elite:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Elite);
                case GameProgressEventType.Boss:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Boss);
                case GameProgressEventType.Store:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Store);
                case GameProgressEventType.Rest:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Rest);
                case GameProgressEventType.Meditation:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Meditation);
                case GameProgressEventType.Event:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_Event);
                case GameProgressEventType.LaunchStore:
                return StringDB_General.instance.GetLocString(StringDB_General_Keys.GPE_Desc_LaunchStore);
                default:
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// GameProgressEventsOfStage <c>GameProgressEventsOfStage</c> 
    /// 每章有單獨的事件表
    /// Index:  0 |  1  2  3
    ///         4 |  5  6  7
    ///         8 |  9 10 11
    /// Fight數應有固定數量來達成Boss，其次來做出分佈
    /// </summary>
    [Serializable]
    public class GameProgressEventsOfStage
    {
        /// <summary> 挑戰BOSS必須要有的攻略數量 </summary>
        [SerializeField]
        public int requiredCntToChallengeBoss;
        
        /// <summary> 第一個事件，通常為fight </summary>
        [SerializeField]
        public GameProgressEvent firstEvent;
        
        /// <summary> 最後一個事件，通常為boss </summary>
        [SerializeField]
        public GameProgressEvent bossEvent;
        
        /// <summary> 實際9宮格上的事件陣列，Length = ConstValue.GPE_MAX_LEVEL</summary>
        [SerializeField]
        public GameProgressEvent[] events;

        /// <summary>實際完成的事件</summary>
        [SerializeField]
        public List<SavedGameProgressEvent> saveds = new List<SavedGameProgressEvent>();

        //---------------------
        // METHOD : PUBLIC
        //---------------------
        public GameProgressEventsOfStage(int requiredFightCnt)
        {
            // 生成第一個Fight+Boss事件
            firstEvent = new GameProgressEvent(0, GameProgressEventType.Fight);
            // The boss sits at GPE_MAX_LEVEL, one past the last slot of events, so it lives only
            // in bossEvent and never in the grid array.
            bossEvent = new GameProgressEvent(ConstValue.GPE_MAX_LEVEL, GameProgressEventType.Boss);
            // The full required count gates the Boss through CanChallengeBoss, while the grid gets
            // one Fight fewer unless GPE_FIGHT_MIN_AMOUNT is higher; required 5 gives 4. The
            // quotas cover GPE_MAX_LEVEL - 1 cells because slot 0 is taken by firstEvent.
            requiredCntToChallengeBoss = requiredFightCnt;

            // 生成Fight數量依照挑戰BOSS而定 (扣除BOSS事件)
            int targetFightCnt = Mathf.Max(requiredFightCnt - 1, ConstValue.GPE_FIGHT_MIN_AMOUNT);
            
            // 依據目標需求量，分配各類事件的配額
            Dictionary<GameProgressEventType, int> eventCountDic = ResetAllEventsCount(ConstValue.GPE_MAX_LEVEL - 1, targetFightCnt);
            
            // Placement consumes the quotas, so the dictionary counts down while the grid is built
            // and is not kept afterwards.
            CreateGameProgressEventsOfStage(eventCountDic);
        }

        /// <summary> 設定第一個事件取代成跳轉店+殺幣 </summary>
        public void SetFirstEventToLaunchStore()
        {
            // Only the firstEvent field is replaced; events[0] still refers to the Fight object
            // placed there at construction.
            firstEvent = new GameProgressEvent(0, GameProgressEventType.LaunchStore);
        }

        //---------------------
        // METHOD : PRIVATE
        //---------------------
        private Dictionary<GameProgressEventType, int> ResetAllEventsCount(int needAssignCnt, int requiredCnt)
        {
            // Fight gets the required count. Elite, Store, Rest and Meditation each get 20% of the
            // rest, rounded and at least 1, and Event takes what remains. For 11 slots with 4
            // Fights, 7 remain; 7 x 0.2 = 1.4 rounds to 1 each, so Event gets 3 and the total is
            // 11.
            Dictionary<GameProgressEventType, int> result = new Dictionary<GameProgressEventType, int>();

            // 1. 将 Fight 固定为目标量
            result[GameProgressEventType.Fight] = requiredCnt;
            int available = needAssignCnt - result[GameProgressEventType.Fight];

            // 2. 每种事件依比例分配，至少为 1
            result[GameProgressEventType.Elite] = Mathf.Max(1, Mathf.RoundToInt(available * 0.2f));
            result[GameProgressEventType.Store] = Mathf.Max(1, Mathf.RoundToInt(available * 0.2f));
            result[GameProgressEventType.Rest] = Mathf.Max(1, Mathf.RoundToInt(available * 0.2f));
            result[GameProgressEventType.Meditation] = Mathf.Max(1, Mathf.RoundToInt(available * 0.2f));
            
            available -= result[GameProgressEventType.Elite];
            available -= result[GameProgressEventType.Store];
            available -= result[GameProgressEventType.Rest];
            available -= result[GameProgressEventType.Meditation];
            
            // Event never goes below zero. When the minimum of 1 per type overshoots, the totals
            // stop adding up: 8 slots with 6 Fights leave 2 but hand out 4, the total becomes 10,
            // and the mismatch branch below logs an error. The quotas are still returned as they
            // are.
            result[GameProgressEventType.Event] = Mathf.Max(0, available);
            
            // The breakdown string is only logged and does not change the returned quotas.
            var sb = new StringBuilder();
            var total = 0;
            foreach(KeyValuePair<GameProgressEventType, int> kv in result)
            {
                total += kv.Value;
                sb.AppendLine();
                sb.AppendFormat("[{0}][{1}]", kv.Key.ToString(), kv.Value);
            }
            sb.AppendFormat("[{0}][{1}]", "TOTAL", total);

            if(total != needAssignCnt)
            {
                // 数量不匹配
                Debug.LogErrorFormat("[GameProgressEventsOfStage] GetEventCount validateCnt fai, validateCnt[{0}] !=  needAssignCnt[{1}]", total, needAssignCnt);
                Debug.LogError(sb.ToString());
            }
            else
            {
                Debug.Log("[GetEventCount]" + sb.ToString());
            }
            return result;
        }

        /// <summary>生成真實每個事件在9宮格上的分佈</summary>
        private void CreateGameProgressEventsOfStage(Dictionary<GameProgressEventType, int> eventDic)
        {
            // 初始化主事件
            events = new GameProgressEvent[ConstValue.GPE_MAX_LEVEL];
            // Slot 0 holds firstEvent, and grid cells map to 1 + row * GPE_COLUME_CNT + column, so
            // events needs more than GPE_ROW_CNT * GPE_COLUME_CNT slots. Fights are placed first,
            // and the other events fill only the cells they leave empty.
            events[0] = firstEvent;
            
            // 分配Fight事件
            SetFightEvents(eventDic);
            
            // 分配剩餘事件
            SetOtherEvents(eventDic);
        }
        
        /// <summary> 將分配到的Fight事件填充到9宮格陣列中，行分佈需要均勻</summary>
        private void SetFightEvents(Dictionary<GameProgressEventType, int> eventDic)
        {
            // 初始化每行的權重
            float rowPower = 1f / ConstValue.GPE_COLUME_CNT;
            // Each row starts at weight 1 / GPE_COLUME_CNT and gains that much for each column in
            // which it is not picked. With 4 columns, a row skipped three times reaches 1.0, and
            // RandomRowIndex then returns it outright.
            float[] powerOfRow = new float[ConstValue.GPE_ROW_CNT];

            // 紀錄連續配置的行數量
            int[] consecutiveCnt = new int[ConstValue.GPE_ROW_CNT];

            // 預設各行都有相同的權重
            for(int rowIdx = 0; rowIdx < ConstValue.GPE_ROW_CNT; rowIdx++)
            {
                powerOfRow[rowIdx] = rowPower;
            }

            // 逐列分配Fight事件
            for(int col = 0; col < ConstValue.GPE_COLUME_CNT; col++)
            {
                // 複製一份權重
                float[] tempPowerOfRow = (float[])powerOfRow.Clone();
                
                // 停用超過連續配置
                for (int rowIdx = 0; rowIdx < ConstValue.GPE_ROW_CNT; rowIdx++)
                {
                    // A blocked row gets weight 0 in the copy only. With a limit of 3, a row
                    // picked for two columns in a row has count 2 and sits out the next column.
                    if (consecutiveCnt[rowIdx] >= ConstValue.GPE_FIGHT_CONTINUE_LIMIT - 1)
                    {
                        tempPowerOfRow[rowIdx] = 0f;
                    }
                }
                
                // 隨機選一行
                int randomRow = RandomRowIndex(tempPowerOfRow);

                // 未選中的行加大權重，選中的行重置權重
                for (int rowIdx = 0; rowIdx < ConstValue.GPE_ROW_CNT; rowIdx++)
                {
                    // Every unpicked row gains weight and loses its streak, while the picked row
                    // drops back to the base weight and extends its streak.
                    if (randomRow != rowIdx)
                    {
                        powerOfRow[rowIdx] += rowPower;
                        consecutiveCnt[rowIdx] = 0; // 重置連續計數
                    }
                }
                powerOfRow[randomRow] = rowPower;
                consecutiveCnt[randomRow]++;

                // 更新事件陣列
                var type = GameProgressEventType.Fight;
                // At most one Fight is placed per column here, so any Fight quota beyond
                // GPE_COLUME_CNT is left for SetOtherEvents to draw.
                var index = GetEventIndex(randomRow, col);
                var data = new GameProgressEvent(index, type);
                events[index] = data;

                // 減少配額
                if(!CostCountOfEventFromDic(eventDic, type))
                {
                    // Reached when the Fight quota drops below zero. The Fight just written stays
                    // on the grid, and the quota is left at -1.
                    return;
                }
            }
        }

        /// <summary>依據每一行的權重，隨機抽選其中一個index</summary>
        private int RandomRowIndex(float[] powerOfCol)
        {
            // 創建一個 List 來存储可選的行索引
            List<int> weightedIndices = new List<int>();

            // 计算总权重
            float totalWeight = 0;
            // A row at weight 1 or more wins at once, in row order, before any later row is
            // examined.
            for (int loopRow = 0; loopRow < powerOfCol.Length; loopRow++)
            {
                // 權重達到1則直接選該行
                if (powerOfCol[loopRow] >= 1f)
                {
                    return loopRow;
                }                
                
                totalWeight += powerOfCol[loopRow];

                // 只有大于0才紀錄 (有可能禁止該行出現)
                if (powerOfCol[loopRow] > 0f)
                {
                    // Rows at weight 0 are blocked: they are left out of the candidates and add
                    // nothing to totalWeight.
                    weightedIndices.Add(loopRow);
                }
            }

            // 如果沒得選則回傳第一個，這不該發生
            if(weightedIndices.Count <= 0)
            {
                Debug.LogError("RandomRowIndex fail, no can select");
                return 0;
            }
            
            // 生成一个 0 到 totalWeight 的随机数
            float randomValue = UnityEngine.Random.Range(0f, totalWeight);

            // Only the number of candidates matters here, not their weights. With three candidates
            // the ratio rounds to 0, 1, 2 or 3 over spans of 1/6, 1/3, 1/3 and 1/6, and 3 is
            // clamped to 2, giving shares of about 1/6, 1/3 and 1/2.
            int roundResultIndexIdx = Mathf.RoundToInt(randomValue/totalWeight * weightedIndices.Count);

            // 超過小於預防神秘數字
            if(roundResultIndexIdx < 0)
            {
                roundResultIndexIdx = 0;
            }
            else if(roundResultIndexIdx >= weightedIndices.Count)
            {
                roundResultIndexIdx = weightedIndices.Count - 1;
            }

            return weightedIndices[roundResultIndexIdx];
        }

        /// <summary> 補分配剩餘的事件陣列 </summary>
        private void SetOtherEvents(Dictionary<GameProgressEventType, int> eventDic)
        {
            // 在最後一列穿插1個Rest
            TrySetRestEventsBefore(eventDic, GameProgressEventType.Rest, 1, ConstValue.GPE_COLUME_CNT - 1);
            
            // 在倒數第二列穿插1個Store
            TrySetRestEventsBefore(eventDic, GameProgressEventType.Store, 1, ConstValue.GPE_COLUME_CNT - 2);

            // 依序填滿每一行的空格
            for(var row = 0; row < ConstValue.GPE_ROW_CNT; row++)
            {
                // The calls above first place one Rest in the last column and one Store in the
                // column before it. Each row is then filled left to right, and lowPriorityEvent
                // starts as Elite, so a row's first new cell avoids Elite while other quotas
                // remain.
                GameProgressEventType lowPriorityEvent = GameProgressEventType.Elite;
                for(var col = 0; col < ConstValue.GPE_COLUME_CNT; col++)
                {
                    var index = GetEventIndex(row, col);
                    if(events[index] == null)
                    {
                        // 實際要設定數值
                        var eventType = GetRandomEvent(eventDic, lowPriorityEvent);
                        // The type just chosen is excluded from the next draw in this row, so two
                        // newly filled neighbours get different types unless nothing else is left.
                        // Cells that already hold a Fight do not update it.
                        lowPriorityEvent = eventType;
                        events[index] = new GameProgressEvent(index, eventType);
                        
                        // 減少配額
                        if(!CostCountOfEventFromDic(eventDic, eventType))
                        {
                            // Stops the whole fill once a quota goes below zero, so any cells not
                            // yet reached stay null.
                            return;
                        }
                    }
                }
            }
        }
        
        /// <summary> 從指定的column往前，依序嘗試分配該事件的配額 </summary>
        private void TrySetRestEventsBefore(Dictionary<GameProgressEventType, int> eventDic, GameProgressEventType setEvent, int setEventCnt, int assignColumn)
        {
            // Tries at most the smaller of the quota and setEventCnt, so a missing key or a quota
            // of 0 places nothing. After a success the next try moves two columns left, and after
            // a failure one: from column 3, a success leads to column 1. With setEventCnt 1, as in
            // the calls above, only one try is made.
            var resetEventCnt = 0;
            if(!eventDic.TryGetValue(setEvent, out resetEventCnt))
            {
                return;
            }

            setEventCnt = Mathf.Min(resetEventCnt, setEventCnt);
            for(var loopCount = 0; loopCount < setEventCnt; loopCount++)
            {
                if(TrySetEventToAssignColumn(eventDic, setEvent, assignColumn))
                {
                    assignColumn--;
                }
                assignColumn--;
                
                if(assignColumn < 0)
                {
                    return;
                }
            }
        }
        
        /// <summary> 依據想要配置的column，去找是否有空格可以塞數值 </summary>
        private bool TrySetEventToAssignColumn(Dictionary<GameProgressEventType, int> eventDic, GameProgressEventType setEvent, int assignCol)
        {
            // Columns outside 0 to GPE_COLUME_CNT - 1 are logged and refused without charging the
            // quota.
            if(assignCol < 0 || assignCol >= ConstValue.GPE_COLUME_CNT)
            {
                Debug.LogError("[GameProgressEventsOfStage] TrySetEventToDirectColumn fail, setColumn is wrong: " + assignCol);
                return false;
            }

            // 隨機選一行
            var randomRow = UnityEngine.Random.Range(0, ConstValue.GPE_ROW_CNT);
            
            // 如果該位置已有事件，就往row下一列檢查
            for(var loopRow = 0; loopRow < ConstValue.GPE_ROW_CNT; loopRow++)
            {
                // Starts from a random row and wraps to row 0 after the last row, so each row of
                // the column is checked once. A full column returns false.
                int index = GetEventIndex(randomRow, assignCol);
                if(events[index] != null)
                {
                    randomRow++;
                    if(randomRow >= ConstValue.GPE_ROW_CNT)
                    {
                        randomRow = 0;
                    }
                }
                else
                {
                    // 沒有，就直接指定，並且減少配額
                    if(!CostCountOfEventFromDic(eventDic, setEvent))
                    {
                        // Here the quota is charged before the cell is written, so an exhausted
                        // quota places nothing, though its count has already dropped below zero.
                        return false;
                    }
                    
                    Debug.LogFormat("[GameProgressEventsOfStage] TrySetEventToAssignColumn success, event[{0}], [{1}][{2}]", setEvent.ToString(), randomRow, assignCol);
                    events[index] = new GameProgressEvent(index, setEvent);
                    return true;
                }
            }
            
            // 所有的row、col該位置都有數值，不該發生
            return false;
        }
        
        /// <summary> 依据可用配额和事件比例进行随机分配 </summary>
        private GameProgressEventType GetRandomEvent(Dictionary<GameProgressEventType, int> eventDic, GameProgressEventType lowPriorityEvent)
        {
            // Sums the quotas of every type except lowPriorityEvent. If nothing else is left, the
            // excluded type itself is returned.
            int leftTotalCnt = 0;
            foreach (KeyValuePair<GameProgressEventType, int> kv in eventDic)
            {
                if(lowPriorityEvent != kv.Key)
                {
                    leftTotalCnt += kv.Value;
                }
            }
            if(leftTotalCnt <= 0)
            {
                Debug.Log("[GameProgressEventsOfStage] GetRandomEvent fail, leftTotalCnt = 0: " + lowPriorityEvent.ToString());
                return lowPriorityEvent;
            }
            
            // 生成每個random範圍
            var attPoint = (1f / leftTotalCnt);
            // Each unit of quota, in dictionary order, is one trial whose acceptance threshold
            // grows by 1/leftTotalCnt, so the k-th unit reached is accepted with chance
            // k/leftTotalCnt. With three units left the shares come out as 1/3, 4/9 and 2/9, so
            // the units do not get equal shares.
            var targetValue = attPoint;
            foreach (KeyValuePair<GameProgressEventType, int> kv in eventDic)
            {
                if(lowPriorityEvent != kv.Key && kv.Value > 0)
                {
                    for(var loopCount = 0; loopCount < kv.Value; loopCount++)
                    {
                        var random = UnityEngine.Random.Range(0f, 1f);
                        if(random > targetValue)
                        {
                            targetValue += attPoint;
                        }
                        else
                        {
                            return kv.Key;
                        }
                    }
                }
            }
            
            // Reached only if every trial fails, which the last threshold of about 1 makes rare.
            // An error is logged and Event is returned.
            Debug.LogError("[GameProgressEventsOfStage] GetRandomEvent fail get nothing");
            return GameProgressEventType.Event;
        }

        /// <summary> 更新配額 </summary>
        private bool CostCountOfEventFromDic(Dictionary<GameProgressEventType, int> eventDic, GameProgressEventType eventType)
        {
            // Charges one unit and returns false once the count falls below zero; the count stays
            // decremented either way. A type with no key throws KeyNotFoundException.
            eventDic[eventType] -= 1;
            if(eventDic[eventType] < 0)
            {
                return false;
            }
            return true;
        }
        
        /// <summary> 印出分配到的配額，驗證 </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void DebugPrintEventCountDic(Dictionary<GameProgressEventType, int> eventDic)
        {
            // Calls to this method compile away unless UNITY_EDITOR is defined; when it does run,
            // the counts are logged at error level.
            var sb = new StringBuilder();
            foreach (KeyValuePair<GameProgressEventType, int> kv in eventDic)
            {
                sb.AppendLine();
                sb.AppendFormat("[{0}][{1}]", kv.Key.ToString(), kv.Value);
            }
            Debug.LogError("[PrintEventCountDic]" + sb.ToString());
        }
        
        #region "D~~"
        /// <summary>
        /// Each printed line is one column of the grid with its rows side by side, and every grid
        /// cell must be non-null when this runs.
        /// </summary>
        public string DebugGetEventsByString()
        {
            var sb = new StringBuilder();
            sb.AppendLine();
            for(int col = 0; col < ConstValue.GPE_COLUME_CNT; col++)
            {
                for(int row = 0; row < ConstValue.GPE_ROW_CNT; row++)
                {
                    var index = GetEventIndex(row, col);
                    var e = events[index];
                    sb.AppendFormat("[{0:00}:{1}], \t", e.eventIndex, e.eventType);
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
        #endregion

        #region 計算完成進度
        
        /// <summary>檢查是不是戰鬥事件</summary>
        public bool IsChallengeType(string eventType)
        {
            // Saved events hold their type as a string, so the enum names are compared; only Fight
            // and Elite count as challenges.
            if(eventType == GameProgressEventType.Fight.ToString())
            {
                return true;
            }
            if(eventType == GameProgressEventType.Elite.ToString())
            {
                return true;
            }
            return false;
        }
        
        /// <summary>計算已完成的戰鬥事件次數，可忽略指定事件</summary>
        public int GetCountOfWin(SavedGameProgressEvent ignoreEvent = null)
        {
            // Counts Fight and Elite saves regardless of hp. It skips the one save that is the
            // same object as ignoreEvent, so a save can be left out of its own check.
            int cnt = 0;
            foreach(var saved in saveds)
            {
                if(ignoreEvent != null)
                {
                    if(ignoreEvent == saved)
                    {
                        continue;
                    }
                }
                
                if(IsChallengeType(saved.gameEvent))
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>是不是可以挑戰Boss了</summary>
        public bool CanChallengeBoss(SavedGameProgressEvent ignoreEvent)
        {
            // With 5 required, three Fight saves, two Elite saves and one Rest save give 5 and
            // allow the Boss; ignoring one of the Fights gives 4 and does not.
            var winCnt = GetCountOfWin(ignoreEvent);
            return winCnt >= requiredCntToChallengeBoss;
        }
        #endregion

        #region 一般存取

        /// <summary>保存所相關數值</summary>
        public void AddNewSavedGameProgressEvent(SavedGameProgressEvent newLvProgress)
        {
            // Saves are appended in completion order, and GetLastSavedGameProgressEvent and
            // GetLeftEventsCnt read this list.
            saveds.Add(newLvProgress);
        }

        /// <summary>取得(挑戰)Boss事件</summary>
        public GameProgressEvent GetBossEvent()
        {
            return bossEvent;
        }

        /// <summary>取得第一個事件</summary>
        public GameProgressEvent GetFirstEvent()
        {
            return firstEvent;
        }

        /// <summary>取得9宮格分配到的事件</summary>
        public GameProgressEvent GetEvent(int rowIdx, int eventIdx)
        {
            // Only the flat index is bounds-checked, so a column past the end wraps into the next
            // row. With 3 columns, row 0 column 3 returns row 1 column 0.
            var index = GetEventIndex(rowIdx, eventIdx);
            if(index < 0 || index >= events.Length)
            {
                Debug.LogWarningFormat("[GameProgressEventsOfStage] GetEvent fail, rowIdx[{0}], eventIdx[{1}]", rowIdx, eventIdx);
                return null;
            }
            return events[index];
        }
        
        private int GetEventIndex(int row, int column)
        {
            // The +1 skips slot 0, which holds firstEvent. With 3 columns, row 1 column 2 maps to
            // 1 + 3 + 2 = 6.
            return 1 + (row * ConstValue.GPE_COLUME_CNT + column);
        }

        /// <summary>檢查是否含有該index的事件，用來判斷是否可重玩該事件</summary>
        public bool ContainsEvent(int eventIndex)
        {
            // Matches completed saves by eventIndex only, so it tells whether that position has
            // already been played in this stage.
            foreach(SavedGameProgressEvent saved in saveds)
            {
                if(saved.eventIndex == eventIndex)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>檢查是否含有一開始跟完成後有某個Fight的key值</summary>
        public bool ContainFight(string fightKey)
        {
            // A key matches if any saved event selected it or any grid event carries it. Empty
            // keys on either side never match.
            foreach(var data in saveds)
            {
                if(string.IsNullOrEmpty(data.selectGameEventKey))
                {
                    continue;
                }
                if(data.selectGameEventKey == fightKey)
                {
                    return true;
                }
            }
            
            foreach(var data in events)
            {
                if(string.IsNullOrEmpty(data.fightKey))
                {
                    continue;
                }
                if(data.fightKey == fightKey)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 計算完成的總數
        /// <summary>取得Elite事件勝利次數 (有血)</summary>
        public int GetBeatEliteCnt()
        {
            // An Elite save counts as beaten only when its hp is above zero. GameProgress sums
            // this count over all stages and halves it for kill coins.
            var totalCnt = 0;
            var compareEliteString = GameProgressEventType.Elite.ToString();
            foreach(SavedGameProgressEvent saved in saveds)
            {
                if(saved.gameEvent != compareEliteString)
                {
                    continue;
                }
                if(saved.hp <= 0)
                {
                    continue;
                }
                
                totalCnt++;
            }
            return totalCnt;
        }
        
        /// <summary>取得Boss事件勝利次數 (有血)</summary>
        public int GetBeatBossCnt()
        {
            // Applies the same hp rule as GetBeatEliteCnt, but to Boss saves.
            var totalCnt = 0;
            var compareBossString = GameProgressEventType.Boss.ToString();
            foreach(SavedGameProgressEvent saved in saveds)
            {
                if(saved.gameEvent != compareBossString)
                {
                    continue;
                }
                if(saved.hp <= 0)
                {
                    continue;
                }
                
                totalCnt++;
            }
            return totalCnt;
        }
        #endregion

        #region 目前訊息更新
        
        /// <summary> 目前剩餘事件數量 </summary>
        public int GetLeftEventsCnt()
        {
            int total = events.Length;
            int now = saveds.Count;
            // Compares the saves against the whole events array, which includes slot 0 but not the
            // boss, and floors the result at zero. 10 slots and 3 saves give 7; 12 saves give 0.
            int left = Mathf.Max(0, total - now);
            return left;
        }
        
        /// <summary> 取得最後一個事件，如果沒有就會是Null </summary>
        public SavedGameProgressEvent GetLastSavedGameProgressEvent()
        {
            if(saveds.Count <= 0)
            {
                return null;
            }
            // Returns the most recently appended save.
            return saveds[saveds.Count - 1];
        }
        
        #endregion
        
    }
}
