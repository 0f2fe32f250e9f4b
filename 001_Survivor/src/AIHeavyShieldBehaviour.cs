/*
 * Drives a melee enemy with a shield: after taking a Hero target from its camp, a selector tries,
 * in order, restoring block when none is left, charging toward the center, and the two inherited
 * melee approaches. Every branch is rebuilt each time AIProcess runs. Guard checks such as the
 * block value and charge availability are therefore read while the tree is built, and a failing
 * guard replaces its branch with an AITaskFailer instead of the action.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIHeavyShieldBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        public AIActionAddBlockStrong addBlockStrAct;

        [SerializeField]
        public AIActionCharge chargeAction;

        protected override Node AIProcess()
        {
            // One melee action method is shared by the action map and both melee fallbacks, so all
            // of them plan around the same attack.
            var meleeActioc = this.meleeAction.CreateActionMethod();

            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, meleeActioc);
            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero),

                new Selector(
                DoPrepareAddDefend(actMap), // 補Block
                DoChargeForCenter(), // 往中心位移
                DoMoveAndPrepareMelee(actMap, meleeActioc),
                DoTryMoveCloseAndPrepareMelee(actMap, meleeActioc)
                )
            );
        }

        protected Node DoPrepareAddDefend(AIActionMap actMap)
        {
            // Any positive block skips the refill; at zero or below, the strong-block action is
            // prepared.
            if (this.characterBase.blockValue > 0)
            {
                return new AITaskFailer("Still have block");
            }
            return new Sequence(
              new Action("DoPrepareAddDef", () => DoPrepareAddDef())
            );
        }

        protected bool DoPrepareAddDef()
        {
            this.addBlockStrAct.DoPrepareAction();
            return true;
        }

        protected Node DoChargeForCenter()
        {
            if (chargeAction.IsCanPrepareCharge() == false)
            {
                return new AITaskFailer("Can't Charge");
            }

            // The charge gets its own action map, so target fetching and movement are planned
            // around the charge rather than the melee attack.
            var actM = chargeAction.CreateActionMethod();
            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actM);
            return new Sequence(
                new Action("CheckTargetCloserCenter", () => IsTargetCloserCenterThenMe(tracingTarget)),
                new AIFetchTargetFromMap(this, actMap, GameTags.Hero),
                new AIMoveToChargeForCenter(this, actMap, false),
                new Action("DoPrepareCharge", () => DoPrepareCharge())
                );
        }

        private bool DoPrepareCharge()
        {
            if (this.tracingTarget == null)
            {
                // The target is read at execution time, after the sequence's fetch step; with no
                // target the step reports false and no charge is prepared.
                return false;
            }
            var myTile = characterBase.locationTile;
            var targetTile = tracingTarget.tile;
            this.chargeAction.DoPrepareAction(myTile, targetTile);
            return true;
        }
    }
}
