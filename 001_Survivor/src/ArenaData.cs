/*
 * Holds tuning data and helpers for the arena and store flow, plus the analytics wrapper that
 * reports player choices. AIChance and UpgradeRewardChance turn configured numbers into a clamped
 * chance value and hand it to DrabeVan.RandomHelper.IsPass for the draw. AnalyticsController
 * builds each event the same way: it fills an ordered AnalyticCustomEventList, forwards it to
 * GameAnalytics through SendGACustomEvent, and then logs the same list with PrintLog. ArenaData is
 * a ScriptableObject asset of prices, heal values and per-FightType atmosphere settings, and its
 * Validate method checks those settings against atmosphereMax and ConstValue.MAX_ARENA_CNT.
 * AccessControl is a small on/off gate whose Pause returns the previous state so that a caller can
 * restore it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Survivor
{
    /// <summary>
    /// Serializable chance setting that starts from a base chance and can be raised or lowered by
    /// how much HP has been lost, so the odds grow (or shrink) as a unit gets hurt.
    /// </summary>
    [Serializable]
    public class AIChance
    {
        [SerializeField]
        public int chance = 50;

        /// <summary>
        /// Lost-HP fraction (0–1) that has to be exceeded before any bonus applies; only the part
        /// above this threshold counts.
        /// </summary>
        [SerializeField]
        public float startChanceByLostHpPercent;     
        /// <summary>
        /// Chance points gained per percentage point of lost HP above the threshold; a negative
        /// value turns the bonus into a penalty.
        /// </summary>
        [SerializeField]
        public float addChanceByLostHpPercent = 0.5f;     
        /// <summary>
        /// Largest size of the bonus in either direction; a negative rate is clamped at the
        /// negative of this value.
        /// </summary>
        [SerializeField]
        public int addChanceByLostHpPercentLimit = 50;
        [SerializeField, Range(0f, 1f)]
        float debugLostHpPercent = 1f;      // 測試 UI 顯示用，抽機率時會被傳入的值覆蓋

        /// <summary>
        /// Builds an inspector preview string from debugLostHpPercent, using the same add-and-clamp
        /// steps as IsPass(float) but without drawing.
        /// </summary>
        string GetDescOfChance()
        {
            int addChance = GetAddChance(debugLostHpPercent);
            int currentChance = chance + addChance;
            currentChance = Mathf.Min(currentChance, 100);
            currentChance = Mathf.Max(currentChance, 0);
            return $"ex: 基礎機率[{chance}]+損血增加[{addChance}]=最高機率[{currentChance}] ";
        }

        public bool IsPass(float lostHpPercent)
        {
            // Out-of-range input is logged and clamped to 0 or 1, so GetAddChance always works on
            // a fraction between 0 and 1.
            if (lostHpPercent < 0f) {
                Debug.LogWarning("[AIChance] lostHpPercent < 0 : " + lostHpPercent);
                lostHpPercent = 0f;
            }
            else if (lostHpPercent > 1f) {
                Debug.LogWarning("[AIChance] lostHpPercent > 1 : " + lostHpPercent);
                lostHpPercent = 1f;
            } 
            
            int currentChance = chance;
            int addChance = GetAddChance(lostHpPercent);
            currentChance += addChance;
            Debug.LogFormat("[AIChance] [{0}]+[{1}]=[{2}]", chance, addChance, currentChance);

            // The sum is clamped to 0–100 before the draw. For example, a base of 90 plus a bonus
            // of 30 is drawn as 100, and a base of 10 with a penalty of −40 is drawn as 0.
            currentChance = Mathf.Min(currentChance, 100);
            currentChance = Mathf.Max(currentChance, 0);
            return DrabeVan.RandomHelper.IsPass(currentChance);
        }

        /// <summary>
        /// Subtracts the threshold from the lost fraction, scales what remains to percentage points
        /// and multiplies by the rate, then caps the result at the limit. Example: start 0.2, rate
        /// 0.5, limit 50, lost 0.8 gives (0.8−0.2)*100*0.5 = 30, which is under 50, so the bonus is
        /// 30. Any lost fraction at or below the threshold returns 0.
        /// </summary>
        int GetAddChance(float lostHpPercent)
        {
            lostHpPercent -= startChanceByLostHpPercent;
            if (lostHpPercent <= 0) {
                return 0;
            }

            int addChance = Mathf.RoundToInt(lostHpPercent * 100 * addChanceByLostHpPercent);
            // The cap has to follow the sign of the rate. With rate −0.5, start 0, limit 50 and
            // lost 1.0, the raw value is −50, and Max(−50, −50) keeps it at −50.
            if (addChanceByLostHpPercent >= 0) {
                addChance = Mathf.Min(addChance, addChanceByLostHpPercentLimit);
            }
            else {
                // 負值情況
                addChance = Mathf.Max(addChance, -addChanceByLostHpPercentLimit );
            }
            return addChance;
        }

        /// <summary>
        /// Draws against the base chance alone. The lost-HP bonus is not applied, and the value is
        /// passed on without the 0–100 clamp.
        /// </summary>
        public bool IsPass()
        {
            return DrabeVan.RandomHelper.IsPass(chance);
        }
    }

    /// <summary>
    /// Serializable boolean gate. The access flag is the only state, and CanPassAccess reports it.
    /// </summary>
    [Serializable]
    public class AccessControl
    {
        [DrabeVan.MWReadOnly, SerializeField]
        bool access = true;

        public AccessControl(bool access = true)
        {
            this.access = access;
        }

        /// <summary>
        /// Closes the gate and returns the state it had before. A caller that passes this value
        /// back to Resume restores that state. If the gate was already closed, Pause returns false,
        /// and Resume(false) leaves it closed.
        /// </summary>
        public bool Pause ()
        {
            bool oldValue = access;
            access = false;
            return oldValue;
        }

        /// <summary>
        /// With no argument, Resume opens the gate. Passing the value returned by Pause restores
        /// the earlier state instead.
        /// </summary>
        public void Resume (bool access = true)
        {
            this.access = access;
        }

        /// <summary>
        /// The result depends only on the stored flag. eventName does not affect it.
        /// </summary>
        public bool CanPassAccess(string eventName = "") 
        {
            return access;
        }
    }

    /// <summary>
    /// Reports gameplay choices to GameAnalytics as design events. Each public Send method skips
    /// null or empty input, adds key/value pairs in a fixed order, then calls SendGACustomEvent
    /// followed by PrintLog. Init is the only method here that calls GameAnalytics.Initialize.
    /// </summary>
    public class AnalyticsController : DrabeVan.Singleton<AnalyticsController> {

        public void Init() {
            GameAnalyticsSDK.GameAnalytics.Initialize();
        }

        /// <summary>
        /// Writes the event name and every pair, one per line, to the Unity console. Duplicate keys
        /// appear once per pair, in insertion order.
        /// </summary>
        void PrintLog(string eventName, AnalyticCustomEventList eventDatas)
        {
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            stb.AppendFormat("Analytic: [{0}]", eventName);
            stb.AppendLine();
            foreach (var item in eventDatas) {
                stb.AppendFormat("[{0}][{1}]", item.Key, item.Value);
                stb.AppendLine();
            }
            Debug.Log(stb.ToString());
        }

        /// <summary>
        /// Each pair becomes its own design event, so one list can produce many events. Strings are
        /// folded into the event id ("name:key:value") with no numeric value. An int, float or
        /// double gives the id "name:key" with the number converted to float.
        /// </summary>
        void SendGACustomEvent(string eventName, AnalyticCustomEventList eventDatas) {
            foreach (var item in eventDatas) {
                if (item.Value is string) {
                    var key = string.Format("{0}:{1}:{2}", eventName, item.Key, item.Value);
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent(key);
                    Debug.Log("[SendGACustomEvent] object is string: " + key);
                }
                else if (item.Value is int || item.Value is float || item.Value is double) {
                    var key = string.Format("{0}:{1}", eventName, item.Key);
                    float number = Convert.ToSingle(item.Value);
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent(key, number);
                        Debug.Log("[SendGACustomEvent] object is number: " + key + ":" + number);
                }
                else {
                    // Any other boxed type, such as long, bool or an enum, only logs a warning,
                    // and no event is sent for that pair.
                    Debug.LogWarning("[SendGACustomEvent] object is unknow");
                }
            }
        }

        /// <summary>
        /// Combines the two strings as "build_number" into a single string pair, so GameAnalytics
        /// receives one event whose id ends in that combined version.
        /// </summary>
        public void SendBuildVersion(string buildVersion, string versionNumber) {
            var eventName = "BuildVersion";
            var eventDatas = new AnalyticCustomEventList();
            var version = string.Format("{0}_{1}", buildVersion, versionNumber);
            eventDatas.Add("Version", version);
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        /// <summary>
        /// Records every offered reward under "Cards" and every chosen one under "Selected". Null
        /// entries are skipped. Either list being null drops the whole event.
        /// </summary>
        public void SendTrinketRewards(List<CardData> cardDatasOfReward, List<CardData> selectedRewards)
        {
            if (cardDatasOfReward == null || selectedRewards == null) {
                Debug.Log("[AnalyticsCtrl] SendTrinketRewards parameters is null");
                return;
            }

            var eventName = "TrinketRewards";
            var eventDatas = new AnalyticCustomEventList();
            for (int i = 0; i < cardDatasOfReward.Count; i++)
            {
                var cd = cardDatasOfReward[i];
                if (cd == null)
                    continue;

                eventDatas.Add("Cards", cd.GetAnalyticCardKey());
            }
            for (int i = 0; i < selectedRewards.Count; i++)
            {
                var cd = selectedRewards[i];
                if (cd == null)
                    continue;
                eventDatas.Add("Selected", cd.GetAnalyticCardKey());
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }


        public void SendCardRewardsOnEndFight(List<CardData> cardDatasOfReward, List<CardData> selectedRewards)
        {
            if (cardDatasOfReward == null || selectedRewards == null) {
                Debug.Log("[AnalyticsCtrl] SendCardRewardsOnEndFight parameters is null");
                return;
            }

            var eventName = "CardRewardsOnEndFight";
            var eventDatas = new AnalyticCustomEventList();
            for (int i = 0; i < cardDatasOfReward.Count; i++)
            {
                var cd = cardDatasOfReward[i];
                if (cd == null)
                    continue;

                var key = cd.GetAnalyticCardKey();
                eventDatas.Add("Cards", key);
            }
            for (int i = 0; i < selectedRewards.Count; i++)
            {
                var cd = selectedRewards[i];
                if (cd == null)
                    continue;
                var key = cd.GetAnalyticCardKey();
                eventDatas.Add("Selected", key);
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        /// <summary>
        /// Card entries are reported through their data. Cards that are null, or whose data is
        /// null, are skipped. A null or empty list only logs a warning.
        /// </summary>
        public void SendLevelupCard (List<Card> cards)
        {
            if (cards == null || cards.Count <= 0) {
                Debug.LogWarning("[AnalyticsCtrl] SendLevelupCard parameters is null");
                return;
            }

            var eventName = "LevelupCard";
            var eventDatas = new AnalyticCustomEventList();
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Card", item.data.GetAnalyticCardKey());
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendRewardsOnMeditation(List<CardData> cardDatasOfReward, List<CardData> selectedRewards)
        {
            if (cardDatasOfReward == null || selectedRewards == null) {
                Debug.Log("[AnalyticsCtrl] SendCardRewardsOnMeditation parameters is null");
                return;
            }

            var eventName = "RewardsOnMeditation";
            var eventDatas = new AnalyticCustomEventList();
            for (int i = 0; i < cardDatasOfReward.Count; i++)
            {
                var cd = cardDatasOfReward[i];
                if (cd == null)
                    continue;
                eventDatas.Add("Cards", cd.GetAnalyticCardKey());
            }
            for (int i = 0; i < selectedRewards.Count; i++)
            {
                var cd = selectedRewards[i];
                if (cd == null)
                    continue;
                eventDatas.Add("Selected", cd.GetAnalyticCardKey());
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendRemoveCard (List<Card> cards)
        {
            if (cards == null || cards.Count <= 0) {
                Debug.LogWarning("[AnalyticsCtrl] SendRemoveCard parameters is null");
                return;
            }

            var eventName = "RemoveCard";
            var eventDatas = new AnalyticCustomEventList();
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Card", item.data.GetAnalyticCardKey() );
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendSwapCard(List<Card> cards)
        {
            if (cards == null || cards.Count <= 0) {
                Debug.LogWarning("[AnalyticsCtrl] SendSwapCard parameters is null");
                return;
            }

            var eventName = "SwapCard";
            var eventDatas = new AnalyticCustomEventList();
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Card", item.data.GetAnalyticCardKey());
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        /// <summary>
        /// Reports run totals from gameProgress and its arenaKeepInfo, then lists equipment, items
        /// and deck by key. Whether a stat is actually sent depends on its runtime type matching
        /// one of the types handled by SendGACustomEvent.
        /// </summary>
        public void SendGameOver(GameProgress gameProgress)
        {
            if (gameProgress == null) {
                Debug.LogWarning("[AnalyticsCtrl] SendGameOver parameters is null");
                return;
            }

            var eventName = "GameOver";
            var eventDatas = new AnalyticCustomEventList();
            eventDatas.Add("Status",    gameProgress._status );
            eventDatas.Add("totalPlaySec",    gameProgress.totalPlaySec );
            eventDatas.Add("levelOfTotal",    gameProgress.levelOfTotal );
            eventDatas.Add("levelOfStage",    gameProgress.levelOfStage );
            eventDatas.Add("indexOfStage",    gameProgress.indexOfStage );
            eventDatas.Add("BeatEliteCnt",    gameProgress.GetBeatEliteCnt() );
            eventDatas.Add("leftCoin",    gameProgress.arenaKeepInfo.coinAmount );
            eventDatas.Add("totalGotCoinAmount",    gameProgress.arenaKeepInfo.totalGotCoinAmount );
            eventDatas.Add("totalKillEnemyCnt",    gameProgress.arenaKeepInfo.totalKillEnemyCnt );
            eventDatas.Add("totalMakedDmg",    gameProgress.arenaKeepInfo.totalMakedDmg );
            eventDatas.Add("totalBlockedDmg",    gameProgress.arenaKeepInfo.totalBlockedDmg );
            eventDatas.Add("onceMaxMakedDmg",    gameProgress.arenaKeepInfo.onceMaxMakedDmg );
            eventDatas.Add("onceMaxComboCnt",    gameProgress.arenaKeepInfo.onceMaxComboCnt );

            // 裝備需避免重複
            if(gameProgress.equipments != null ) {
                // Each equipment key is compared only with the previously added key, so
                // consecutive repeats are dropped but separated ones are kept. Keys A, A, B, A are
                // sent as A, B, A. A null entry is skipped without resetting the comparison, so A,
                // null, A sends A once.
                var lastInfoKey = string.Empty;
                for (int i = 0; i < gameProgress.equipments.Count; i++)
                {
                    if (gameProgress.equipments[i] == null)
                            continue;
                    if (lastInfoKey == gameProgress.equipments[i].key)
                        continue;
                    lastInfoKey = gameProgress.equipments[i].key;
                    eventDatas.Add("equipments", gameProgress.equipments[i].key );
                }
            }

            // Item pack and deck entries are not de-duplicated, so every non-null entry is sent,
            // including repeats.
            if(gameProgress.itemPack != null ) {
                for (int i = 0; i < gameProgress.itemPack.Count; i++)
                {
                    if (gameProgress.itemPack[i] == null)
                        continue;
                    eventDatas.Add("itemPack", gameProgress.itemPack[i].key );
                }
            }
            if(gameProgress.deck != null ) {
                for (int i = 0; i < gameProgress.deck.Count; i++)
                {
                    if (gameProgress.deck[i] == null)
                        continue;
                    eventDatas.Add("deck", gameProgress.deck[i].key );
                }
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        /// <summary>
        /// Sends only for battles. The method returns silently if gameEvent is empty, cannot be
        /// parsed as GameProgressEventType, or is not Fight, Elite or Boss.
        /// </summary>
        public void SendEndFight(SavedGameProgressEvent sgpe)
        {
            if (sgpe == null) {
                Debug.LogWarning("[AnalyticsCtrl] SendEndFight sgpe is null");
                return;
            }
            if (string.IsNullOrEmpty(sgpe.gameEvent)) {
                return ;
            }
            
            GameProgressEventType gameProgressEventType = GameProgressEventType.Event;
            if (DrabeVan.StringExtension.TryEnum<GameProgressEventType>(sgpe.gameEvent, out gameProgressEventType) == false) {
                return ;
            }

            if (gameProgressEventType != GameProgressEventType.Fight &&
                gameProgressEventType != GameProgressEventType.Elite && 
                gameProgressEventType != GameProgressEventType.Boss ) {
                return ;
            }

            var eventName = "EndFight";
            var eventDatas = new AnalyticCustomEventList();
            eventDatas.Add("FightType",         sgpe.gameEvent );
            eventDatas.Add("FightKey",          sgpe.selectGameEventKey );
            eventDatas.Add("UnderDmg",          sgpe.underDamage );
            eventDatas.Add("HP",                sgpe.hp );
            eventDatas.Add("Round",             sgpe.round );
            eventDatas.Add("Coin",              sgpe.totalCoin );
            eventDatas.Add("playSec",           sgpe.playSec );
            // A fight counts as won when HP after it is above zero. A key "k" with hp 0 is
            // reported as "k-LOSE".
            bool isWin = ( sgpe.hp > 0 ? true : false );
            var str = string.Format("{0}-{1}", sgpe.selectGameEventKey, (isWin ? "WIN" : "LOSE"));
            eventDatas.Add("FightResult",       str );
    
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendUsedIncrease(CardData usingEquipmentCardData)
        {
            if (usingEquipmentCardData == null)
                return ;

            var eventName = "UseIncrease";
            var eventDatas = new AnalyticCustomEventList();
            eventDatas.Add("Cards",         usingEquipmentCardData.GetAnalyticCardKey() );
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        /// <summary>
        /// The stage index is added only when the whole controller chain down to
        /// currentGameProgress exists. Otherwise the event carries only the card keys.
        /// </summary>
        public void SendBuyedCardsAtStore ( List<CardData> cardDatas, GamePlayController gamePlayCtrl)
        {
            if (cardDatas == null || cardDatas.Count <= 0)
                return ;

            var eventName = "BuyedCardsAtStore";
            var eventDatas = new AnalyticCustomEventList();
            if (gamePlayCtrl != null && 
                gamePlayCtrl.gameProgressCtrl != null &&
                gamePlayCtrl.gameProgressCtrl.currentGameProgress != null) {
                eventDatas.Add("IndexOfStage",  gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage );
            }
            foreach (var item in cardDatas) {
                if (item == null)
                    continue;
                eventDatas.Add("Cards",         item.GetAnalyticCardKey() );
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }
        
        /// <summary>
        /// Store removal, swap and upgrade events share one layout: the count passed in as usedCnt,
        /// an optional IndexOfStage, and then one "Cards" pair per card with data.
        /// </summary>
        public void SendRemoveCardAtStore(List<Card> cards, int removeCardCntAtStore, GamePlayController gamePlayCtrl)
        {
            if (cards == null || cards.Count <= 0) {
                return ;
            }

            var eventName = "RemoveCardAtStore";
            var eventDatas = new AnalyticCustomEventList();
            eventDatas.Add("usedCnt",       removeCardCntAtStore );
            if (gamePlayCtrl != null && 
                gamePlayCtrl.gameProgressCtrl != null &&
                gamePlayCtrl.gameProgressCtrl.currentGameProgress != null) {
                eventDatas.Add("IndexOfStage",  gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage );
            }
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Cards",         item.data.GetAnalyticCardKey() );
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendSwapCardAtStore(List<Card> cards, int swapCardCntAtStore, GamePlayController gamePlayCtrl)
        {
            if (cards == null || cards.Count <= 0) {
                return ;
            }

            var eventName = "SwapCardAtStore";
            var eventDatas = new AnalyticCustomEventList();
            
            eventDatas.Add("usedCnt",       swapCardCntAtStore );
            if (gamePlayCtrl != null && 
                gamePlayCtrl.gameProgressCtrl != null &&
                gamePlayCtrl.gameProgressCtrl.currentGameProgress != null) {
                eventDatas.Add("IndexOfStage",  gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage );
            }
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Cards",         item.data.GetAnalyticCardKey() );
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendUpgradeEquipmentAtStore (List<Card> cards, int usedCnt, GamePlayController gamePlayCtrl)
        {
            if (cards == null || cards.Count <= 0) {
                return ;
            }

            var eventName = "UpgradeEquipment";
            var eventDatas = new AnalyticCustomEventList();
            eventDatas.Add("usedCnt",       usedCnt );
            if (gamePlayCtrl != null && 
                gamePlayCtrl.gameProgressCtrl != null &&
                gamePlayCtrl.gameProgressCtrl.currentGameProgress != null) {
                eventDatas.Add("IndexOfStage",  gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage );
            }
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Cards",         item.data.GetAnalyticCardKey() );
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }

        public void SendUpgradeIncreaseAtStore (List<Card> cards, int usedCnt, GamePlayController gamePlayCtrl)
        {
            if (cards == null || cards.Count <= 0) {
                return ;
            }

            var eventName = "UpgradeIncrease";
            var eventDatas = new AnalyticCustomEventList();
            eventDatas.Add("usedCnt",       usedCnt );
            if (gamePlayCtrl != null && 
                gamePlayCtrl.gameProgressCtrl != null &&
                gamePlayCtrl.gameProgressCtrl.currentGameProgress != null) {
                eventDatas.Add("IndexOfStage",  gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage );
                
            }
            foreach (Card item in cards) {
                if (item == null || item.data == null)
                    continue;
                eventDatas.Add("Cards",         item.data.GetAnalyticCardKey() );
            }
            SendGACustomEvent(eventName, eventDatas);
            PrintLog(eventName, eventDatas);
        }
    }


    /// <summary>
    /// An ordered list of key/value pairs that allows duplicate keys, which a dictionary would not.
    /// Implementing IEnumerable together with a public Add lets it be enumerated by foreach and
    /// also permits collection-initializer syntax.
    /// </summary>
    public class AnalyticCustomEventList : System.Collections.IEnumerable
    {
        public List<KeyValuePair<string, object>> datas = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Yields the pairs by index straight from the live list, in insertion order.
        /// </summary>
        public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string, object>> GetEnumerator()
        {
            for (int i = 0; i < datas.Count; i++) {
                yield return datas[i];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Appends the pair without checking for an existing key, so repeated keys such as "Cards"
        /// each become a separate event.
        /// </summary>
        public void Add(string key, object value){
            datas.Add( new KeyValuePair<string, object>(key, value));
        }
    }


    /// <summary>
    /// Asset with the arena's economy and difficulty numbers. Several values come in two versions,
    /// and a negative difficulty selects the rookie version.
    /// </summary>
    [CreateAssetMenu]
    public class ArenaData : ScriptableObject
    {
        /// <summary>
        /// Because it is readonly, Unity does not serialize this field, so the asset cannot change
        /// it. Validate uses it as the exclusive upper bound for atmosphere values.
        /// </summary>
        public readonly int atmosphereMax = 50;
        /// <summary>
        /// Validate expects both coin lists to hold exactly ConstValue.MAX_ARENA_CNT entries.
        /// </summary>
        [SerializeField]
        List<float> coinCntPerAtmosList         = new List<float>();
        [SerializeField]
        List<float> coinCntPerAtmosListForRookie       = new List<float>();

        // fight start
        public List<AtmosphereBonusData> bonusDatas = new List<AtmosphereBonusData>();

        // arena，進行戰鬥後的能量值，會+進拉霸每回開始時，以戰鬥類型區分
        public List<AtmosphereRangeData> arenaRangeAtmospheres = new List<AtmosphereRangeData>();

        // 商店
        [SerializeField]
        public int priceOfRestoreInc = 50;
        public int priceOfRefreshCards = 75;
        public int priceOfRemoveCard = 150;
        public int priceOfSwapCard = 75;
        public int priceOfUpgradeEquipment = 50;
        public int addPriceOfUpgradeEquipment = 150;
        public int priceOfUpgradeIncrease = 100;
        public int addPriceOfUpgradeIncrease = 150;
        public int priceKillCoinRefreshCards = 1;   // 直接砍幣
        
        // rest
        [SerializeField]
        int restHealValue = 20;
        [SerializeField]
        int restHealValueForRookie = 35;

        // last cell
        [SerializeField]
        public int healValuePerLastEvent = 4;  // 停留 step * 在 Last Event 的回補 Hp(百分比)

        // Upgrade
        public List<AtmosphereThrowInFight> throwInFight = new List<AtmosphereThrowInFight>();

        // Upgrade Reward
        public UpgradeRewardChance upgradeRewardChanceStage1 = new UpgradeRewardChance();
        public UpgradeRewardChance upgradeStoreChanceStage1 = new UpgradeRewardChance();

        // Upgrade Reward
        public UpgradeRewardChance upgradeRewardChanceStage2 = new UpgradeRewardChance();
        public UpgradeRewardChance upgradeStoreChanceStage2 = new UpgradeRewardChance();




        /// <summary>
        /// A negative difficulty returns the rookie heal, which defaults to 35; zero or above
        /// returns the normal heal, which defaults to 20.
        /// </summary>
        public int GetRestHealValue(int difficulty)
        {
            if (difficulty < 0)
                return restHealValueForRookie;
            return restHealValue;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so a caller that modifies it changes
        /// the asset's data.
        /// </summary>
        public List<float> GetCoinCntPerAtmosList(int difficulty)
        {
            if (difficulty < 0)
                return coinCntPerAtmosListForRookie;
            return coinCntPerAtmosList;
        }

        /// <summary>
        /// Returns the first entry whose fightType matches, or null when no entry matches.
        /// </summary>
        public AtmosphereThrowInFight GetThrowInFightData (FightType fightType)
        {
            return throwInFight.Find(o=>o.fightType == fightType);
        }

        /// <summary>
        /// Checks each FightType value in turn and reports every problem through Debug.LogError. It
        /// stops nothing and changes nothing, so a bad asset is only flagged in the log.
        /// </summary>
        public void Validate()
        {
            if (coinCntPerAtmosList.Count != ConstValue.MAX_ARENA_CNT)
                Debug.LogError("[ArenaData] Validate fail, coinCntPerAtmosList count < ConstValue.MAX_ARENA_CNT");

            if (coinCntPerAtmosListForRookie.Count != ConstValue.MAX_ARENA_CNT)
                Debug.LogError("[ArenaData] Validate fail, coinCntPerAtmosListForRookie count < ConstValue.MAX_ARENA_CNT");
            
            foreach (FightType fightType in Enum.GetValues(typeof(FightType)))
            {
                // start atmosphere
                AtmosphereRangeData dataAtmosphereRange = arenaRangeAtmospheres.Find(o=>o.fightType == fightType);
                // A start atmosphere must lie between 0 and atmosphereMax − 1. With the maximum of
                // 50, a value of 50 is reported.
                if (dataAtmosphereRange.startValue < 0 || dataAtmosphereRange.startValue >= atmosphereMax)
                    Debug.LogError("[ArenaData] Validate fail, startAtmospheres.value: " + dataAtmosphereRange.startValue);

                // throw
                AtmosphereThrowInFight dataThrowInFight = throwInFight.Find(o=>o.fightType == fightType);
                // Throw thresholds use the same 0 to atmosphereMax − 1 range. Combo counts only
                // need to be non-negative.
                if (dataThrowInFight.throwItemAtmosphere < 0 || dataThrowInFight.throwItemAtmosphere >= atmosphereMax)
                    Debug.LogError("[ArenaData] Validate fail, dataThrowInFight.throwItemAtmosphere: " + dataThrowInFight.throwItemAtmosphere);
                if (dataThrowInFight.throwItemComboCnt < 0)
                    Debug.LogError("[ArenaData] Validate fail, dataThrowInFight.throwItemComboCnt: " + dataThrowInFight.throwItemComboCnt);
                if (dataThrowInFight.throwEquipAtmosphere < 0 || dataThrowInFight.throwEquipAtmosphere >= atmosphereMax)
                    Debug.LogError("[ArenaData] Validate fail, dataThrowInFight.throwEquipAtmosphere: " + dataThrowInFight.throwEquipAtmosphere);
                if (dataThrowInFight.throwEquipComboCnt < 0)
                    Debug.LogError("[ArenaData] Validate fail, dataThrowInFight.throwEquipComboCnt: " + dataThrowInFight.throwEquipComboCnt);
            }
        }
    }

    /// <summary>
    /// Per-FightType atmosphere settings. startValue is checked by Validate.
    /// </summary>
    [Serializable]
    public class AtmosphereRangeData
    {
        public FightType fightType;
        public int startValue;
        public int rockValue;
    }

    /// <summary>
    /// Per-FightType atmosphere and combo values used for item and equipment throws. Validate
    /// checks all of them except the level-start value.
    /// </summary>
    [Serializable]
    public class AtmosphereThrowInFight
    {
        public FightType fightType;

        public int throwItemAtmosphere = 20;
        public int throwItemComboCnt = 4;

        // 關卡開始時
        public int throwEquipAtmosphereOnSt = 5;
        public int throwEquipAtmosphere = 20;
        public int throwEquipComboCnt = 6;
    }

    [Serializable]
    public class AtmosphereBonusData
    {
        public FightType fightType;
        public int bonusCoin;
    }

    /// <summary>
    /// A running upgrade chance. InitCurrentChance sets a starting value from the stage level, and
    /// each successful IsPass lowers it, so later cards are less likely to upgrade.
    /// </summary>
    [Serializable]
    public class UpgradeRewardChance
    {
        public float startChance;
        public float upgradeChancePerLevel;
        public float chanceLimit;
        public float chanceCostPerUsedOne;

        /// <summary>
        /// Grows linearly with level and is capped at chanceLimit, with no lower bound. With start
        /// 10, 5 per level and a limit of 30, level 3 gives 25 and level 5 gives 35, which is
        /// capped to 30.
        /// </summary>
        public void InitCurrentChance(out float currentChance, int levelOfStage)
        {
            currentChance = startChance + (upgradeChancePerLevel * levelOfStage);
            if (currentChance > chanceLimit) {
                currentChance = chanceLimit;
            }
            Debug.LogFormat("[UpgradeRewardChance] Init levelOfStage[{1}] currentChance[{0}]", currentChance, levelOfStage );
        }

        /// <summary>
        /// Returns false for a null card without drawing. Otherwise it draws with a rarity-scaled
        /// copy of the chance and reduces the shared value only on a pass, which is why the chance
        /// is passed by ref.
        /// </summary>
        public bool IsUpgrade(ref float currentChance, CardData cardData)
        {
            if (cardData == null)
                return false;
            
            float chanceForThisCard = currentChance;
            // Rare cards use 80% of the chance and SuperRare cards use 50%. Any other rarity uses
            // the full chance.
            switch (cardData.cardRare) {
                case CardRare.Rare : chanceForThisCard *= 0.8f; break;
                case CardRare.SuperRare : chanceForThisCard *= 0.5f; break;
            }
      
            // The cast truncates toward zero, so 25 scaled to 12.5 for a SuperRare card is drawn
            // as 12.
            var b = DrabeVan.RandomHelper.IsPass((int)chanceForThisCard);
            if (b) {
                Debug.LogFormat("[UpgradeRewardChance] Pass currentChance[{0}]=>[{1}] [{2}]=>[{3}]", currentChance, chanceForThisCard, cardData.GetTitle(), cardData.levelupCard.GetTitle() );
                // The cost is subtracted from the unscaled chance and floored at 0. With a chance
                // of 25 and a cost of 10, two passes bring it to 5, and a third pass brings it to
                // 0.
                currentChance = currentChance - chanceCostPerUsedOne;
                if (currentChance <= 0) {
                    currentChance = 0;
                }
            }
            else {
                Debug.LogFormat("[UpgradeRewardChance] NoPass currentChance[{0}]=>[{1}] [{2}]", currentChance, chanceForThisCard, cardData.GetTitle() );
            }
            return b;
        }
    }
}
