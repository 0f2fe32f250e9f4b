    /*
     * Works out how much damage one attack deals to a target from a base power, character flags,
     * card flags and arena state. GetAttackDamage first checks dodge and cards marked as not being
     * attacks. It then applies additive bonuses from character flags and from card flags, and only
     * after that the multipliers from character flags and card flags, so the additions are
     * multiplied too. The instance form stores the inputs for one attack and calls the static
     * pipeline for each target. The shorter constructor and GetAttackDamageForAI give no arena,
     * card controller or equipment, so combo and card-count bonuses add nothing.
     */
    using UnityEngine;

namespace Survivor
{
    public class AttackDamageCalculator
    {
        private int generalAttackPower;
        private CharacterBase srcChara;
        private UsingCardFlags usingCardFlags;
        private ArenaInfo arenaInfo;
        private CardController cardCtrl;
        private CharacterEquipment usingEquip;

        public bool isRangeAttack;

        public bool isSelfKillAttack;

        public AttackDamageCalculator(int generalAttackPower, bool isRangeAttack, CharacterBase srcChara, UsingCardFlags usingCardFlags, ArenaInfo arenaInfo, CardController cardCtrl, CharacterEquipment usingEquip)
        {
            this.generalAttackPower = generalAttackPower;
            this.srcChara = srcChara;
            this.usingCardFlags = usingCardFlags;
            this.arenaInfo = arenaInfo;
            this.cardCtrl = cardCtrl;
            this.usingEquip = usingEquip;
            this.isRangeAttack = isRangeAttack;
        }

        /// <summary>
        /// With arenaInfo and cardCtrl null, MultiplyDmgByCombo and the card-count flags are
        /// skipped during the calculation.
        /// </summary>
        public AttackDamageCalculator(int generalAttackPower, bool isRangeAttack, CharacterBase srcChara, UsingCardFlags usingCardFlags) //不需能力的版本
        {
            this.generalAttackPower = generalAttackPower;
            this.srcChara = srcChara;
            this.usingCardFlags = usingCardFlags;
            this.arenaInfo = null;
            this.cardCtrl = null;
            this.usingEquip = null;
            this.isRangeAttack = isRangeAttack;
        }

        public int GetOnceMaxDmg(int attackPower, int attackCount)
        {
            // Power times hit count, for example 4 x 3 = 12.
            return attackPower * attackCount;
        }

        public int GetDamage(CharacterBase dstChara)
        {
            // Uses the stored inputs so the same attack can be worked out against several targets.
            return GetAttackDamage(this.generalAttackPower, this.srcChara, dstChara, this.usingCardFlags, this.arenaInfo, this.cardCtrl, this.usingEquip);
        }

        public static int GetAttackDamage(int attackPower, CharacterBase srcChara = null, CharacterBase dstChara = null, UsingCardFlags usingCardFlags = null, ArenaInfo arenaInfo = null, CardController cardCtrl = null, CharacterEquipment usingEquip = null)
        {
            bool dstCharaIsDodge = false;
            bool attackIsForceNotAttack = false;

            if (usingCardFlags != null)
            {
                attackIsForceNotAttack = usingCardFlags.HasFlag(CardFlagType.IsNotAttack);
            }

            if (dstChara != null)
            {
                dstCharaIsDodge = dstChara.usingCharaFlags.HasFlag(CharacterFlagType.Dodge);
            }
            //有閃避狀態，且卡片不是無視攻擊
            if (dstCharaIsDodge && !attackIsForceNotAttack)
            {
                return 0;
            }

            // A non-attack card deals damage only through AddDmgByIgnite: base plus value times
            // the target's amount of the referenced flag, returned without the other modifiers or
            // the 0 clamp; otherwise it deals 0.
            if (attackIsForceNotAttack)
            {
                if (usingCardFlags != null)
                {
                    var ignitedEffectFlag = usingCardFlags.GetCardFlag(CardFlagType.AddDmgByIgnite);
                    if (ignitedEffectFlag != null && dstChara != null)
                    {
                        var tempCharaFlagTypeShell = ignitedEffectFlag.characterFlagDataRef;
                        attackPower += Mathf.RoundToInt(ignitedEffectFlag.value * dstChara.usingCharaFlags.GetAmount(tempCharaFlagTypeShell));
                        return attackPower;
                    }
                }

                return 0;
            }

            // Worked order: base 6, attacker flag +2, AddDmgByDef with 4 block gives 12, and
            // MultiplyDmgByValue 1.5 gives 18.
            attackPower = UpdateAdditionalDamageByCharacterFlag(attackPower, srcChara, dstChara);

            if (usingCardFlags != null)
            {
                //卡片追加傷害
                attackPower = UpdateAdditionalDamageByCardFlags(attackPower, usingCardFlags, dstChara, cardCtrl, srcChara);
            }

            attackPower = UpdateMultipliableDamageByCharacterFlag(attackPower, srcChara, dstChara);

            if (usingCardFlags != null)
            {
                //卡片傷害（包含裝備）
                attackPower = UpdateMultipliableDamageByCardFlags(attackPower, usingCardFlags, arenaInfo, usingEquip);
            }

            // Negative results from penalty flags are floored at 0.
            if (attackPower < 0)
            {
                attackPower = 0;
            }

            return attackPower;
        }

