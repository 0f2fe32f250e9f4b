/*
 * Holds the serialized settings of one character-flag effect and the checks and actions built on
 * them. CharacterFlagFunction stores its effect type, mission pass type and mission result type as
 * enum names in strings and parses them through properties. A group of IsRequire methods decides,
 * per type, which of the value, stack and reference fields matter, and the IsFail/Validate methods
 * log an error when a reference is set or missing against that rule. For mission flags,
 * IsMissionPass and GetMissionPassValueStr compare `value` with fight statistics from
 * GamePlayController, and the coroutine DoMissionResult applies coin or item outcomes and
 * refreshes the UI. CharacterFlagInfo is the runtime wrapper around a CharacterFlagData with a
 * stack, amount and activity state, and CharacterFlagKeepInfo keeps a flag by its data name and
 * amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// One effect entry of a flag definition; what each field means depends on `type`, and the
    /// IsRequire methods below say which fields a given type uses.
    /// </summary>
    [System.Serializable]
    public class CharacterFlagFunction
    {
        /// <summary>
        /// Kept as the enum member's name rather than its number, so a saved asset holds a name and
        /// the `type` property parses it on every read.
        /// </summary>
        [UnityEngine.SerializeField]
        public string _type = CharacterFlagType.None.ToString();
        /// <summary>
        /// Only AddDmgByValue and AddDmgByBlock report needing a stack (see IsRequireStack).
        /// </summary>
        public int stack;
        /// <summary>
        /// Float setting whose meaning depends on the type; mission checks and the AddMoney reward
        /// truncate it with an (int) cast, so 4.9 acts as 4.
        /// </summary>
        public float value;        
        /// <summary>
        /// Only read for MissionPass types, through the missionPassType property and
        /// GetMissionPassDesc.
        /// </summary>
        [UnityEngine.SerializeField]
        public string _missionPassType = MissionPassType.None.ToString();
        /// <summary>
        /// Picks the outcome DoMissionResult performs and changes what IsRequireValue and
        /// IsRequireCardDataRef expect for MissionReward.
        /// </summary>
        [UnityEngine.SerializeField]
        public string _missionResultType = MissionResultType.None.ToString();

        /// <summary>
        /// Must be set exactly when IsRequireCharaFlagRef is true; IsFailOnRequireCharaFlagRef logs
        /// an error in either wrong case.
        /// </summary>
        public CharacterFlagData charaFlagRef;
        /// <summary>
        /// Second flag reference, required only for the three types listed in
        /// IsRequireCharaFlagRefPlus and must otherwise stay null.
        /// </summary>
        public CharacterFlagData charaFlagRefPlus;
        /// <summary>
        /// Card used by card-granting and cost-zero types and by a NewItem mission reward, which
        /// DoMissionResult wraps in a new Card.
        /// </summary>
        public CardData cardDataRef;
        /// <summary>
        /// Required only for AI_HealByHasFlagOnUnderAtt.
        /// </summary>
        public EnemyData enemyDataRef;


        /// <summary>
        /// Parsed from `_type` on every access, so it is not cached; a change to `_type` shows up
        /// on the next read.
        /// </summary>
        public CharacterFlagType type { get { return _type.ToEnum<CharacterFlagType>(); } }
        /// <summary>
        /// Returns true when `_type` is not the name of a defined CharacterFlagType member, so true
        /// means the stored name is bad, matching the true-on-failure style of the IsFailOn
        /// methods.
        /// </summary>
        public bool ValidateType()
        {
            return !System.Enum.IsDefined(typeof(CharacterFlagType), _type);
        }

        /// <summary>
        /// Lists every CharacterFlagType member name, the set of strings `_type` is expected to
        /// hold.
        /// </summary>
        private IEnumerable<string> GetCharaFlagEnum()
        {
            return System.Enum.GetNames(typeof(CharacterFlagType));
        }


        /// <summary>
        /// Maps the current type to a fixed Chinese description of its effect for display; a type
        /// without a case gets an empty string.
        /// </summary>
        private string GetDescOnEditor()
        {
            switch (type)
            {
                case CharacterFlagType.MultiplyDmgOnAtt: return "調整造成傷害 = Dmg * value, 攻擊時傷害乘法(攻擊者)";
                case CharacterFlagType.MultiplyDmgOnUnderAtt: return " 調整被攻擊傷害 = Dmg * value, 被攻擊時傷害乘法(被攻擊者)";
                case CharacterFlagType.MultiplyDmgOnBothAtt: return "調整造成傷害 = Dmg * value, 攻擊和被攻擊都乘";
                case CharacterFlagType.MultiplyDmgByDstHasCharaFlag: return "當目標有CharaFlag，提升造成的傷害 = Dmg *= 1 + (amount * value)";
                case CharacterFlagType.MultiplyDmgBySrcHasCharaFlag: return "當攻擊者有CharaFlag，提升造成的傷害 = Dmg *= 1 + (amount * value)";
                case CharacterFlagType.AddFlagToDstOnHit: return "攻擊命中目標時增加Flag至目標";
                case CharacterFlagType.AddFlagToSelfOnRoundSt: return "於回合初增加RefFlag至自己";
                case CharacterFlagType.AddFlagToSelfOnPlayNotCombat: return "當玩家出非戰鬥牌時發動, 增加Flag";
                case CharacterFlagType.AddFlagByHasFlagOnRoundSt: return "單位回合開始，如果擁有特定CharaFlag，增加指定Flag";
                case CharacterFlagType.AddFlagByHasFlagOnRoundEx: return "單位回合結束，如果擁有特定CharaFlag，增加指定Flag";
                case CharacterFlagType.AddFlagByValueOnPlayerRoundEx: return "玩家回合結束時增加指定Flag至自身，可指定數量";
                case CharacterFlagType.AddFlagToSelfOnHurt: return "受到傷害時增加Flag";
                case CharacterFlagType.AddFlagToSelfOnMoved: return "主動位移動獲得Flag";
                case CharacterFlagType.AddFlagToSelfOnKill: return "擊殺後增加Flag";
                case CharacterFlagType.Strength: return "增加攻擊力 = 堆疊數量";
                case CharacterFlagType.SubStrength: return "減少攻擊力 = 堆疊數量";
                case CharacterFlagType.HardDef: return "增加防禦值 = 堆疊數量";
                case CharacterFlagType.SubHardDef: return "減少防禦值 = 堆疊數量";
                case CharacterFlagType.AddDefOnPlayStatus: return "每打出狀態牌獲得防禦值";
                case CharacterFlagType.AddDefOnHit: return "每次攻擊命中時加格擋";
                case CharacterFlagType.AddDefByHasFlagOnRoundEx: return "單位回合結束，如果擁有特定CharaFlag，增加格擋";
                case CharacterFlagType.AddDefOnMoved: return "主動位移後獲得格擋";
                case CharacterFlagType.AddDefOnRoundSt: return "單位回合開始時獲得格擋";
                case CharacterFlagType.AddCardOnDrawStatus: return "抽到狀態牌時再抽一張";
                case CharacterFlagType.KeepEnergy: return "保留能量至下回合";
                case CharacterFlagType.KeepCards: return "依照層數保留手牌";
                case CharacterFlagType.KeepBlockOnNoMove: return "該回合沒移動，格擋不歸零";
                case CharacterFlagType.KeepBlock: return "格擋不歸零";
                case CharacterFlagType.AddEnergyByNoAttack: return "本回合沒主動攻擊，下回合多1能量";
                case CharacterFlagType.BackAttack: return "反彈傷害";
                case CharacterFlagType.BackAttackByShield: return "受傷害用剩餘格擋值造成傷害";
                case CharacterFlagType.ReturnFlag: return "被近戰攻擊時，給予攻擊者指定CharacterFlag";
                case CharacterFlagType.DeathFlag: return "擊殺後獲得1點能量";
                case CharacterFlagType.RollReload: return "翻滾裝填(位移動自動裝填裝備中的裝備)";
                case CharacterFlagType.LoseBalance: return "重心不穩(受到非主動位移時受到等層數傷害";
                case CharacterFlagType.DrawCardsOnRoundSt: return "回合開始時，抽牌";
                case CharacterFlagType.DrawCardsOnFightSt: return "戰鬥開始前，抽牌";
                case CharacterFlagType.DrawCardsOnKill: return "擊殺時抽牌";
                case CharacterFlagType.DrawCardsOnMoved: return "主動位移動抽1張牌";
                case CharacterFlagType.MakeStatusCostZero: return "手中狀態牌耗能降為0";
                case CharacterFlagType.MakeRefCardCostZero: return "使指定卡片CostZero";
                case CharacterFlagType.MakeMoveGeneralCostZero: return "基礎移動耗能降為0";
                case CharacterFlagType.MakeRandomCostZeroOnFightSt: return "戰鬥開始前亂數選擇1張牌使耗能為0";
                case CharacterFlagType.IgnoreCharaFlag: return "免疫特定CharacterFlag(增加時加不上去)";
                case CharacterFlagType.AddHpOnPlayerRoundSt: return "玩家回合開始自動回血";
                case CharacterFlagType.AddHpOnPlayerRoundEx: return "玩家回合結束自動回血";
                case CharacterFlagType.Dodge: return "見切(閃避下一次攻擊)";
                case CharacterFlagType.Burning: return "依層數回合結束時給燃燒傷害(真傷)";
                case CharacterFlagType.IgnorePush: return "不會被擊退";
                case CharacterFlagType.IgnoreSwap: return "不能被交換位置";
                case CharacterFlagType.StackOnAddDstFlagToDraw: return "累積攻擊命中並給予目標DstCharaFlaga n次後，抽牌";
                case CharacterFlagType.StackOnHitToSwapCardToHand: return "攻擊命中後得到1層，累積S層後換卡入手牌";
                case CharacterFlagType.Stun: return "不能行動一回合";
                case CharacterFlagType.Hemorrhage: return "出血，受到傷害增加";
                case CharacterFlagType.Struggling: return "不能移動一回合，但可以攻擊對方解開";
                case CharacterFlagType.FreezeMove: return "不能移動一回合";
                case CharacterFlagType.Pierce: return "無視格擋直接造成傷害";
                case CharacterFlagType.DoublePowerCard: return "能力牌效果兩倍(打出兩次)";
                case CharacterFlagType.AddDmgByValue: return "依照數字強化傷害 ex: 靈氣";
                case CharacterFlagType.AddDmgByBlock: return "依照格擋值增加傷害";
                case CharacterFlagType.AI_AddCardOnUnblocked: return "敵人專用，造成沒被格擋的傷害給予指定卡片(出血)";
                case CharacterFlagType.AI_AddCardOnHit: return "敵人專用，命中時給予指定卡片(黏液)";
                case CharacterFlagType.AI_HealByHasFlagOnUnderAtt: return "敵人專用，被指定同伴攻擊時吸收其造成傷害";
                case CharacterFlagType.AuraToFriend: return "同伴靈氣，周圍的同伴都可得到指定CharacterFlag";
                case CharacterFlagType.AddEnergyLimit: return "增加能量上限";
                case CharacterFlagType.AddMovableCost: return "使移動牌耗能增加1";
                case CharacterFlagType.AddFlagToSelfOnFightStart: return "戰鬥開始前增加指定Flag至自身";
                case CharacterFlagType.AddDrawCardLimit: return "增加基礎抽牌數量";
                case CharacterFlagType.SubDrawCardLimit: return "減少基礎抽牌數";
                case CharacterFlagType.AddHandLimit: return "增加手牌上限";
                case CharacterFlagType.SubHandLimit: return "減少手牌上限";
                case CharacterFlagType.AddHpLimit: return "增加血量上限";
                case CharacterFlagType.SubHpLimit: return "減少血量上限";
                case CharacterFlagType.AddHpLimitOnRoundSt: return "單位回合初增加最大血量上限";
                case CharacterFlagType.AddHpOnKill: return "擊殺單位後回血";
                case CharacterFlagType.AddHpOnFightSt: return "戰鬥開始前，回復血量";
                case CharacterFlagType.SubHpOnPlayCard: return "出牌後扣血";
                case CharacterFlagType.NoBlock: return "無法獲得格擋";
                case CharacterFlagType.SubItemPackLimit: return "減少道具格上限";
                case CharacterFlagType.DisableChangeEquipments: return "戰鬥中無法更換雙手裝備";
                case CharacterFlagType.DisableRemoveCardByMeditation: return "無法用冥想移除卡片";
                case CharacterFlagType.DisableRemoveCardByStore: return "無法在商店移除卡片";
                case CharacterFlagType.MultiplyGetCoin: return "獲得的金錢調整倍數";
                case CharacterFlagType.MultiplyAddHp: return "回血調整倍數";
                case CharacterFlagType.AddCardOnRoundSt: return "每回合初獲得卡片";
                case CharacterFlagType.AddCardOnMove: return "移動後獲得卡片";
                case CharacterFlagType.AddExtraFlagToDst: return "擁有此Flag時，給予指定Flag時會額弦更多, ex: 主動給予的燃燒量提升";
                case CharacterFlagType.AddExtraFlagToSelf: return "擁有此Flag時，獲得指定Flag時會額外更多 ex: 畏火烙印";
                case CharacterFlagType.SubRewardCardCnt: return "獎勵卡片減少數量";
                case CharacterFlagType.FeatureIsLvupCard: return "未來卡片都是升級後的卡";
                case CharacterFlagType.MissionPass: return "任務通過條件";
                case CharacterFlagType.MissionFail: return "任務失敗結果";
                case CharacterFlagType.MissionReward: return "任務通過獎勵";
            }

            return string.Empty;
        }

        /// <summary>
        /// True for just two types; every other type, including None, returns false.
        /// </summary>
        public bool IsRequireStack()
        {
            switch (type)
            {
                case CharacterFlagType.AddDmgByValue:
                case CharacterFlagType.AddDmgByBlock:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The cases fall through to one shared `return true`; the blank lines only group them. A
        /// new type that reads `value` must be added here or it will be reported as not needing
        /// one.
        /// </summary>
        public bool IsRequireValue()
        {
            switch (type)
            {
                case CharacterFlagType.MultiplyDmgOnAtt:
                case CharacterFlagType.MultiplyDmgOnUnderAtt:
                case CharacterFlagType.MultiplyDmgOnBothAtt:
                case CharacterFlagType.MultiplyDmgByDstHasCharaFlag:
                case CharacterFlagType.MultiplyDmgBySrcHasCharaFlag:
                case CharacterFlagType.AddDmgByValue:
                
                case CharacterFlagType.AddFlagByValueOnPlayerRoundEx:
                case CharacterFlagType.AddDefOnMoved:
                case CharacterFlagType.AddDefOnRoundSt:
                case CharacterFlagType.AddFlagToSelfOnKill:
                case CharacterFlagType.AddFlagToSelfOnFightStart:

                case CharacterFlagType.AddHpLimit:
                case CharacterFlagType.SubHpLimit:
                case CharacterFlagType.AddHpOnKill:
                case CharacterFlagType.AddHpOnFightSt:
                case CharacterFlagType.SubHpOnPlayCard:

                case CharacterFlagType.DrawCardsOnFightSt:
                case CharacterFlagType.DrawCardsOnMoved:
                case CharacterFlagType.SubDrawCardLimit:

                case CharacterFlagType.BackAttack:
                case CharacterFlagType.AddHandLimit:
                case CharacterFlagType.SubHandLimit:
                case CharacterFlagType.SubItemPackLimit:

                case CharacterFlagType.MultiplyGetCoin:
                case CharacterFlagType.MultiplyAddHp:
                case CharacterFlagType.SubRewardCardCnt:
                case CharacterFlagType.MissionPass:
                    return true;

                // MissionReward needs a value only when its result adds money, since
                // DoMissionResult's AddMoney case reads `value` as the coin count; LostAllCoin and
                // NewItem leave it unused.
                case CharacterFlagType.MissionReward:
                    if (missionResultType == MissionResultType.AddMoney)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Picks the hint text for the value field: amount-times-value types share one text,
        /// mission types delegate to their own description, and any type without a case falls to
        /// the multiplier hint.
        /// </summary>
        string GetValueDesc()
        {
            switch (type)
            {
                case CharacterFlagType.AddFlagByValueOnPlayerRoundEx: return "可給予指定層數, 用於地形";
                case CharacterFlagType.MultiplyGetCoin: return "改變得到金幣倍數，用於飾品";
                case CharacterFlagType.AddDefOnMoved:
                case CharacterFlagType.AddDefOnRoundSt:
                case CharacterFlagType.AddFlagToSelfOnKill:
                case CharacterFlagType.AddHpLimit:
                case CharacterFlagType.SubHpLimit:
                case CharacterFlagType.AddHpOnKill:
                case CharacterFlagType.AddHpOnFightSt:
                case CharacterFlagType.SubHpOnPlayCard:
                case CharacterFlagType.DrawCardsOnFightSt:
                case CharacterFlagType.DrawCardsOnMoved:
                case CharacterFlagType.BackAttack:
                case CharacterFlagType.AddFlagToSelfOnFightStart:

                case CharacterFlagType.SubDrawCardLimit:
                case CharacterFlagType.AddHandLimit:
                case CharacterFlagType.SubHandLimit:
                case CharacterFlagType.SubItemPackLimit:
                case CharacterFlagType.SubRewardCardCnt:
                    return "增加量 = amount * value";

                case CharacterFlagType.MissionPass:
                    return GetMissionPassDesc();

                case CharacterFlagType.MissionReward:
                case CharacterFlagType.MissionFail:
                     return GetMissionResultDesc();
            }

            // Reached by every type without a case, including types that IsRequireValue says need
            // no value at all.
            return "乘法型用倍數";
        }


        /// <summary>
        /// The flag types that point at another flag definition through `charaFlagRef`; keep this
        /// list in step with the error checks in IsFailOnRequireCharaFlagRef.
        /// </summary>
        public bool IsRequireCharaFlagRef()
        {
            switch (type)
            {
                case CharacterFlagType.IgnoreCharaFlag:
                case CharacterFlagType.AddFlagToDstOnHit:
                case CharacterFlagType.AddFlagToSelfOnRoundSt:
                case CharacterFlagType.AddFlagToSelfOnPlayNotCombat:
                case CharacterFlagType.AddFlagByHasFlagOnRoundSt:
                case CharacterFlagType.AddFlagByHasFlagOnRoundEx:
                case CharacterFlagType.AddFlagByValueOnPlayerRoundEx:
                case CharacterFlagType.AddFlagToSelfOnHurt:
                case CharacterFlagType.AddFlagToSelfOnMoved:
                case CharacterFlagType.AddFlagToSelfOnKill:
                case CharacterFlagType.StackOnAddDstFlagToDraw:

                case CharacterFlagType.ReturnFlag:
                case CharacterFlagType.MultiplyDmgByDstHasCharaFlag:
                case CharacterFlagType.MultiplyDmgBySrcHasCharaFlag:
                case CharacterFlagType.AuraToFriend:
                case CharacterFlagType.AddFlagToSelfOnFightStart:

                case CharacterFlagType.AddExtraFlagToDst:
                case CharacterFlagType.AddExtraFlagToSelf:
                    
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the reference setup is wrong, and logs errors as a side effect of each
        /// call because it runs the full check.
        /// </summary>
        private bool IsVisibleCharacterFlagRef()
        {
            return IsFailOnRequireCharaFlagRef(string.Empty);
        }

        /// <summary>
        /// Returns true on failure and logs why, with `name` appended to the message. Rule: the
        /// reference is set exactly when the type requires it, and for AuraToFriend the referenced
        /// flag must also have the AuraBuff buff status. Example: a Strength entry with a reference
        /// set fails with the not-null message.
        /// </summary>
        public bool IsFailOnRequireCharaFlagRef(string name)
        {
            if (IsRequireCharaFlagRef())
            {
                if (charaFlagRef == null)
                {
                    Debug.LogError("[CharacterFlagData] OnValidate fail, characterFlagRef is null: " + name);
                    return true;
                }

                // Extra per-type checks run only after the reference is known to be non-null, so
                // `charaFlagRef.buffStatus` is safe to read here.
                switch (type)
                {
                    case CharacterFlagType.AuraToFriend:
                        if(charaFlagRef.buffStatus != CharacterFlagBuffStatus.AuraBuff)
                        {
                            Debug.LogError("[CharacterFlagData] OnValidate fail, characterFlagRef is not AuraBuff: " + name);
                            return true;
                        }
                        break;
                }
            }
            else
            {
                // A reference left on a type that does not use it counts as a failure too, so
                // switching an entry's type means clearing its old references.
                if (charaFlagRef != null)
                {
                    Debug.LogError("[CharacterFlagData] OnValidate fail, characterFlagRef is not null: " + name);
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Only these three types use the second reference; note AddDefByHasFlagOnRoundEx is not in
        /// the IsRequireCharaFlagRef list.
        /// </summary>
        public bool IsRequireCharaFlagRefPlus()
        {
            switch (type)
            {
                case CharacterFlagType.AddDefByHasFlagOnRoundEx:
                case CharacterFlagType.AddExtraFlagToSelf:
                case CharacterFlagType.AddExtraFlagToDst:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Like IsVisibleCharacterFlagRef, this runs the full check and logs when the setup is
        /// wrong.
        /// </summary>
        private bool IsVisibleCharacterFlagRefPlus()
        {
            return IsFailOnRequireCharaFlagRefPlus(string.Empty);
        }

        /// <summary>
        /// Same set-exactly-when-required rule as for `charaFlagRef`, without any per-type extra
        /// check; returns true on failure.
        /// </summary>
        public bool IsFailOnRequireCharaFlagRefPlus(string name)
        {
            if (IsRequireCharaFlagRefPlus())
            {
                if (charaFlagRefPlus == null)
                {
                    Debug.LogError("[CharacterFlagData] OnValidate fail, charaFlagRefPlus is null: " + name);
                    return true;
                }
            }
            else
            {
                if (charaFlagRefPlus != null)
                {
                    Debug.LogError("[CharacterFlagData] OnValidate fail, charaFlagRefPlus is not null: " + name);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Card reference types; MissionReward is conditional on its result type below.
        /// </summary>
        public bool IsRequireCardDataRef()
        {
            switch (type)
            {
                case CharacterFlagType.MakeMoveGeneralCostZero:
                case CharacterFlagType.MakeRefCardCostZero:
                case CharacterFlagType.StackOnHitToSwapCardToHand:
                case CharacterFlagType.AI_AddCardOnUnblocked:
                case CharacterFlagType.AI_AddCardOnHit:
                case CharacterFlagType.AddCardOnRoundSt:
                case CharacterFlagType.AddCardOnMove:
                    return true;

                // Only a NewItem reward needs a card, the one DoMissionResult hands to the player;
                // other reward kinds must leave `cardDataRef` null.
                case CharacterFlagType.MissionReward:
                    if(missionResultType == MissionResultType.NewItem)
                    {
                        return true;
                    }
                    break;
            }


            return false;
        }

        /// <summary>
        /// Returns the failure result of ValidateRequireCardDataRef, logging on a bad setup.
        /// </summary>
        private bool IsVisibleCardDataRef()
        {
            return ValidateRequireCardDataRef(string.Empty);
        }


        /// <summary>
        /// Despite its name it returns true on failure, like the IsFailOn methods: missing when
        /// required, or set when not required.
        /// </summary>
        public bool ValidateRequireCardDataRef(string name)
        {
            if (IsRequireCardDataRef())
            {
                if (cardDataRef == null)
                {
                    Debug.LogError("[CharacterFlagData] OnValidate fail, cardDataRef is null: " + name);
                    return true;
                }
            }
            else
            {
                if (cardDataRef != null)
                {
                    Debug.LogError("[CharacterFlagData] OnValidate fail, cardDataRef is not null: " + name);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A single type uses the enemy reference.
        /// </summary>
        public bool IsRequireEnemyDataRef()
        {
            switch (type)
            {
                case CharacterFlagType.AI_HealByHasFlagOnUnderAtt:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other visibility checks, this returns true only when the reference is
        /// required but missing; it logs nothing and ignores a reference set on a type that does
        /// not need it.
        /// </summary>
        private bool IsVisibleEnemyDataRef()
        {
            if (IsRequireEnemyDataRef())
            {
                if (enemyDataRef == null)
                {
                    return true;
                }
            }

            return false;
        }

        public void ValidateMission(string name)
        {
            IsRequireMissionPass();
            IsRequireMissionResult();
        }


        /// <summary>
        /// Parsed from `_missionPassType` on each read, the same way `type` is.
        /// </summary>
        public MissionPassType missionPassType { get { return _missionPassType.ToEnum<MissionPassType>(); } }
        private IEnumerable<string> GetMissionPassEnum()
        {
            return System.Enum.GetNames(typeof(MissionPassType));
        }

        /// <summary>
        /// True only for MissionPass, the one type whose pass condition is evaluated.
        /// </summary>
        public bool IsRequireMissionPass()
        {
            switch (type)
            {
                case CharacterFlagType.MissionPass:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string for a null or empty stored name before parsing, and also for any
        /// pass type without a case.
        /// </summary>
        private string GetMissionPassDesc()
        {
            if (string.IsNullOrEmpty(_missionPassType))
            {
                return string.Empty;
            }

            switch (missionPassType)
            {
                case MissionPassType.ComboInFight: return "連擊大於等於這個數字才Pass";
                case MissionPassType.UnderDmgInFight: return "承受的傷害小於等於這個數字才Pass";
                case MissionPassType.WinInRounds: return "在這回合數內勝利才Pass";
                case MissionPassType.UnderAttackCntInFight: return "受到攻擊次數大於等於這個數字才Pass";
                case MissionPassType.MaxOnceMakeDmgInFight: return "單次造成最大傷害要大於等於這個數字才Pass";
            }

            return string.Empty;
        }

        /// <summary>
        /// Compares one fight statistic with `value` truncated to int. ComboInFight,
        /// UnderAttackCntInFight and MaxOnceMakeDmgInFight pass at or above the target;
        /// UnderDmgInFight and WinInRounds pass at or below it. It reads `missionPassType` without
        /// checking `type`.
        /// </summary>
        public bool IsMissionPass(GamePlayController gpCtrl)
        {
            switch (missionPassType)
            {
                case MissionPassType.ComboInFight:
                    // Example: value 5 and a best combo of 5 passes, since the test is inclusive;
                    // a combo of 4 does not.
                    if (gpCtrl.arenaInfo.maxComboInFight >= (int)value)
                    {
                        return true;
                    }
                    break;
                case MissionPassType.UnderDmgInFight:
                    // Inclusive upper bound: with value 10, taking exactly 10 damage still passes,
                    // and value 0 passes only when no damage was taken.
                    if (gpCtrl.arenaInfo.underDamage <= (int)value)
                    {
                        return true;
                    }
                    break;
                case MissionPassType.WinInRounds:
                    // Example: value 3 passes when roundCount is 1, 2 or 3.
                    if (gpCtrl.arenaInfo.roundCount <= (int)value)
                    {
                        return true;
                    }
                    break;
                case MissionPassType.UnderAttackCntInFight:
                    if (gpCtrl.arenaInfo.underAttackCnt >= (int)value)
                    {
                        return true;
                    }
                    break;
                case MissionPassType.MaxOnceMakeDmgInFight:
                    if (gpCtrl.arenaInfo.maxOnceMakeDmgInFight >= (int)value)
                    {
                        return true;
                    }
                    break;
                // An unset or unknown pass type logs a warning and the mission counts as failed.
                default:
                    Debug.LogWarning("IsMissionPass missionPassType no setting: " + missionPassType.ToString());
                    break;
            }

            return false;
        }

        /// <summary>
        /// Builds the progress text for a mission: "current/target" during a fight, otherwise just
        /// the target.
        /// </summary>
        public string GetMissionPassValueStr(GamePlayController gpCtrl)
        {
            // A null controller or one not in a fight skips the progress form, so this method can
            // be called outside a fight.
            if(gpCtrl != null && gpCtrl.isInFighting)
            {
                switch (missionPassType)
                {
                    case MissionPassType.ComboInFight:
                        // Example: a best combo of 2 against value 5 gives "2/5".
                        return string.Format("{0}/{1}", (int)gpCtrl.arenaInfo.maxComboInFight, (int)value);
                    case MissionPassType.UnderDmgInFight:
                        // A target of zero or less shows only the running damage in parentheses,
                        // e.g. "(7)", because a "7/0" ratio would be shown otherwise.
                        if (value <= 0)
                        {
                            return string.Format("({0})", (int)gpCtrl.arenaInfo.underDamage);
                        }
                        return string.Format("{0}/{1}", (int)gpCtrl.arenaInfo.underDamage, (int)value);
                    case MissionPassType.WinInRounds:
                        return string.Format("{0}/{1}", (int)gpCtrl.arenaInfo.roundCount, (int)value);
                    case MissionPassType.UnderAttackCntInFight:
                        return string.Format("{0}/{1}", (int)gpCtrl.arenaInfo.underAttackCnt, (int)value);
                    case MissionPassType.MaxOnceMakeDmgInFight:
                        return string.Format("{0}/{1}", (int)gpCtrl.arenaInfo.maxOnceMakeDmgInFight, (int)value);
                }
            }
            else
            {
                // Outside a fight the same zero-or-less damage target shows nothing at all.
                if (missionPassType == MissionPassType.UnderDmgInFight && value <= 0)
                {
                    return string.Empty;
                }
            }
            // Reached outside a fight, and in a fight by a pass type without a case; this formats
            // the raw float, so 5 and 5.5 print differently from the int casts above.
            return value.ToString();
        }


        /// <summary>
        /// Parsed from `_missionResultType` on each read; it drives DoMissionResult and the
        /// conditional cases in IsRequireValue and IsRequireCardDataRef.
        /// </summary>
        public MissionResultType missionResultType { get { return _missionResultType.ToEnum<MissionResultType>(); } }
        private IEnumerable<string> GetMissionResultEnum()
        {
            return System.Enum.GetNames(typeof(MissionResultType));
        }


        /// <summary>
        /// MissionFail and MissionReward both carry a result type.
        /// </summary>
        public bool IsRequireMissionResult()
        {
            switch (type)
            {
                case CharacterFlagType.MissionFail:
                case CharacterFlagType.MissionReward:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Empty for a null or empty stored name and for result types without a case.
        /// </summary>
        private string GetMissionResultDesc()
        {
            if (string.IsNullOrEmpty(_missionResultType))
            {
                return string.Empty;
            }

            switch (missionResultType)
            {
                case MissionResultType.LostAllCoin: return "失去所有金幣";
                case MissionResultType.NewItem: return "獲得新道具";
                case MissionResultType.AddMoney: return "獲得金幣";
            }

            return string.Empty;
        }

        /// <summary>
        /// Coroutine that applies the result for MissionFail or MissionReward; the caller must run
        /// it, for example with StartCoroutine or by yielding it, for anything to happen. Any
        /// result type without a case does nothing except the final one-frame wait.
        /// </summary>
        public IEnumerator DoMissionResult(GamePlayController gpCtrl, CharacterBase theHero)
        {
            switch (missionResultType)
            {
                case MissionResultType.LostAllCoin:
                    // The amount is read before CostCoin so the floating number effect shows how
                    // much was lost, not the new total.
                    int coinCnt = gpCtrl.arenaInfo.coinAmount;
                    gpCtrl.arenaInfo.CostCoin(coinCnt);

                    Vector3 targetPos = gpCtrl.uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                    gpCtrl.uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect(targetPos, coinCnt);
                    gpCtrl.audioCtrl.PlaySFX(GameSFX.CoinUse);
                    gpCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateCoinNumber(gpCtrl.arenaInfo.coinAmount);

                    break;
                case MissionResultType.NewItem:
                    if (cardDataRef == null)
                    {
                        Debug.LogWarning("DoMissionResult NewItem fail, CardDataRef is null");
                        // Without a card there is nothing to grant, so the coroutine ends here
                        // without the trailing wait.
                        yield break;
                    }

                    // The reward player takes a list, so the single card is wrapped in a one-item
                    // list.
                    List<Card> cards = new List<Card>();
                    cards.Add(new Card(cardDataRef));
                    // Waits for the whole reward presentation to finish before refreshing the
                    // coin, equipment and item-pack views.
                    yield return gpCtrl.uiRootCtrl.uiDeckEquipCtrl.PlayGetMissionReward(cards);
                    gpCtrl.uiGamePlayCtrl.UpdateCoineAmount(gpCtrl.arenaInfo.coinAmount); // 要延遲到最後再給玩家看到
                    gpCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateEquipments(theHero);
                    gpCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateItemPack(gpCtrl.cardCtrl.itemPack);
                    theHero.UpdateEquipmentsViews();
                    break;
                case MissionResultType.AddMoney:
                    // The float `value` is truncated; AddCoin's return value then replaces it and
                    // is what the effect displays.
                    int targetValue = (int)value;
                    targetValue = gpCtrl.arenaInfo.AddCoin(targetValue);
                    // If AddCoin reports no positive amount, no effect, sound or UI refresh plays
                    // and the trailing wait is skipped.
                    if (targetValue <= 0)
                    {
                        yield break;
                    }

                    Vector3 showPos = gpCtrl.uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                    gpCtrl.uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(showPos, targetValue);
                    gpCtrl.audioCtrl.PlaySFX(GameSFX.CoinGet);
                    gpCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateCoinNumber(gpCtrl.arenaInfo.coinAmount);
                    break;
            }
            // Every path that does not end early finishes with one frame of waiting.
            yield return null;
        }
    }

    /// <summary>
    /// Runtime state of one flag on a character, wrapping its shared CharacterFlagData; all type
    /// queries are forwarded to that data.
    /// </summary>
    [System.Serializable]
    public class CharacterFlagInfo
    {
        public int stack;
        /// <summary>
        /// Is character flag enable
        /// </summary>
        public bool isActive { get; private set; } = true;

        /// <summary>
        /// Is add flag in this round
        /// </summary>
        public bool isAddInThisRound = true;
        /// <summary>
        /// Public field reset to true by the constructor; this class itself never changes it later.
        /// </summary>
        public bool isAddInPlayerRound = true;
        /// <summary>
        /// Public field reset to false by the constructor; this class itself never changes it
        /// later.
        /// </summary>
        public bool isPassedEnemyRoundEnter = false;

        public string key { get; private set; }
        public CharacterFlagData data { get; private set; }
        /// <summary>
        /// Defaults to 1 but is always overwritten by the constructor's argument.
        /// </summary>
        public int amount = 1;

        /// <summary>
        /// Sets every state field explicitly, so a new instance starts active and marked as added
        /// in this round and the player round.
        /// </summary>
        public CharacterFlagInfo(string key, CharacterFlagData data, int amount)
        {
            this.key = key;
            this.data = data;
            this.amount = amount;
            isActive = true;
            isAddInThisRound = true;
            isAddInPlayerRound = true;
            isPassedEnemyRoundEnter = false;
        }

        /// <summary>
        /// Forwards to the data object, so `data` must not be null or this throws.
        /// </summary>
        public bool HasAnyFlagParams(params CharacterFlagParams[] checkFlags)
        {
            return data.HasAnyFlagParams(checkFlags);
        }

        /// <summary>
        /// Also forwards to `data`, with the same non-null requirement.
        /// </summary>
        public bool HasAnyFlagType(CharacterFlagType flagType)
        {
            return data.HasAnyFlagType(flagType);
        }

        /// <summary>
        /// `isActive` can only change through these two methods because its setter is private.
        /// </summary>
        public void EnableActive()
        {
            isActive = true;
        }

        public void DisableActive()
        {
            isActive = false;
        }
    }

    /// <summary>
    /// Serializable record of a flag kept by its data's name and an amount, rather than by an
    /// object reference.
    /// </summary>
    [System.Serializable]
    public class CharacterFlagKeepInfo
    {
        [UnityEngine.SerializeField]
        public string characterFlagDataKey;
        [UnityEngine.SerializeField]
        public int amount;

        /// <summary>
        /// Parameterless constructor for code that creates an empty instance and fills the fields
        /// afterwards.
        /// </summary>
        public CharacterFlagKeepInfo() {}
        
        public CharacterFlagKeepInfo(CharacterFlagData characterFlagData, int amount)
        {
            // Stores the data's `name` as the key, so a lookup by key depends on that name staying
            // the same.
            this.characterFlagDataKey = characterFlagData.name;
            this.amount = amount;
        }
    }

    /// <summary>
    /// 這個是玩家可以配置選擇裝備的，戰鬥中不更換
    /// </summary>
    [System.Serializable]
    public class CharacterInfo
    {
        public List<string> equipCardDataIDs;
    }
}
