/*
 * Tracks the per-fight and per-run state of the player's arena: energy, combo, atmosphere, round
 * flags, coins and equipped trinkets. Init copies the saved ArenaKeepInfo, loads trinkets and
 * resets the fight counters. ResetArenaGlobalInfo then derives energy, draw and hand limits from
 * the hero's flags. UpdateOnPlayerRoundEnter runs at the start of each player round; it reads the
 * previous round's flags before clearing them, so it must run before new round events are
 * recorded. Atmosphere is clamped to 0..arenaData.atmosphereMax, and it drives the rating, the
 * audience color, kill rewards and the coin payout. ArenaKeepInfo holds the values kept across
 * fights, such as coins, store counters and lifetime totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    [Serializable]
    public class ArenaInfo
    {
        /// <summary>
        /// Defaults that ResetArenaGlobalInfo restores before it applies the hero's flags; they
        /// also seed the properties below.
        /// </summary>
        private static int ENERGY_GENERAL_VALUE = 3;
        private static int DRAWCARD_GENERAL_VALUE = 5;
        private static int HAND_LIMIT_VALUE = 10;

        /// <summary>
        /// Read by AddAtmosphere, GetAtmospherePercent, the atmosphere lookups and the coin payout,
        /// none of which check it for null, so it must be assigned before any of them runs.
        /// </summary>
        public ArenaData arenaData;

        /// <summary>
        /// Replaced in Init by a shallow copy of the game progress's keep info; coin and store
        /// values are read and written here.
        /// </summary>
        public ArenaKeepInfo keepInfo = new ArenaKeepInfo();

        public int coinAmount => keepInfo.coinAmount;
        public int killCoin => keepInfo.killCoin;

        public int roundCount { get; private set; }
        public int comboCount { get; private set; }
        public int energyCnt { get; private set; }
        public int energyMax { get; private set; } = ENERGY_GENERAL_VALUE;
        public int drawCardCntPerRound { get; private set; } = DRAWCARD_GENERAL_VALUE;
        public int handLimit { get; private set; } = HAND_LIMIT_VALUE;
        public int atmosphere { get; private set; }
        public int prepareAtmosphere { get; private set; }
        public int keepEscapeRound { get; private set; }

        public int underAttackCnt { get; private set; }
        public int underDamage { get; private set; }
        public int underDamageCnt { get; private set; }

        public int maxComboInFight { get; private set; }
        public int maxOnceMakeDmgInFight { get; private set; }

        /// <summary>
        /// Slot 0 is reserved for a charm and slots 1 and up take other trinkets; see AddTrinkets.
        /// </summary>
        public CardData[] trinketCardDatas = new CardData[Survivor.ConstValue.TRINKET_EQUIP_MAX]; //目前占場上資訊而已
        /// <summary>
        /// Coin multiplier built by ResetArenaGlobalInfo from MultiplyGetCoin flags and applied in
        /// AddCoin.
        /// </summary>
        private float getCoinRate = 1;

        /// <summary>
        /// Per-round flags: UpdateOnPlayerRoundEnter reads isSuccessAttackInRound and
        /// isUnderAttackInRound for the escape streak and then clears all of them.
        /// </summary>
        public bool isFirstPlayInRound = true;
        public bool isActiveAttackInRound = false;
        public bool isSuccessAttackInRound = false;
        public bool isUnderAttackInRound = false;
        public bool isActiveMoveInRound = false;
        public bool isCheersByComboInRound = false;
        public bool isCheersByHighDmgInRound = false;

        public List<string> playedGameEvents => keepInfo.playedGameEvents;

        [HideInInspector] public CardController cardCtrl;

        public void Init(CardController cardCtrl, GameProgress gp, StartCharacterSetting characterSetting)
        {
            // MemberwiseClone copies references, so playedGameEvents stays the same list object as
            // in gp.arenaKeepInfo, and AddPlayedGameEvent also shows up there.
            keepInfo = gp.arenaKeepInfo.ShallowCopy();
            this.cardCtrl = cardCtrl;

            // A new game takes its trinkets from the starting character setting, and a continued
            // game rebuilds them from saved progress through the item database.
            if (gp.status == GameProgressStatus.New)
            {
                this.trinketCardDatas = (CardData[])characterSetting.trinketCardDatas.Clone();
            }
            else
            {
                this.trinketCardDatas = gp.GetTrinketCardDatas(Survivor.ConstValue.TRINKET_EQUIP_MAX, cardCtrl.itemDB);
            }

            // Init does not call ResetArenaGlobalInfo, so energyMax, drawCardCntPerRound and
            // handLimit keep their defaults until that method is called with the hero.
            ResetForNewFight();
            ValidateData();
        }

        private void ValidateData()
        {

        }

        public void ResetForNewStage()
        {
            // Zeroes the per-stage store usage counters in keepInfo; coins and lifetime totals are
            // left unchanged.
            keepInfo.removeCardCntAtStore = 0;
            keepInfo.swapCardCntAtStore = 0;
            keepInfo.upgradeEquipementCntAtStore = 0;
            keepInfo.upgradeIncreaseCntAtStore = 0;
        }

        /// <summary>
        /// Clears round and fight counters and sets atmosphere to startAtmosphere without clamping
        /// it against atmosphereMax.
        /// </summary>
        public void ResetForNewFight(int startAtmosphere = 0)
        {
            roundCount = 0;
            comboCount = 0;
            energyCnt = 0;
            atmosphere = startAtmosphere;
            prepareAtmosphere = 0;
            keepEscapeRound = 0;

            this.isFirstPlayInRound = true;
            this.isActiveAttackInRound = false;
            this.isSuccessAttackInRound = false;
            this.isUnderAttackInRound = false;
            this.isActiveMoveInRound = false;

            this.underAttackCnt = 0;
            this.underDamage = 0;
            this.underDamageCnt = 0;
            this.maxComboInFight = 0;
            this.maxOnceMakeDmgInFight = 0;
        }

        /// <summary>
        /// Rebuilds the limits from the defaults on each call, so the flag effects do not pile up
        /// across repeated calls.
        /// </summary>
        public void ResetArenaGlobalInfo(CharacterBase theHero)
        {
            this.energyMax = ENERGY_GENERAL_VALUE;
            this.drawCardCntPerRound = DRAWCARD_GENERAL_VALUE;
            this.handLimit = HAND_LIMIT_VALUE;
            this.getCoinRate = 1;

            foreach (var flagInfo in theHero.usingCharaFlags)
            {
                var amount = flagInfo.amount;

                foreach (var function in flagInfo.data.functions)
                {
                    switch (function.type)
                    {
                        // Each function of this type adds exactly one energy, whatever the flag's
                        // amount.
                        case CharacterFlagType.AddEnergyLimit:
                            energyMax += 1; //1個無條件疊加
                            break;
                        case CharacterFlagType.AddDrawCardLimit:
                            // Adds the flag amount and ignores function.value; for example, amount
                            // 2 raises the default 5 to 7.
                            var addNum = amount; //改成 1個1張能力計算
                            drawCardCntPerRound += addNum;
                            break;
                        case CharacterFlagType.SubDrawCardLimit:
                            // The float value is truncated to int before multiplying, so a value
                            // of 1.9 counts as 1.
                            var subDrawLimit = amount * (int)function.value; //x張能力計算
                            drawCardCntPerRound -= subDrawLimit;
                            break;
                        case CharacterFlagType.AddHandLimit:
                            var addHandLimit = amount * (int)function.value; //X個Y張能力計算
                            handLimit += addHandLimit;
                            break;
                        case CharacterFlagType.SubHandLimit:
                            var subhandLimit = amount * (int)function.value; //X個Y張能力計算
                            handLimit -= subhandLimit;
                            break;
                        case CharacterFlagType.MultiplyGetCoin:
                            // Multipliers compound across functions: two functions with value 1.5
                            // give a rate of 2.25.
                            getCoinRate *= function.value; 
                            break;
                        case CharacterFlagType.AddMovableCost:
                            break;
                        case CharacterFlagType.AddFlagToSelfOnFightStart:
                            break;
                    }
                }
            }

            // Each limit is clamped up to 1; for example, handLimit 10 minus SubHandLimit with
            // amount 3 and value 4 gives -2, which becomes 1 with a warning.
            if (this.energyMax <= 0)
            {
                this.energyMax = 1;
                Debug.LogWarning("[ArenaInfo] ResetForNewFight warning, energyMax lessEquir 0");
            }

            if (this.drawCardCntPerRound <= 0)
            {
                this.drawCardCntPerRound = 1;
                Debug.LogWarning("[ArenaInfo] ResetForNewFight warning, drawCardCntPerRound lessEquir 0");
            }

            if (this.handLimit <= 0)
            {
                this.handLimit = 1;
                Debug.LogWarning("[ArenaInfo] ResetForNewFight warning, handLimit lessEquir 0");
            }

        }

        /// <summary>
        /// 主角回合回合+1 與相關資料reset
        /// 回傳是否有損失氣勢
        /// </summary>
        public int UpdateOnPlayerRoundEnter()
        {
            // UpdateKeepEscapeRound runs before roundCount++ and before the flags are cleared, so
            // it judges the round that just ended.
            UpdateKeepEscapeRound();
            var lostAtmosphere = this.UpdateAtmosphereByKeepEscapeRound();

            // The returned value is the atmosphere lost to the escape streak, not a flag.
            roundCount++;

            this.isFirstPlayInRound = true;
            this.isActiveAttackInRound = false;
            this.isSuccessAttackInRound = false;
            this.isUnderAttackInRound = false;
            this.isActiveMoveInRound = false;
            this.isCheersByComboInRound = false;
            this.isCheersByHighDmgInRound = false;

            comboCount = 0;
            // Energy adds to whatever is left rather than being reset; ClearEnergy must be called
            // elsewhere to drop the leftover.
            energyCnt += energyMax;

            return lostAtmosphere;
        }

        private int UpdateKeepEscapeRound()
        {
            // The streak resets on the first round of a fight (roundCount 0) and in any round
            // where the hero landed an attack or was hit; otherwise it grows by one.
            if (roundCount == 0 || this.isSuccessAttackInRound || this.isUnderAttackInRound)
            {
                this.keepEscapeRound = 0;
            }
            else
            {
                this.keepEscapeRound++;
            }

            return this.keepEscapeRound;
        }

        private int UpdateAtmosphereByKeepEscapeRound()
        {
            //連續逃跑回合計算
            if (this.keepEscapeRound <= 0) return 0;
            // roundCount / 8 is integer division, so the rate rises by 0.25 every 8 rounds: at
            // roundCount 10 with a streak of 3, the rate is 0.75 and RoundToInt(2.25) removes 2
            // atmosphere.
            var plusPercent = 0.25f * (this.roundCount / 8);
            var addDmgPercent = 0.5f + plusPercent;

            var lostAtmosphere = Mathf.RoundToInt(this.keepEscapeRound * addDmgPercent);
            // AddAtmosphere clamps at 0, so the returned figure can be larger than what was
            // actually removed.
            this.AddAtmosphere(-lostAtmosphere);

            Debug.LogFormat("UpdateAtmosphereByKeepEscapeRound: [{0}]=[{1}]x[{2}] ([{3}]", lostAtmosphere, this.keepEscapeRound, addDmgPercent, plusPercent);

            return lostAtmosphere;
        }

        public void UpdateUnderAttAndDmg(CharacterBase theHero)
        {
            // The hero's attack count is cumulative, so a change since the last call means the
            // hero was hit this round.
            if (this.underAttackCnt != theHero.underAttackCnt)
            {
                this.isUnderAttackInRound = true;
            }

            this.underAttackCnt = theHero.underAttackCnt;
            // Damage and damage counts include true damage; the stored values copy the hero's
            // running totals.
            this.underDamage = theHero.underDamage + theHero.underTrueDamage;
            this.underDamageCnt = theHero.underDamageCnt + theHero.underTrueDamageCnt;
        }

        public void UpdateInfoOnFinishAction(CharacterExecuteResult heroExeResult)
        {
            if (heroExeResult == null) return;

            // Keeps the largest single hit the hero made in this fight.
            if (this.maxOnceMakeDmgInFight < heroExeResult.onceMaxDmg)
            {
                this.maxOnceMakeDmgInFight = heroExeResult.onceMaxDmg;
            }
        }

        public void UpdateInfoOnEnemyAttack(CharacterExecuteResult enemyExeResult)
        {
            if (enemyExeResult == null) return;

            foreach (var underInfo in enemyExeResult.targetList)
            {
                // Only target entries whose victim is the hero count, and the value taken is the
                // damage the hero returned, so reflected damage can set the fight maximum.
                if (underInfo == null || underInfo.underAttacker == null) continue;
                if (!underInfo.underAttacker.IsHero()) continue;

                if (this.maxOnceMakeDmgInFight < underInfo.beReturnOnceMaxDmg)
                {
                    this.maxOnceMakeDmgInFight = underInfo.beReturnOnceMaxDmg;
                }
            }
        }

        public void AddComboCnt(int value)
        {
            // Also records the highest combo of the fight; comboCount itself is reset each round
            // in UpdateOnPlayerRoundEnter.
            comboCount += value;

            if (this.maxComboInFight < comboCount)
            {
                this.maxComboInFight = comboCount;
            }
        }

        public AtmosphereRate GetAtmosphereRate()
        {
            var atmospherePercent = GetAtmospherePercent();

            // Thresholds are checked from high to low: with atmosphereMax 100 and atmosphere 65,
            // the percent 0.65 gives Good, and anything below 0.1 is Bad.
            if (atmospherePercent >= 0.8f)
                return global::AtmosphereRate.VeryGood;

            if (atmospherePercent >= 0.6f)
                return global::AtmosphereRate.Good;

            if (atmospherePercent >= 0.2f)
                return global::AtmosphereRate.Normal;

            if (atmospherePercent >= 0.1f)
                return global::AtmosphereRate.LittleBad;

            return global::AtmosphereRate.Bad;
        }

        public Color GetAtmosphereColor(AtmosphereRate atmosphereRate)
        {
            switch (atmosphereRate)
            {
                case global::AtmosphereRate.Bad:
                    return GameColorData.instance.MURMUR_BAD;

                case global::AtmosphereRate.LittleBad:
                    return GameColorData.instance.MURMUR_LITTLEBAD;

                case global::AtmosphereRate.Good:
                    return GameColorData.instance.MURMUR_GOOD;

                case global::AtmosphereRate.VeryGood:
                    return GameColorData.instance.MURMUR_VERYGOOD;

                // Normal and any unlisted rating share the normal color.
                default:
                case global::AtmosphereRate.Normal:
                    return GameColorData.instance.MURMUR_NORMAL;
            }
        }

        public int GetStartAtmosphere(FightType fightType)
        {
            // Looks up the entry for this fight type; if none exists, it logs a warning and
            // returns a fixed fallback.
            var dataRef = this.arenaData.arenaRangeAtmospheres.Find(o => o.fightType == fightType);
            if (dataRef == null)
            {
                Debug.LogWarning("[ArenaInfo] GetStartAtmosphere fail, no find type: " + fightType.ToString());
                return 5;
            }
          

            return dataRef.startValue;
        }

        public int GetRockAtmosphere(FightType fightType)
        {
            // Same lookup as GetStartAtmosphere, but it returns rockValue, with its own fixed
            // fallback.
            var dataRef = this.arenaData.arenaRangeAtmospheres.Find(o => o.fightType == fightType);
            if (dataRef == null)
            {
                Debug.LogWarning("[ArenaInfo] GetRockAtmosphere fail, no find type: " + fightType.ToString());
                return 20;
            }

            return dataRef.rockValue;
        }

        public void AddAtmosphere(int amount)
        {
            // The result is clamped to 0..arenaData.atmosphereMax, so large gains or losses
            // saturate.
            atmosphere += amount;

            if (atmosphere < 0)
            {
                atmosphere = 0;
            }

            if (atmosphere > arenaData.atmosphereMax)
            {
                atmosphere = arenaData.atmosphereMax;
            }
        }

        /// <summary>
        /// Prepared atmosphere is held apart from atmosphere, with no clamping, until
        /// FinishPrepareAtmosphere commits it.
        /// </summary>
        public void AddPrepareAtmosphere(int value)
        {
            this.prepareAtmosphere += value;
        }

        public int GetFutureAtmosphere()
        {
            // A preview total; it can go past atmosphereMax because prepareAtmosphere is not
            // clamped.
            return this.atmosphere + this.prepareAtmosphere;
        }

        /// <summary>
        /// 結算 準備動作的氣勢(加到目前氣勢), 回傳氣勢加成多少
        /// </summary>
        /// <returns></returns>
        public int FinishPrepareAtmosphere(int killCnt = 0)
        {
            //計算額外倍率
            int extraRate = killCnt + 1;
            // The multiplier is killCnt + 1, capped at 5: with 2 kills and 4 prepared, 12 is
            // added; 4 or more kills all give x5.
            extraRate = Mathf.Min(5, extraRate);

            var addVal = this.prepareAtmosphere * extraRate;
            // Cleared before adding so the prepared amount is committed only once; the returned
            // value is before clamping.
            this.prepareAtmosphere = 0;
            AddAtmosphere(addVal);

            return addVal;
        }

        public float GetAtmospherePercent()
        {
            // Atmosphere divided by the maximum gives 0..1 while atmosphere stays clamped.
            return (float)atmosphere / (float)arenaData.atmosphereMax;
        }

        /// <summary>
        /// 氣勢轉換獲得Coin數
        /// </summary>
        /// <param name="indexOfStage"></param>
        /// <returns></returns>
        public int GetAddCoinByAtmosphere(FightType fightType, int indexOfStage)
        {
            //獎勵金幣數
            int bonusCoin = 0;
            AtmosphereBonusData bonusData = this.arenaData.bonusDatas.Find(o => o.fightType == fightType);
            // A missing bonus entry for the fight type leaves the flat bonus at 0.
            if (bonusData != null)
            {
                bonusCoin = bonusData.bonusCoin;
            }

            var curtCoinPerAtsoList = this.arenaData.GetCoinCntPerAtmosList(this.keepInfo.difficultyLevel);
            float coinPerAtso = 0;
            // An out-of-range stage index leaves the rate at 0, so only the flat bonus is paid.
            if (indexOfStage >= 0 && indexOfStage < curtCoinPerAtsoList.Count)
            {
                coinPerAtso = curtCoinPerAtsoList[indexOfStage];
            }

            // For example, atmosphere 30 times 0.5 coins per point plus a bonus of 10 gives 25.
            var result = Mathf.RoundToInt(this.atmosphere * coinPerAtso) + bonusCoin;
            Debug.LogFormat("[GetAddCoinByAtmosphere] [{0}]x[{1}]+[{2}]={3}", this.atmosphere, coinPerAtso, bonusCoin, result);

            return result;
        }

        public int GetAddCoinByKill(int generalValue)
        {
            int answer = generalValue;

            // Normal leaves the base unchanged; for example, base 10 at VeryGood becomes 14.
            switch (GetAtmosphereRate())
            {
                case AtmosphereRate.VeryGood:
                    answer = Mathf.RoundToInt(answer * 1.4f);
                    break;

                case AtmosphereRate.Good:
                    answer = Mathf.RoundToInt(answer * 1.2f);
                    break;

                case AtmosphereRate.LittleBad:
                    answer = Mathf.RoundToInt(answer * 0.8f);
                    break;

                case AtmosphereRate.Bad:
                    answer = Mathf.RoundToInt(answer * 0.6f);
                    break;
            }

            // The int overload of Random.Range excludes its upper bound, so the result is answer -
            // 1 or answer (13 or 14 in the example above).
            answer = UnityEngine.Random.Range(answer - 1, answer + 1);
            Debug.Log("[GetAddCoinByKill] " + answer);
            return answer;
        }

        public string GetAtmosphereRateDesc(AtmosphereRate atmosphereRate)
        {
            // The lookup key joins the message type and the rating name with an underscore.
            string scriptKey = string.Format("{0}_{1}", RandomMessageType.AtmosphereRate, atmosphereRate.ToString());

            var result = StringDB_Murmur.instance.GetStringGroup(scriptKey).GetRandomOne();

            return result;
        }

        public void CostEnergy(int costCnt)
        {
            // Energy cannot go below 0 even if costCnt is larger than what remains.
            energyCnt -= costCnt;
            if (energyCnt < 0)
            {
                energyCnt = 0;
            }
        }

        public void ClearEnergy(bool isKeepLastTurnEnergy = false)
        {
            // Passing true keeps the leftover energy so it carries into the next round's refill.
            if (isKeepLastTurnEnergy) return;

            energyCnt = 0;
        }

        public void AddEnergy(int value)
        {
            // Not clamped to energyMax, so energy can go past the per-round amount.
            energyCnt += value;
        }

        public void CostKillCoin(int value)
        {
            // Both coin pools are clamped at 0, so overspending silently empties them instead of
            // going negative.
            keepInfo.killCoin -= value;
            if (keepInfo.killCoin < 0)
            {
                keepInfo.killCoin = 0;
            }
        }

        public void CostCoin(int value)
        {
            keepInfo.coinAmount -= value;
            if (keepInfo.coinAmount < 0)
            {
                keepInfo.coinAmount = 0;
            }
        }

        /// <summary>
        /// 增加金錢, 回傳增加的金額
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int AddCoin(int value)
        {
            // Zero or negative values change nothing and return 0; spending goes through CostCoin.
            if (value <= 0) return 0;

            if (!Mathf.Approximately(this.getCoinRate, 1))
            {
                // For example, 7 coins at rate 1.2 gives RoundToInt(8.4) = 8, and the scaled
                // amount also goes into the lifetime total.
                value = Mathf.RoundToInt(value * this.getCoinRate);
            }
            keepInfo.coinAmount += value;
            keepInfo.totalGotCoinAmount += value;
            return value;
        }

        public int GetRestHealValue()
        {
            // Heal value is chosen by the run's difficulty level.
            return arenaData.GetRestHealValue(keepInfo.difficultyLevel);
        }

        public void AddPlayedGameEvent(string gameEventKey)
        {
            // Null or empty keys are ignored; duplicates are appended again.
            if (string.IsNullOrEmpty(gameEventKey)) return;

            keepInfo.playedGameEvents.Add(gameEventKey);
        }

        private void ClearTrinkest()
        {
            for (int i = 0; i < this.trinketCardDatas.Length; i++)
            {
                this.trinketCardDatas[i] = null;
            }
        }

        /// <summary>
        /// Rebuilds the slots from the given list in order, skipping null cards or cards without
        /// data.
        /// </summary>
        public void UpdateTrinkets(List<Card> trinkets)
        {
            ClearTrinkest();

            foreach (var item in trinkets)
            {
                if (item == null || item.data == null) continue;
                AddTrinkets(item.data);
            }
        }

        public void AddTrinkets(CardData cardData)
        {
            // Only one charm fits: a second one is rejected with a warning and does not replace
            // the first.
            if (cardData.IsTrinketCharm())
            {
                if (this.trinketCardDatas[0] != null)
                {
                    Debug.LogWarning("[ArenaInfo] AddTrinkets cardData can't has two Clarm: " + cardData.name);
                    return;
                }

                this.trinketCardDatas[0] = cardData;
                return;
            }

            // Other trinkets take the first free slot from index 1; when all are full, the card is
            // dropped with a warning.
            for (var i = 1; i < this.trinketCardDatas.Length; ++i)
            {
                if (this.trinketCardDatas[i] == null)
                {
                    this.trinketCardDatas[i] = cardData;
                    return;
                }
            }

            Debug.LogWarning("[ArenaInfo] AddTrinkets cardData fail, no space" + cardData.name);
        }

        public List<AddableCharacterFlagData> GetTrinketCharacterFlags()
        {
            var answer = new List<AddableCharacterFlagData>();

            foreach (var cardData in trinketCardDatas)
            {
                if (cardData == null) continue;

                foreach (var item in cardData.addCharaFlagsToSrcChara)
                {
                    var flagData = item.flagData;
                    var amount = item.amount;

                    // Entries without flag data or with amount 0 or less are skipped; the same
                    // flag from several trinkets stays as separate entries.
                    if (flagData == null || amount <= 0) continue;

                    answer.Add(new AddableCharacterFlagData(flagData, amount));
                }
            }

            return answer;
        }

        public List<CardData> GetCurrentTrinketDatas()
        {
            var answer = new List<CardData>();
            // Returns only filled slots, so slot positions, including the charm slot, are not
            // kept.
            foreach (var cardData in this.trinketCardDatas)
            {
                if (cardData == null) continue;
                answer.Add(cardData);
            }

            return answer;
        }
    }


    [Serializable]
    public class ArenaKeepInfo
    {
        /// <summary>
        /// Values kept across fights; ArenaInfo works on a shallow copy of the saved instance.
        /// </summary>
        public int difficultyLevel;

        public int coinAmount;
        public int killCoin;

        public int removeCardCntAtStore;
        public int swapCardCntAtStore;
        public int upgradeEquipementCntAtStore;
        public int upgradeIncreaseCntAtStore;

        public int totalGotCoinAmount;
        public int totalKillEnemyCnt;
        public int totalMakedDmg;
        public int totalDmgTaken;
        public int totalBlockedDmg;
        public int onceMaxMakedDmg;
        public int onceMaxComboCnt;

        public List<string> playedGameEvents = new List<string>();

        public ArenaKeepInfo ShallowCopy()
        {
            return (ArenaKeepInfo)this.MemberwiseClone();
        }

        public void UpdateOnHeroFinishAction(CharacterExecuteResult heroExeResult, int comboCnt)
        {
            if (heroExeResult == null) return;

            // Adds this action's kills and total damage to the run totals and raises the
            // single-hit and combo records.
            totalKillEnemyCnt += heroExeResult.GetKillCount();
            totalMakedDmg += heroExeResult.totalAttackDmg;

            if (this.onceMaxMakedDmg < heroExeResult.onceMaxDmg)
            {
                this.onceMaxMakedDmg = heroExeResult.onceMaxDmg;
            }

            if (this.onceMaxComboCnt < comboCnt)
            {
                this.onceMaxComboCnt = comboCnt;
            }
        }

        public void UpdateOnEnemyFinishAttack(CharacterExecuteResult enemyExeResult)
        {
            if (enemyExeResult == null) return;

            // Enemy deaths during an enemy's action, such as from returned damage, also count as
            // kills.
            totalKillEnemyCnt += enemyExeResult.GetDieCount();

            foreach (var underInfo in enemyExeResult.targetList)
            {
                if (underInfo == null || underInfo.underAttacker == null) continue;
                if (!underInfo.underAttacker.IsHero()) continue;

                // Only entries where the hero was hit are counted: damage taken, block lost, and
                // damage the hero reflected back.
                totalDmgTaken += underInfo.underDamage;
                totalBlockedDmg += underInfo.lostBlock;
                totalMakedDmg += underInfo.beReturnDmg;

                if (this.onceMaxMakedDmg < underInfo.beReturnOnceMaxDmg)
                {
                    this.onceMaxMakedDmg = underInfo.beReturnOnceMaxDmg;
                }
            }
        }
    }
}