        public static int GetAttackDamageForAI(int attackPower, CharacterBase srcChara, CharacterBase dstChara, UsingCardFlags usingCardFlags = null)
        {
            return GetAttackDamage(attackPower, srcChara, dstChara, usingCardFlags);
        }

        /// <summary>
        /// Adds the attacker's flat on-attack bonus and the target's flat on-being-hit bonus.
        /// </summary>
        public static int UpdateAdditionalDamageByCharacterFlag(int attackPower, CharacterBase srcChara, CharacterBase dstChara)
        {
            if (srcChara != null)
            {
                attackPower += srcChara.usingCharaFlags.GetAddDamageOnAttack();
            }

            if (dstChara != null)
            {
                attackPower += dstChara.usingCharaFlags.GetAddDamangeOnUnderAttack();
            }

            return attackPower;
        }

        public static int UpdateMultipliableDamageByCharacterFlag(int attackPower, CharacterBase srcChara, CharacterBase dstChara)
        {
            if (srcChara != null)
            {
                // The attacker's multiplier is passed the target, so it can depend on the target's
                // state.
                attackPower = srcChara.usingCharaFlags.MultiplyDamageOnAttack(attackPower, dstChara);
            }

            if (dstChara != null)
            {
                attackPower = dstChara.usingCharaFlags.MultiplyDamageOnUnderAttack(attackPower);
            }

            return attackPower;
        }

        public static int UpdateAdditionalDamageByCardFlags(int attackPower, UsingCardFlags usingCardFlags, CharacterBase dstChara, CardController cardCtrl, CharacterBase srcChara)
        {
            // Each matching card flag adds its own amount in turn; several flags of the same kind
            // add up.
            foreach (var item in usingCardFlags)
            {
                switch (item.flag)
                {
                    case CardFlagType.AddDmgByCharacterFlags://當Enemy有流血第一層 / or 當自己有亂數骰第一層時
                        if (dstChara != null)
                        {
                            var tempCharaFlagTypeShell = item.characterFlagDataRef;
                            // A flag with no character-flag reference is logged and skipped, and
                            // the loop moves on to the next flag.
                            if (tempCharaFlagTypeShell == null)
                            {
                                Debug.LogWarningFormat("[UpdateAdditionalDamageByCardFlags] AddDmgByHemorrhage fail, no characterFlagTypeRef [{0}]", item.flag.ToString());
                                continue;
                            }
                            // For example, value 2 with a target holding 3 of the flag adds 6.
                            attackPower += Mathf.RoundToInt(item.value * dstChara.usingCharaFlags.GetAmount(tempCharaFlagTypeShell));
                        }
                        break;

                    case CardFlagType.AddDmgByTotalCardCnt: //當牌組中有肉片（計算總牌數）
                        if (cardCtrl != null)
                        {
                            var cardCount = cardCtrl.GetCardCountFromDeckInFighting(item.cardDataRef);
                            attackPower += Mathf.RoundToInt(item.value * cardCount);
                        }
                        break;

                    case CardFlagType.AddDmgByHand: //當手上有流禪（來源卡計算出另外的值）
                        if (cardCtrl != null)
                        {
                            var cardCount = cardCtrl.GetCardCountFromHand(item.cardDataRef);
                            attackPower += Mathf.RoundToInt(item.value * cardCount);
                        }
                        break;

                    case CardFlagType.AddDmgByCostDef: //根據卡片花費/or 防禦量在結果
                        if (srcChara != null)
                        {
                            var blockValue = srcChara.blockValue;
                            // Scales the attacker's current block by the flag value, while
                            // AddDmgByDef below adds the block unscaled.
                            attackPower += Mathf.RoundToInt(item.value * blockValue);
                        }
                        break;

                    case CardFlagType.AddDmgByDef://直接混合防禦值
                        if (srcChara != null)
                        {
                            var blockValue = srcChara.blockValue;
                            attackPower += blockValue;
                        }
                        break;
                }
            }

            return attackPower;
        }

        public static int UpdateMultipliableDamageByCardFlags(int attackPower, UsingCardFlags usingCardFlags, ArenaInfo arenaInfo, CharacterEquipment usingEquip)
        {
            foreach (var item in usingCardFlags)
            {
                switch (item.flag)
                {
                    case CardFlagType.MultiplyDmgByValue://數值等號計算
                        // Each multiply step rounds to int, so chained multipliers round at each
                        // step.
                        attackPower = Mathf.RoundToInt(attackPower * item.value);
                        break;
                    case CardFlagType.MultiplyDmgByCombo:
                        if (arenaInfo != null)
                        {
                            // Multiplies by the current combo count, so a combo of 0 makes the
                            // damage 0; for example, 5 at combo 3 gives 15.
                            attackPower *= arenaInfo.comboCount; //目前是最初的增加量
                        }
                        break;
                }
            }

            return attackPower;
        }

        /// <summary>
        /// Reflected damage only goes through the target's being-hit multiplier and the 0 floor,
        /// with no dodge check or additive bonus.
        /// </summary>
        public static int GetReturnDamage(int attackPower, CharacterBase dstChara)
        {
            if (dstChara != null)
            {
                attackPower = dstChara.usingCharaFlags.MultiplyDamageOnUnderAttack(attackPower);
            }

            if (attackPower < 0)
            {
                attackPower = 0;
            }

            return attackPower;
        }
    }
}
