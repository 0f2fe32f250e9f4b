/*
 * Runs a blocker enemy's turn as a three-way selector: rebuild block when it is gone, add strong
 * block on alternate builds, otherwise step to the closest movable tile and prepare a circle
 * attack. A Hero tracing target is fetched before the tree is built. The isNeedAddBlockAct flag
 * carries state from one AIProcess call to the next.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIHugeBlockerBehaviour : AIBehaviourBase
    {

        [SerializeField]
        public AIActionCircleAttack circleAttack;

        [SerializeField]
        public AIActionAddBlockStrong addBlockStrongAct;

        [SerializeField]
        public AIActionAddBlockStrong resetBlockAct;
        [SerializeField] public int blockAmountLimit = 100;

        /// <summary>
        /// Toggled while the tree is built and cleared when a reset executes, so the add-block
        /// branch is offered on at most every other build.
        /// </summary>
        private bool isNeedAddBlockAct;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            isNeedAddBlockAct = false;
            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);
            return new Selector(
                DoResetBlockNode(),
                DoAddBlockNode(),
                DoCircleAttackNode()
                );
        }

        private Node DoResetBlockNode()
        {
            if (characterBase.blockValue > 0)
            {
                return new AITaskFailer("No need reset block");
            }
            return new Sequence(
                new Action("DoResetBlock", () => DoResetBlock())
                );
        }

        private bool DoResetBlock()
        {
            isNeedAddBlockAct = false;
            resetBlockAct.DoPrepareAction();
            return true;
        }

        private Node DoAddBlockNode()
        {
            // Trace from a false flag: the first build sets it true and fails this branch; the
            // next build sees true, sets it false and returns the add-block sequence. The toggle
            // happens even on builds where the reset branch is chosen, and a reset that executes
            // clears the flag, restarting the two-step cycle.
            if (!isNeedAddBlockAct)
            {
                isNeedAddBlockAct = true;
                return new AITaskFailer("No need add");
            }
            isNeedAddBlockAct = false;
            return new Sequence(
                new Action("DoAddBlock", () => DoAddBlock())
                );
        }

        private bool DoAddBlock()
        {
            // The cap leaves room for one more add: with limit 100 and addBlockValue 30, a block
            // of 70 or more skips. A skip still returns true, so the step counts as done.
            if (characterBase.blockValue >= (blockAmountLimit - this.addBlockStrongAct.addBlockValue))
            {
                Debug.LogFormat("DoAddBlock Skip, current[{0}] >= limit[{1}]", characterBase.blockValue, blockAmountLimit - this.addBlockStrongAct.addBlockValue);
                return true;
            }
            addBlockStrongAct.DoPrepareAction();
            return true;
        }

        private Node DoCircleAttackNode()
        {
            var moveMap = new MoveMap(characterBase, characterBase.locationTile, movePoint);
            return new Sequence(
                new AIMoveToClosestMovableTile(this, moveMap),
                new Action("DoCircleAttack", () => DoCircleAttack())
                );
        }
        private bool DoCircleAttack()
        {
            // A fresh action method is created at execution time and passed straight to the
            // prepare call.
            var circleActMethod = circleAttack.CreateActionMethod();
            circleAttack.DoPrepareAction(circleActMethod);
            return true;
        }
    }
}
