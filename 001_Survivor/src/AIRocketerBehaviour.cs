/*
 * Runs a rocket shooter's turn. A hero target is fetched first, and if that fails the whole tree
 * fails. If the shooter is near the border with a hero within distance 1, it tries to charge.
 * Otherwise it moves to the farthest tile from which the rocket can act, or to the closest movable
 * tile, and prepares the shot.
 */
using UnityEngine;

namespace Survivor
{
    public class AIRocketerBehaviour : AIBehaviourBase
    {
        [SerializeField]
        public AIActionDirectRocket rocketShootAct;
        [SerializeField]
        public AIActionCharge chargeAction;

        protected override NPBehave.Node AIProcess()
        {
            AIActionMethod actAM = this.rocketShootAct.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actAM);

            // A Sequence root means the target fetch gates both branches below.
            NPBehave.Sequence rootSequence = new NPBehave.Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, false, false),
                new NPBehave.Selector(
                    this.DoChargeForCenter(),
                    this.DoAttackTargetAsFarthestAs(actionMap, actAM))
                );
            return rootSequence;
        }


        protected NPBehave.Node DoAttackTargetAsFarthestAs(AIActionMap actMap, AIActionMethod actAM)
        {
            NPBehave.Sequence seq = new NPBehave.Sequence(
                new NPBehave.Selector(
                    new AIMoveToFarestInteractiveTile(this, actMap),
                    new AIMoveToClosestMovableTile(this, actMap)
                ),
                new NPBehave.Action("DoPrepareShoot", () => this.DoPrepareShoot(actAM))
                );
            return seq;
        }


        protected bool DoPrepareShoot(AIActionMethod actAM)
        {
            TileUnit srcTile = this.characterBase.locationTile;
            // Uses the target set by the root's fetch or by a later fetch node.
            TileUnit dstTile = this.tracingTarget.tile;

            return this.rocketShootAct.DoPrepareAction(srcTile, dstTile, actAM);
        }

        protected NPBehave.Node DoChargeForCenter()
        {
            // All three checks run at build time; failing any of them leaves only the ranged
            // branch.
            if (!this.characterBase.locationTile.IsCloseBorder())
            {
                return new AITaskFailer("not in border");
            }

            if(!this.IsAnyHeroClose(1))
            {
                return new AITaskFailer("no hero close");
            }

            if (!this.chargeAction.IsCanPrepareCharge())
            {
                return new AITaskFailer("Can't Charge");
            }

            AIActionMethod actAM = this.chargeAction.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actAM);

            NPBehave.Sequence seq = new NPBehave.Sequence(
                new NPBehave.Action("CheckTargetCloserCenter", () => this.IsTargetCloserCenterThenMe(this.tracingTarget)),
                new AIFetchTargetFromMap(this, actionMap, GameTags.Hero),
                new AIMoveToChargeForCenter(this, actionMap, false),
                new NPBehave.Action("DoPrepareCharge", () => this.DoPrepareCharge())
                );
            return seq;
        }

        private bool DoPrepareCharge()
        {
            // Fails the charge when no target is set.
            if (this.tracingTarget == null)
            {
                return false;
            }

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;
            this.chargeAction.DoPrepareAction(srcTile, dstTile);
            return true;
        }
    }
}
