/*
 * Runs a piker's turn as one NPBehave sequence. It fetches a hero target, then moves to the
 * farthest tile from which the pike can act. If that fails it moves to any such tile, and failing
 * that to the closest movable tile. It then prepares the pike at the target's tile. The root
 * selector holds only this one branch.
 */
using UnityEngine;

namespace Survivor
{
    public class AIPikerBehaviour : AIBehaviourBase
    {
        [SerializeField]
        public AIActionDirectPike pikeAction;

        protected override NPBehave.Node AIProcess()
        {
            // The planning map uses an action method created with true, while the actual thrust in
            // DoPreparePikeAct uses one created with false.
            AIActionMethod actAM = this.pikeAction.CreateActionMethod(true);

            AIActionMap actMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actAM);

            NPBehave.Selector rootSelector = new NPBehave.Selector(
                this.DoMoveCloseAndPreparePike(actMap));
            return rootSelector;
        }

        protected NPBehave.Node DoMoveCloseAndPreparePike(AIActionMap actMap)
        {
            NPBehave.Sequence seq = new NPBehave.Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, true, false),
                new NPBehave.Selector(
                    new AIMoveToFarestInteractiveTile(this, actMap),
                    new AIMoveToInteractiveTile(this, actMap),
                    new AIMoveToClosestMovableTile(this, actMap)
                    ),
                new NPBehave.Action("DoPreparePikeAct", () => this.DoPreparePikeAct())
                );

            return seq;
        }

        private bool DoPreparePikeAct()
        {
            // Fails the action when no target has been set.
            if (this.tracingTarget == null) { return false; }

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;

            AIActionMethod actAM = this.pikeAction.CreateActionMethod(false);

            this.pikeAction.DoPrepareAction(srcTile, dstTile, actAM);
            return true;
        }
    }
}
