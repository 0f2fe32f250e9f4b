/*
 * Runs a blocking swordsman that slashes with a sector attack and grows stronger in steps. A
 * power-up is queued when a hit breaks its block or its HP drops below nextLevelupHp; the next
 * tree then jumps toward the centre, powers up and slashes. Each power-up raises plusCnt up to
 * five, widens the sector once, adds strength below the cap, resets the block and re-arms the HP
 * threshold. Sector attacks counted in ExecutePrepareAttack force a rest after two, once at least
 * one power-up has happened. Otherwise the unit closes in and slashes.
 */
using NPBehave;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    [MultiScriptIntegrationTest(
        "攻 - 增, Struggle.2, 踏入壓制格 未實作, 格擋, 會回復對方強攻Buff - JumpLeftAndPowerUp,PowerUp",
        "攻 - 增, 守, 炎, Struggle.2, 爪, 毒?, 爪, 暈.1, 休息, 增炎, 炎, 爪",
        5
    )]
    public class AIBigSwordBehaviour : AIBehaviourBase
    {
        [Header("基本格檔值")]
        [SerializeField] int defPlusAmount = 5;
        [SerializeField] int defendGeneral = 30;
        [SerializeField] int amountFlagOfPerPlus = 5;
        [SerializeField] protected float defBlockDR;

        [Header("增強被動")]
        [SerializeField] CharacterFlagData addStrengthCharaFlag;

        int plusCnt;
        int plusMax = 5;

        int attackRadius = 1;
        int attackRadiusMax = 2;

        bool isGotoPowerup = false;

        int doAttackCount = 0;
        int doAttackCountMax = 2;

        [Header("橫砍技能")]
        [SerializeField] public AIActionSectorAttack sectorAction;

        [Header("力竭技能")]
        [SerializeField] public AIActionPrepare restByContinueAttack;

        [SerializeField] int nextLevelupHpLimit;
        [SerializeField] int nextLevelupHp;

        /// <summary>
        /// Block comes from difficulty: defendGeneral plus difficultyLv times defBlockDR, rounded,
        /// never below 0. With defBlockDR 5 at level 2 this is 30 + 10 = 40; with defBlockDR -4 at
        /// level 10 it is 30 - 40 = -10, clamped to 0.
        /// </summary>
        int GetBlockValueBy(int difficultyLv)
        {
            var drPoint = Mathf.RoundToInt(difficultyLv * this.defBlockDR);
            return Mathf.Max(0, this.defendGeneral + drPoint);
        }

        /// <summary>
        /// Clears the existing block before adding, so the result replaces it. Each power-up level
        /// adds defPlusAmount on top.
        /// </summary>
        int ResetDefendValue()
        {
            characterBase.ClearBlockValue();
            var blockValue = GetBlockValueBy(this.osn.difficultyLv) + plusCnt * defPlusAmount;
            characterBase.AddBlockValue(blockValue);
            return blockValue;
        }

        public override void ValidateUnitTest()
        {
            base.ValidateUnitTest();
        }

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            isGotoPowerup = false;
            doAttackCount = 0;

            // The HP step between power-ups is a quarter of max HP. For example, max 200 gives 50,
            // so starting at 200 HP the first threshold is 150. At 140 HP a power-up is queued,
            // and afterwards the next threshold becomes 90.
            nextLevelupHpLimit = Mathf.RoundToInt(characterBase.GetHpMax() * 0.25f);

            ResetNextLevelupHp(characterBase.hp);


            base.Init(characterBase, outsideNeeded);
        }

        void ResetNextLevelupHp(int curretnHp)
        {
            // Clamped at 0. Because AIProcess checks hp < nextLevelupHp, a threshold of 0 means
            // only a broken block can queue the next power-up.
            nextLevelupHp = curretnHp - nextLevelupHpLimit;
            if (nextLevelupHp <= 0)
            {
                nextLevelupHp = 0;
            }
            Debug.Log("AIBigSword, Next Leveup Hp: " + this.nextLevelupHp);
        }

        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            base.OnUnderAttack(underAttInfo, seq);

            // 打破防禦 強化
            if (underAttInfo.isBeBrokenBlock)
            {
                isGotoPowerup = true;
            }
        }


        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            // Counts only prepared sector attacks, and is checked before base so the counted
            // action is the one about to execute.
            if (this.IsPrepareAction(this.sectorAction))
            {
                doAttackCount++;
            }
            return base.ExecutePrepareAttack();
        }


        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);

            var actMethod = sectorAction.CreateActionMethod();
            var actMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                actMethod
            );

            if (characterBase.hp < nextLevelupHp)
            {
                isGotoPowerup = true;
            }

            return new Selector(
                DoJumpLeftAndPowerUp(),//levelUp
                new Action("DoRestForContinueAtt", DoRestForContinueAtt),
                DoMoveCloseAndSlash(actMap)
            );
        }

        Node DoJumpLeftAndPowerUp()
        {
            // 判定
            //  Next Round Will Be HP Lower Gate
            //      - 自動進行powerup
            if (this.isGotoPowerup == false) return new AITaskFailer("No need to Jump");

            // Do
            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero),
                new AIJumpToCenterOrNeighbor(this),
                new Action("DoPowerUp", this.DoPowerUp),
                new Action("DoMeleeAttack", this.DoMeleeAttack)
            );
        }

        /// <summary>
        /// Wrapped in an Action, so returning false lets the Selector fall through to the slash. A
        /// rest needs at least one power-up and doAttackCount at doAttackCountMax (2), and
        /// resetting the count starts the next cycle.
        /// </summary>
        bool DoRestForContinueAtt()
        {
            // 沒有提昇活動
            if (plusCnt <= 0) return false;
            // 沒有局數超過
            if (doAttackCount < doAttackCountMax) return false;

            var txt = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.BigSword_Rest);
            DoPlayMurmurProcess(txt, GameColorData.instance.CHARACTER_MUMUR_NORMAL, 0.5f);

            doAttackCount = 0;
            restByContinueAttack.DoPrepareAction();

            return true;
        }

        /// <summary>
        /// Tries AIMoveToInteractiveTile first and, if that fails, AIMoveToClosestMovableTile, so
        /// the slash step still runs after the fallback move.
        /// </summary>
        Node DoMoveCloseAndSlash(AIActionMap actMap)
        {
            return new Sequence(
                // 找到最近的英雄
                new AIFetchTargetFromCamp(this, GameTags.Hero, isReFetch: true),
                // 逐步step進closeTile zeroput進攻
                new Selector(
                    // 直接或找能去的地方走
                    new AIMoveToInteractiveTile(this, actMap),
                    // valiad有可能是沒能走的地方 就直接走
                    new AIMoveToClosestMovableTile(this, actMap)
                ),
                // 直接橫砍攻擊
                new Action("DoMeleeAttack", this.DoMeleeAttack)
            );
        }

        void DoPowerUp()
        {
            // 確認可強化
            //      - 預計施展結束的下回合會是 沒被壓制的血量
            //      - 移動對定位
            //      - 進行強化
            isGotoPowerup = false;
            doAttackCount = 0;
            // isFirstPlus marks the first power-up, which alone plays the murmur below.
            var isFirstPlus = plusCnt <= 0;
            plusCnt++;
            // The fifth power-up leaves plusCnt at 5, so the strength flag below is skipped. Later
            // power-ups keep plusCnt at 5.
            if (plusCnt >= plusMax)
            {
                plusCnt = plusMax;
            }
            var processT = 0.5f;

            // Add AttackRadius
            if (attackRadius < attackRadiusMax)
            {
                // attackRadius starts at 1 and the max is 2, so only the first power-up widens the
                // sector.
                attackRadius++;
                if (attackRadius >= attackRadiusMax)
                {
                    attackRadius = attackRadiusMax;
                }
                sectorAction.SetAttackRadius(attackRadius);

                var process = string.Format(
                    StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddRadius), 1
                );
                visualActsCmd.Add(
                    PlayAddCharaFlag(this.characterBase, process, processT),
                    processT, CommandWaitRate.Long);
            }

            // powerup
            if (plusCnt < plusMax)
            {
                DoPlayAddCharaFlag(this.visualActsCmd, this.addStrengthCharaFlag, this.amountFlagOfPerPlus, 0.5f);
            }

            // Add Block
            characterBase.ClearBlockValue();
            // Same formula as ResetDefendValue. For example, 40 from difficulty plus plusCnt 2 × 5
            // gives 50. A total of zero skips both the block and its visual.
            var blockValue = GetBlockValueBy(this.osn.difficultyLv) + plusCnt * defPlusAmount;
            if (blockValue > 0)
            {
                characterBase.AddBlockValue(blockValue);
                visualActsCmd.Add(osn.executeSystem.PlayAddBlock(this.characterBase, blockValue, processT), processT, CommandWaitRate.Long);
            }

            // Trigger Narrator
            if (isFirstPlus)
            {
                var murmur = StringDB_CharacterMurmur.instance.GetLocString(StringDB_CharacterMurmur_Keys.BigSword_Powerup);
                DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }
            // Re-arms the HP threshold from the current HP, a quarter of max HP below it.
            ResetNextLevelupHp(this.characterBase.hp);
        }

        protected void DoMeleeAttack()
        {
            if (tracingTarget == null)
            {
                Debug.LogWarning("[AIBigSwordBeha] DoMeleeAttack fail, no tracingTarget");
                return;
            }

            var startTile = this.characterBase.locationTile;
            var endTile = this.tracingTarget.tile;
            var actMethod = this.sectorAction.CreateActionMethod();

            this.sectorAction.DoPrepareAction(startTile, endTile, actMethod);
        }
    }   
}
