/*
 * Drives a melee unit that hunts heroes through an NPBehave tree that AIProcess rebuilds on each
 * decision. A Selector tries a one-time power-up, a charge toward the centre, a circle attack and
 * a plain melee attack in that order, and keeps the first that succeeds. Guard checks run while
 * the tree is built, so a failed guard becomes an AITaskFailer leaf. The power-up prepares an
 * action whose callback, registered in Init, sets isPowerup, and that flag also unlocks the circle
 * attack. The circle attack reads and writes an AIShareInfo temp value so such units do not all
 * use it in the same phase.
 */
using UnityEngine;
using NPBehave;
using DrabeVan;
using DG.Tweening;
using Sequence = NPBehave.Sequence;

namespace Survivor
{
    /// <summary>
    /// 狂戰士
    /// </summary>
    public class AIBerserkerBehaviour : AIGeneralMeleeBehaviour
    {
        [Header("沖鋒行為")]
        [SerializeField] AIActionCharge chargeAction;

        [Header("增強被動")] 
        [SerializeField] AIActionPrepare preparePowerUpAct;
        [SerializeField] AddableCharacterFlagData berserkerFlagData;
        [SerializeField] AddableCharacterFlagData autoHealFlagData;
        /// <summary>
        /// GetHpPercent is compared with &gt;, so at the default 0.5 a unit with exactly half its
        /// HP still qualifies for the power-up, while one with 51 of 100 does not.
        /// </summary>
        [SerializeField] float powerUpHpPercent = 0.5f;


        [Header("大回旋攻擊")]
        [SerializeField] AIActionCircleAttack circleAttAct;

        /// <summary>
        /// Set only in OnPowerUp. It blocks another power-up and opens the circle attack before
        /// round six.
        /// </summary>
        bool isPowerup = false;
        bool isUsedCircleAtt = false;


        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // Cleared so a re-initialised unit can power up again.
            isPowerup = false;
            this.preparePowerUpAct.SetExecutePrepareActionCallback(this.OnPowerUp);
            base.Init(characterBase, outsideNeeded);
        }

