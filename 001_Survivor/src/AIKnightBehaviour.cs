/*
 * Drives a knight AI that alternates between a sword stance and a shield stance, levels up once,
 * and at low HP locks into a final-judgment phase. Each turn AIProcess rebuilds an NPBehave tree
 * for the current state. The node builders test their conditions while the tree is built and
 * return an AITaskFailer when a branch does not apply, so each Selector falls through to the next
 * candidate. The Action callbacks then change the shared state: playingRoundCnt counts turns,
 * directSlashCount and the remaining block decide stance swaps, and blockPlusCnt grows the shield
 * from one swap to the next. Effects are queued on visualActsCmd rather than played at once.
 */
using System.Collections;
using System.Collections.Generic;
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIKnightBehaviour : AIBehaviourBase
    {
        /// <summary>
        /// Turns taken in the current stance or phase. Each stance swap or phase entry resets it,
        /// and the sword, shield and final-judgment branches each compare it against their own
        /// limit.
        /// </summary>
        [SerializeField] int playingRoundCnt;
        /// <summary>
        /// Selects DoSwordNode or DoShieldNode in AIProcess, unless final judgment is active.
        /// </summary>
        [SerializeField] bool isUsingSword;
        [SerializeField] public AudioClipExten[] swapStyleSFXs;
        [SerializeField] AIActionSectorAttack swordAttAct;
        [SerializeField] AIActionCircleAttack swordCircleAttAct;
        [SerializeField] AIActionPrepare prepareDirSlashAct;
        [SerializeField] AIActionDirectSlash directSlashAct;
        /// <summary>
        /// Direct slashes made since the last swap to the shield. Once it reaches 2, the sword
        /// branch swaps to the shield.
        /// </summary>
        [SerializeField] int directSlashCount;
        /// <summary>
        /// Number of blockPlusValue bonuses added to the block on the next shield swap. It rises by
        /// one after each swap and is held at blockPlusLimit.
        /// </summary>
        [SerializeField] public int blockPlusCnt;
        /// <summary>
        /// Per-difficulty-level scale added to blockPlusValue in GetBlockPlusValueBy.
        /// </summary>
        [SerializeField] public float blockPlusValueDR;
        /// <summary>
        /// Per-difficulty-level scale added to addBlockPerShieldMelee in
        /// GetAddBlockPerShiledMeleeValueBy.
        /// </summary>
        [SerializeField] public float addBlockPerShieldMeleeDR;
        [SerializeField] public GameObject powerupEffect;
        [SerializeField] public AudioClipExten powerupSFX;
        [SerializeField] AIActionMeleeAttack shieldAttAct;
        [SerializeField] AIActionCircleAttack shieldCircleAttAct;
        [SerializeField] AIActionCostBlockCircleAttack shieldSlashAct;
        [SerializeField] AddableCharacterFlagData strengthFlagData;
        /// <summary>
        /// Raised by each DoPowerUp and zeroed in Init.
        /// </summary>
        [SerializeField] int powerupCnt;
        [SerializeField] CharacterFlagData addIgnorePushCharacter;
        [SerializeField] AIActionCostBlockCircleAttack finalJudgmentAtt;
        [SerializeField] CharacterFlagData addIgnoreStun;
        [SerializeField] ParticleSystem levelupEff;
        [SerializeField] CharacterFlagData addLightWeapon;

        /// <summary>
        /// Two sword melee turns must pass before a direct slash is prepared.
        /// </summary>
        int swordPlayingRoundLimit = 2; // 劍攻打的回合
        [SerializeField] public int blockDefault = 40;
        [SerializeField] public int blockPlusLimit = 2;
        [SerializeField] public int blockPlusValue = 30;
        [SerializeField] public int addBlockPerShieldMelee = 10;
        /// <summary>
        /// The swap turn counts as the first shield turn, so two shield melee turns follow before
        /// the shield slash.
        /// </summary>
        [SerializeField] int shieldPlayingRoundLimit = 3; // 盾攻打的回合
        /// <summary>
        /// Animator controller slots checked by ValidateUnitTest and switched by the style
        /// coroutines.
        /// </summary>
        readonly int shieldAnimatorIndex = 1;
        readonly int swordAnimatorIndex = 0;
        /// <summary>
        /// Final-judgment turns, the entry turn included, that pass before the finishing attack
        /// starts.
        /// </summary>
        int finalJudgmentRoundLimit = 2;

        /// <summary>
        /// Set when the knight is hit in the sword stance while the direct slash is prepared. It
        /// makes DoDirectSlashNode try the longer jump first, and it is cleared in Init and on
        /// swapping back to the sword.
        /// </summary>
        bool isHurtInDirectSlash;
        bool isLevelup;
        /// <summary>
        /// Set once the shield block is broken, so the levelup branch fires even above 75% HP.
        /// </summary>
        bool isPrepareToLevelup;
        bool isFinalJudgment;
        /// <summary>
        /// Chooses between the opening and the repeat final-judgment line.
        /// </summary>
        bool isPlayedFinalJudgment;

        // # Init ------------------------------------------------------------

        public override void ValidateUnitTest()
        {
            // Each missing animator slot logs an error instead of throwing, and the base checks
            // still run afterwards.
            var charAnimAIController = GetComponent<CharacterAIAnimatoerController>();
            if (!charAnimAIController.HasAnimatorControllerIndex(swordAnimatorIndex))
            {
                Debug.LogError("AIKnightBeha fail, no swordAnimatorIndex");
            }
            if (!charAnimAIController.HasAnimatorControllerIndex(shieldAnimatorIndex))
            {
                Debug.LogError("AIKnightBeha fail, no shieldAnimatorIndex");
            }

            base.ValidateUnitTest();
        }

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // Only these counters and the hurt flag are reset before the base setup; the stance
            // and phase flags keep their values.
            powerupCnt = 0;
            blockPlusCnt = 0;
            isHurtInDirectSlash = false;

            base.Init(characterBase, outsideNeeded);
        }

        // # Observer ------------------------------------------------------------

        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            // Only a hit taken between preparing and releasing the direct slash counts. The flag
            // is read the next time the tree is built.
            if (isUsingSword && prepareDirSlashAct.isReady)
            {
                isHurtInDirectSlash = true;
                Debug.Log("isHurtInDirectSlash = true");
            }

            base.OnUnderAttack(underAttInfo, seq);
        }

        // # AIProcess ------------------------------------------------------------

        protected override Node AIProcess()
        {
            // 骑士每次攻击都会转身面向玩家
            AutoFetchTracingTarget(GameTags.Hero);
            // Final judgment outranks the stance flag. No method here clears isFinalJudgment, so
            // once it is entered every later turn stays in this phase.
            if (isFinalJudgment)
            {
                return DoFinalJudgmentNode();
            }
            if (isUsingSword)
            {
                return DoSwordNode();
            }
            else
            {
                return DoShieldNode();
            }
        }
        /// <summary>
        /// Tried first in the sword branch and again after a swap back to the sword. It succeeds
        /// once, at 25% HP or less: the knight jumps to the centre, enters the phase and powers up.
        /// </summary>
        Node DoGotoFinalJudgmentNode()
        {
            if (isFinalJudgment)
            {
                return new AITaskFailer("is enable");
            }

            if (!IsPrepareToFinalJudgment())
            {
                return new AITaskFailer("is not ready");
            }

            return new Sequence(
                new AIJumpToCenter(this, true, 5),
                new NPBehave.Action("DoGotoFinalJudgment", DoGotoFinalJudgment),
                new NPBehave.Action("DoPowerUp", DoPowerUp)
            );
        }
        bool IsPrepareToFinalJudgment()
        {
            // The threshold is inclusive, so exactly a quarter of HP already qualifies.
            if (characterBase.GetHpPercent() <= 0.25f)
            {
                return true;
            }
            return false;
        }
        bool DoGotoFinalJudgment()
        {
            Debug.Log("DoGotoFinalJudgment");
            isFinalJudgment = true;
            // The count restarts here and is raised to 1 below, so the entry turn counts as the
            // first of finalJudgmentRoundLimit.
            playingRoundCnt = 0;
            float cmdDuration = 0.5f;
            // 發動特效
            visualActsCmd.Add(DoSwapToShieldStyle(), cmdDuration, CommandWaitRate.Short);
            // 發動levelup光效
            levelupEff.Play(true);
            // 放掉現有的護盾
            characterBase.ClearBlockValue();
            // 加護盾
            int newBlockValue = blockDefault + blockPlusLimit * GetBlockPlusValueBy(osn.difficultyLv);
            // The phase grants the capped block at once. With the declared defaults and no
            // difficulty adjustment, that is 40 + 2 × 30 = 100. A total of zero or less adds
            // nothing and plays no effect.
            if (newBlockValue > 0)
            {
                characterBase.AddBlockValue(newBlockValue);
                visualActsCmd.Add(osn.executeSystem.PlayAddBlock(characterBase, newBlockValue, cmdDuration), cmdDuration, CommandWaitRate.Long);
            }
            // 加 不會被頂落狀態
            cmdDuration = 0.75f;
            DoPlayAddCharaFlag(visualActsCmd, addIgnorePushCharacter, 1, cmdDuration);
            DoPlayAddCharaFlag(visualActsCmd, addIgnoreStun, 1, cmdDuration);

            // The template receives finalJudgmentRoundLimit as its {0} argument to announce the
            // countdown.
            string str = string.Format(StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.Knight_FinalJudgmentStart), finalJudgmentRoundLimit);
            DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

            playingRoundCnt += 1;
            // The entry turn still attacks, by preparing a shield circle attack.
            var circleAttAct = shieldCircleAttAct.CreateActionMethod();
            shieldCircleAttAct.DoPrepareAction(circleAttAct);
            return true;
        }

        /// <summary>
        /// Attacks once enough turns have passed; otherwise it spends the turn waiting and building
        /// block.
        /// </summary>
        Node DoFinalJudgmentNode()
        {
            return new Selector(
                DoFinalJudgmentAttack(),
                DoFinalJudgmentWait()
            );
        }

        Node DoFinalJudgmentAttack()
        {
            // Trace: entry sets the count to 1 and the next wait turn raises it to 2. From then on
            // this branch wins every turn, because the attack does not raise the count.
            if (playingRoundCnt < finalJudgmentRoundLimit)
            {
                return new AITaskFailer("finalJudgmentRoundLimit not enough: " + playingRoundCnt);
            }

            return new NPBehave.Sequence(
                new AIJumpToCenter(this, false, 5),
                new NPBehave.Action("DoFinalJudgment", DoFinalJudgment)
            );
        }

        bool DoFinalJudgment()
        {
            if (!isPlayedFinalJudgment)
            {
                string str = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Knight_FinalJudgment);
                DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }
            else
            {
                string str = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Knight_FinalJudgmentAfter);
                DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }
            // Set only after the line is chosen, so the first attack speaks the opening line and
            // later attacks the repeat line.
            isPlayedFinalJudgment = true;
            var attack = finalJudgmentAtt.CreateActionMethod();
            finalJudgmentAtt.DoPrepareAction(attack);
            return true;
        }

        Node DoFinalJudgmentWait()
        {
            return new Sequence(
                new AIJumpToCenter(this, false, 5),
                new NPBehave.Action("DoAddBlockPerAction", DoAddBlockPerAction),
                new NPBehave.Action("DoFinalJudgmentWaitAtt", DoFinalJudgmentWaitAtt)
            );
        }

        bool DoFinalJudgmentWaitAtt()
        {

            // Shows the remaining turns as a bare number; nothing is shown once the count reaches
            // the limit.
            int leftCount = finalJudgmentRoundLimit - playingRoundCnt;
            if (leftCount > 0)
            {
                string str = leftCount.ToString();
                DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            playingRoundCnt += 1;
            var circleAttAct = shieldCircleAttAct.CreateActionMethod();
            shieldCircleAttAct.DoPrepareAction(circleAttAct);
            return true;
        }

        // # Levelup ------------------------------------------------------------
        Node DoGotoLevelUpNode()
        {
            // Levelup happens once. Both conditions are read while the tree is built, so they
            // reflect the state at the start of the turn.
            if (isLevelup)
            {
                return new AITaskFailer("is levelup");
            }
            if (!IsPrepareToLevelup())
            {
                return new AITaskFailer("is not ready to levelup");
            }

            // In a single sequence the knight jumps to the centre, levels up, powers up, and still
            // takes its sword melee turn.
            return new Sequence(
                new AIJumpToCenter(this, true, 5),
                new NPBehave.Action("DoGotoLevelup", DoGotoLevelup),
                new NPBehave.Action("DoPowerUp", DoPowerUp),
                new NPBehave.Action("DoSwordMeleeAtt", DoSwordMeleeAtt)
            );
        }

        bool DoGotoLevelup()
        {
            Debug.Log("DoLevelup");
            isLevelup = true;
            float cmdDuration = 0.5f;
            visualActsCmd.Add(DoGotoLevelupEffect(), cmdDuration, CommandWaitRate.Short);
            // 發動levelup光效
            levelupEff.Play(true);
            // 加 輕型 武器狀態
            DoPlayAddCharaFlag(visualActsCmd, addLightWeapon, 99, cmdDuration);

            string str = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.Knight_GotoLevelup);
            DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

            return true;
        }

        IEnumerator DoGotoLevelupEffect()
        {
            CreateAndPlayEffectItem(
                powerupEffect,
                characterBase.transform.position,
                Vector3.zero);
            osn.audioCtrl.PlaySFX(powerupSFX);
            yield return null;
        }

        bool IsPrepareToLevelup()
        {
            if (isPrepareToLevelup)
            {
                return true;
            }

            // Either a broken shield or HP at or below 75% qualifies.
            if (characterBase.GetHpPercent() <= 0.75f)
            {
                return true;
            }
            return false;
        }

        // # Sword ------------------------------------------------------------
        Node DoSwordNode()
        {
            // The order sets priority: phase changes first, then the shield swap after two direct
            // slashes, then preparing or releasing the direct slash, with plain melee as the
            // fallback.
            return new Selector(
                DoGotoFinalJudgmentNode(),
                DoGotoLevelUpNode(),
                DoSwapToShieldStyleNode(),
                DoPrepareDirectSlashNode(),
                DoDirectSlashNode(),
                DoSwordMeleeAttNode()
            );
        }

        Node DoSwapToShieldStyleNode()
        {
            // Two direct slashes end the sword stance.
            if (directSlashCount < 2)
            {
                return new AITaskFailer("No need to swap shield style");
            }

            return new NPBehave.Sequence(
                new NPBehave.Action("DoSwapToShieldAction", DoSwapToShieldAction),
                new NPBehave.Action("DoPowerUp", DoPowerUp)
            );
        }

        /// <summary>
        /// Adds the rounded difficulty adjustment to blockPlusValue and floors the result at 0. For
        /// example, level 2 with DR 1.4 gives RoundToInt(2.8) = 3, so 33; DR -8 at level 5 gives 30
        /// - 40, clamped to 0.
        /// </summary>
        int GetBlockPlusValueBy(int difficultyLv)
        {
            int adValue = Mathf.RoundToInt(difficultyLv * blockPlusValueDR);
            return Mathf.Max(0, blockPlusValue + adValue);
        }

        void DoSwapToShieldAction()
        {
            Debug.Log("改變盾擊攻勢");
            directSlashCount = 0;
            // Drops any prepared direct slash, so the next sword stance starts by preparing again.
            prepareDirSlashAct.ResetReady();
            isUsingSword = false;
            playingRoundCnt = 0;

            float cmdDuration = 0.5f;
            // 表演變換動作
            visualActsCmd.Add(DoSwapToShieldStyle(), cmdDuration, CommandWaitRate.Short);
            TileUnit tile = characterBase.locationTile;
            osn.executeSystem.move.AIExecuteJumpEndAndPushOthers(visualActsCmd, tile, null);
            // 放掉現有的護盾
            characterBase.ClearBlockValue();
            // 加護盾
            if (blockPlusCnt <= 0 && isLevelup)
            {
                // A knight that levelled up before its first shield swap skips the base-only block
                // and starts with one bonus.
                blockPlusCnt += 1;
            }
            // With the declared defaults and no difficulty adjustment, successive swaps give 40,
            // 70, then 100 every time after. Levelling up first gives 70, then 100.
            int newBlockValue = blockDefault + blockPlusCnt * GetBlockPlusValueBy(osn.difficultyLv);
            if (newBlockValue > 0)
            {
                characterBase.AddBlockValue(newBlockValue);
                visualActsCmd.Add(osn.executeSystem.PlayAddBlock(characterBase, newBlockValue, cmdDuration), cmdDuration, CommandWaitRate.Long);
            }
            // The count is raised after the block is added, so each swap uses the count earned by
            // the swaps before it.
            blockPlusCnt += 1;
            if (blockPlusCnt > blockPlusLimit)
            {
                blockPlusCnt = blockPlusLimit;
            }
            // 加 不會被頂落狀態
            cmdDuration = 0.75f;
            DoPlayAddCharaFlag(visualActsCmd, addIgnorePushCharacter, 1, cmdDuration);
            string str = string.Format(StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.Knight_ShieldSlashStart), shieldPlayingRoundLimit);
            DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

            // The swap turn counts as the first shield turn and prepares a normal shield attack.
            playingRoundCnt += 1;
            var attackShield = shieldAttAct.CreateActionMethod();
            shieldAttAct.DoPrepareAction(attackShield);
        }

        /// <summary>
        /// Stacks the strength flag and decreases the hemorrhage and burning flags, with all three
        /// sharing one duration.
        /// </summary>
        bool DoPowerUp()
        {
            powerupCnt += 1;
            float cmdDuration = 1f;
            DoPlayAddCharaFlag(visualActsCmd, strengthFlagData.flagData, strengthFlagData.amount, cmdDuration);
            DoDecreaseCharacterFlags(CharacterFlagType.Hemorrhage, cmdDuration, ref visualActsCmd, 0.5f);
            DoDecreaseCharacterFlags(CharacterFlagType.Burning, cmdDuration, ref visualActsCmd, 0.5f);
            return true;
        }

        /// <summary>
        /// Queued on visualActsCmd, so the animator swap and effects run when the command plays,
        /// not when the action executes.
        /// </summary>
        IEnumerator DoSwapToShieldStyle()
        {
            characterBase.ChangeAnimatorController(shieldAnimatorIndex);
            osn.effectCtrl.PlayActionEffect(ActionEffect.DefBlocked, characterBase.transform.position, Vector3.zero);
            osn.audioCtrl.PlaySFX(swapStyleSFXs);
            CreateAndPlayEffectItem(
                powerupEffect,
                characterBase.transform.position,
                Vector3.zero);
            osn.audioCtrl.PlaySFX(powerupSFX);
            yield return null;
        }

        // # Shield ------------------------------------------------------------

        Node DoShieldNode()
        {
            // The sword stance returns once the shield is broken. Otherwise the knight uses the
            // shield slash once the turn limit is met, or advances and attacks while adding block.
            return new Selector(
                DoSwapToSwordStyleNode(),
                DoShieldSlashNode(),
                DoShieldMeleeAttNode()
            );
        }
        Node DoSwapToSwordStyleNode()
        {
            // The sword stance returns only once the block is fully spent.
            if (characterBase.blockValue > 0)
            {
                return new AITaskFailer("DoSwapToSwordAction fail, still have block");
            }

            // Set while the tree is built, so the levelup branch built below is already eligible
            // this turn.
            isPrepareToLevelup = true;
            MoveMap moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint, false);
            // The swap does not use up the turn: the same sequence continues into final judgment,
            // levelup or a sword melee.
            return new NPBehave.Sequence(
                new NPBehave.Action("DoSwapToSwordAction", DoSwapToSwordAction),
                new NPBehave.Selector(DoGotoFinalJudgmentNode(), DoGotoLevelUpNode(), DoSwordMeleeAttNode())
            );
        }
        void DoSwapToSwordAction()
        {
            Debug.Log("改變劍擊攻勢");
            isUsingSword = true;
            playingRoundCnt = 0;
            // A hit taken during the previous sword stance must not lengthen the next direct-slash
            // jump.
            isHurtInDirectSlash = false;

            // 變換武裝特效
            float cmdDuration = 0.5f;
            visualActsCmd.Add(DoSwapToSwordStyle(), cmdDuration, CommandWaitRate.Short);

            // 移除 不會被頂落狀態
            DoPlayRemoveCharaFlag(visualActsCmd, addIgnorePushCharacter, 1, 0.5f, false);
        }

        IEnumerator DoSwapToSwordStyle()
        {
            characterBase.ChangeAnimatorController(swordAnimatorIndex);
            osn.effectCtrl.PlayActionEffect(ActionEffect.DefBlocked, characterBase.transform.position, Vector3.zero);
            osn.audioCtrl.PlaySFX(swapStyleSFXs);
            yield return null;
        }

        Node DoShieldSlashNode()
        {
            // From the third shield turn on, every turn is a shield slash until the block is gone,
            // because the slash does not advance the count.
            if (playingRoundCnt < shieldPlayingRoundLimit)
            {
                return new AITaskFailer("playingRoundCnt not enough: " + playingRoundCnt);
            }

            return new NPBehave.Action("DoShieldSlashAct", DoShieldSlashAct);
        }

        bool DoShieldSlashAct()
        {
            string str = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Knight_ShieldSlash);
            DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);

            var attShield = shieldSlashAct.CreateActionMethod();
            shieldSlashAct.DoPrepareAction(attShield);
            return true;
        }

        Node DoShieldMeleeAttNode()
        {
            // Advances toward the centre tile, then adds block before attacking.
            MoveMap moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint, false);
            TileUnit centerTile = TileUnit.GetTile(ConstValue.HEXPOS_CENTER_TILE);
            return new NPBehave.Sequence(
                new AIMoveToClosestTile(this, moveMap, centerTile, false),
                new NPBehave.Action("DoAddBlockPerAction", DoAddBlockPerAction),
                new NPBehave.Action("DoShieldMeleeAtt", DoShieldMeleeAtt)
            );
        }

        /// <summary>
        /// Uses the same scaling as GetBlockPlusValueBy, applied to addBlockPerShieldMelee; for
        /// example, level 3 with DR 2 gives 10 + 6 = 16.
        /// </summary>
        int GetAddBlockPerShiledMeleeValueBy(int difficultyLv)
        {
            int adValue = Mathf.RoundToInt(difficultyLv * addBlockPerShieldMeleeDR);
            return Mathf.Max(0, addBlockPerShieldMelee + adValue);
        }

        /// <summary>
        /// Returns true even when nothing is added, so a zero value never breaks the surrounding
        /// sequence.
        /// </summary>
        bool DoAddBlockPerAction()
        {
            int addValue = GetAddBlockPerShiledMeleeValueBy(osn.difficultyLv);
            if (addValue > 0)
            {
                characterBase.AddBlockValue(addValue);
                float cmdDuration = 0.5f;
                visualActsCmd.Add(osn.executeSystem.PlayAddBlock(characterBase, addValue, cmdDuration), cmdDuration, CommandWaitRate.Long);
            }
            return true;
        }

        bool DoShieldMeleeAtt()
        {
            // Countdown: after the swap (count 1) the knight shows 2, then 1, before the slash
            // turn.
            int leftCount = shieldPlayingRoundLimit - playingRoundCnt;
            if (leftCount > 0)
            {
                string str = leftCount.ToString();
                DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            playingRoundCnt += 1;
            // After levelup, even counts use the circle attack. The first shield melee turn raises
            // the count to 2, so that turn is a circle attack and the next is a normal one.
            if (isLevelup && playingRoundCnt % 2 == 0)
            {
                var circleAttAct = shieldCircleAttAct.CreateActionMethod();
                shieldCircleAttAct.DoPrepareAction(circleAttAct);
            }
            else
            {
                var attackShield = shieldAttAct.CreateActionMethod();
                shieldAttAct.DoPrepareAction(attackShield);
            }
            return true;
        }

        // # Sword Start ------------------------------------------------------------

        Node DoPrepareDirectSlashNode()
        {
            // A slash that is already prepared is released by DoDirectSlashNode instead.
            if (prepareDirSlashAct.isReady)
            {
                return new AITaskFailer("Is already prepare DirectSlash");
            }

            if (playingRoundCnt < swordPlayingRoundLimit)
            {
                return new AITaskFailer("playingRoundCnt not enough: " + playingRoundCnt);
            }

            // Tries the longer jump first and falls back to the single-wall jump; the slash is
            // prepared only if one of them succeeds.
            return new Sequence(
                new Selector(
                    // 多了一次撞牆的距離 - 反向撞牆
                    new AIJumpLeftTracingTarget(this, 3, 2, false, false, true),
                    // 1次撞牆
                    new AIJumpLeftTracingTarget(this, 2, 1, true, false, true)
                ),
                new NPBehave.Action("DoPrepareDirectSlashAct", prepareDirSlashAct.DoPrepareAction)
            );
        }
        Node DoDirectSlashNode()
        {
            if (!prepareDirSlashAct.isReady)
            {
                return new AITaskFailer("DoDirectSlashAction fail, is not Ready");
            }

            bool isHadExtraStep = false;
            // 被Hit - 多一次撞牆的距離 - 反向撞牆
            if (isHurtInDirectSlash)
            {
                isHadExtraStep = true;
            }

            // Without the hit, only the single-wall jump is tried, so if that jump fails the whole
            // branch fails.
            if (isHadExtraStep)
            {
                // 多一次撞牆的距離 - 反向撞牆
                return new Sequence(
                    new Selector(
                        new AIJumpLeftTracingTarget(this, 3, 2, false, false, true),
                        new AIJumpLeftTracingTarget(this, 2, 1, true, false, true)
                    ),
                    new NPBehave.Action("DoDirectSlash", DoDirectSlash)
                );
            }
            else
            {
                return new Sequence(
                    // 1次撞牆
                    new AIJumpLeftTracingTarget(this, 2, 1, true, false, true),
                    new NPBehave.Action("DoDirectSlash", DoDirectSlash)
                );
            }
        }

        bool DoDirectSlash()
        {
            // Without a target the action fails, and the slash is not counted.
            if (tracingTarget == null)
            {
                return false;
            }

            // A 50 roll decides whether the line is spoken.
            if (DrabeVan.RandomHelper.IsPass(50))
            {
                string str = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Knight_DirectSlash);
                DoPlayMurmurProcess(str, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            // Counts toward the two slashes that trigger the shield swap.
            directSlashCount += 1;
            var attack = directSlashAct.CreateActionMethod();
            var charaTile = characterBase.locationTile;
            var tracingTile = tracingTarget.tile;
            directSlashAct.DoPrepareAction(charaTile, tracingTile, attack);

            return true;
        }
        Node DoSwordMeleeAttNode()
        {
            // 1次撞牆
            return new Sequence(
                new AIJumpLeftTracingTarget(this, 1, 0, true, false, true),
                new NPBehave.Action("DoSwordMeleeAtt", DoSwordMeleeAtt)
            );
        }


        bool DoSwordMeleeAtt()
        {
            // After levelup, a count above 1 selects the circle attack, so the first sword melee
            // after a swap stays a targeted single attack.
            playingRoundCnt += 1;
            if (isLevelup && playingRoundCnt > 1)
            {
                // 强化版范围攻击
                var meleeAction = swordCircleAttAct.CreateActionMethod();
                swordCircleAttAct.DoPrepareAction(meleeAction);
            }
            else
            {
                var meleeAction = swordAttAct.CreateActionMethod();
                var charaTile = characterBase.locationTile;
                var tracingTile = tracingTarget.tile;
                swordAttAct.DoPrepareAction(charaTile, tracingTile, meleeAction);
            }
            return true;
        }
    }
}