        /// <summary>
        /// When RandomHelper.IsPass(20) passes, an angry murmur is appended to the hit sequence as
        /// a callback. It shows when the sequence reaches it, ahead of the steps the base class
        /// appends.
        /// </summary>
        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            // 隨機逆轉語
            if (DrabeVan.RandomHelper.IsPass(20))
            {
                seq.AppendCallback(() =>
                {
                    var txt = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Berserket_UnderAtt);
                    DoPlayMurmurOnUnderAttack(txt, GameColorData.instance.CHARACTER_MUMUR_ANGERY);
                });
            }

            // base
            base.OnUnderAttack(underAttInfo, seq);
        }

        /// <summary>
        /// Registered in Init as preparePowerUpAct's execute callback. Both flag visuals go into
        /// one short-wait command, and null is returned as the result.
        /// </summary>
        CharacterExecuteResult OnPowerUp()
        {
            Debug.Log("狂戰士強化");
            isPowerup = true;
            var visCmd = new VisualActionsCommand(CommandWaitRate.Short);
            DoPlayAddCharaFlag(visCmd, this.berserkerFlagData.flagData, this.berserkerFlagData.amount, 0.5f);
            DoPlayAddCharaFlag(visCmd, this.autoHealFlagData.flagData, this.autoHealFlagData.amount, 0.5f);
            this.osn.visualCommandInvoker.AddCommand(visCmd);
            return null;
        }

        protected override Node AIProcess()
        {
            // Runs first because DoChargeForCenter reads tracingTarget while the tree is built.
            AutoFetchTracingTarget(GameTags.Hero);

            return new Selector(
                DoPreparePowerUp(),
                this.DoChargeForCenter(),
                this.DoCircleAttNode(),
                DoMeleeAttNode()
            );
        }

        /// <summary>
        /// 當前條件是否可以使用 - 轉圈圈技能
        /// </summary>
        bool CanUseCircleAtt()
        {
            // 判斷是否第六回合以後
            if (AIShareInfo.instance.roundCnt >= 6) return true;
            // 是否已強化
            if (isPowerup) return true;
            return false;
        }

        /// <summary>
        /// 轉圈圈技能
        /// </summary>
        Node DoCircleAttNode()
        {
            if (this.CanUseCircleAtt() == false) return new AITaskFailer("not ready to use");
            // 判斷附近是否有人
            if (!IsAnyHeroClose(3)) return new AITaskFailer("too far");
            // 是否本階段已由人使用過
            if (AIShareInfo.instance.GetTempInt(BERSERKER_CIRCLE_ATT) != 0) return new AITaskFailer("has someone use");

            // 是否該回合要使用
            isUsedCircleAtt = !isUsedCircleAtt;
            // isUsedCircleAtt starts false. The first eligible build flips it to true and fails
            // here, and the second flips it back and proceeds, so only every second eligible build
            // claims the shared key and attacks.
            if (isUsedCircleAtt) return new AITaskFailer("not ready to use");

            // Do
            AIShareInfo.instance.SetTempInt(BERSERKER_CIRCLE_ATT, 1);

            MoveMap actMap = new MoveMap(this.characterBase, this.characterBase.locationTile, this.movePoint, isSkipCharacterStatus: false);

            return new Sequence(
                new AIMoveToClosestMovableTile(this, actMap),
                new Action("DoCircleAttack", DoCircleAttack)
            );
        }

        /// <summary>
        /// 轉圈圈技能 - 要執行的Action
        /// </summary>
        bool DoCircleAttack()
        {
            var actMethod = circleAttAct.CreateActionMethod();
            circleAttAct.DoPrepareAction(actMethod);

            return true;
        }


        /// <summary>
        /// 沖回場中
        /// </summary>
        protected Node DoChargeForCenter()
        {
            // 要前進到中心點
            if (this.IsTargetCloserCenterThenMe(tracingTarget) == false) return new AITaskFailer("No need to Charge back center");
            // 判斷可否Charge
            if (this.chargeAction.IsCanPrepareCharge() == false) return new AITaskFailer("Can't Charge");
            // 尚未發現可攻擊目標
            if (tracingTarget == null) return new AITaskFailer("No tracingTarget");
            // 判斷附近是否有人
            if (IsAnyHeroClose(1) == true) return new AITaskFailer("is close hero no charge");

            // Do
            var actMethod = chargeAction.CreateActionMethod();
            var actMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                actMethod
            );

            return new Sequence(
                new AIMoveToChargeForCenter(this, actMap, false),
                new Action("DoPrepareCharge", DoPrepareCharge)
            );
        }

        /// <summary>
        /// Reads the target's tile when the leaf runs, after the move step, rather than when the
        /// tree was built.
        /// </summary>
        bool DoPrepareCharge()
        {
            var startTile = this.characterBase.locationTile;
            var endTile = tracingTarget.tile;

            chargeAction.DoPrepareAction(startTile, endTile);
            return true;
        }

        Node DoPreparePowerUp()
        {
            if (isPowerup) return new AITaskFailer("is Powerup done");
            if (this.characterBase.GetHpPercent() > this.powerUpHpPercent) return new AITaskFailer("No need to powerup");

            return new Sequence(
                // 跳開後進行強化
                new AIJumpLeftTracingTarget(
                    this, 2, 1, true, false, true
                ),
                new Action("DoPowerUp", DoPowerUp)
            );
        }

        void DoPowerUp()
        {
            if (RandomHelper.IsPass(50))
            {
                var txt = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Berserket_Powerup);
                DoPlayMurmurProcess(txt, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            // Only prepares the action; isPowerup turns true when OnPowerUp runs as its callback.
            preparePowerUpAct.DoPrepareAction();
        }

        /// <summary>
        /// 攻擊
        /// </summary>
        Node DoMeleeAttNode()
        {
            var actMethod = meleeAction.CreateActionMethod();

            var actMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                actMethod
            );

            return new Sequence(
                new AIMoveToClosestMovableTile(this, actMap, isSkipDangerousTile: true),
                new Action("DoPrepareMeleeAttack", ()=> DoPrepareMeleeAttack(actMethod))
            );
        }

        /// <summary>
        /// Key in AIShareInfo's temp ints. Any non-zero value means a unit has already claimed the
        /// circle attack this phase.
        /// </summary>
        static string BERSERKER_CIRCLE_ATT = "BerserkerCircleAtt";
    }
}
