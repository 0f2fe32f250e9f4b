/*
 * Runs a two-phase bomb thrower. While the prepare action is not ready, the unit moves away from
 * heroes and prepares. Once ready, it fetches a hero and moves to the farthest tile the parabola
 * can reach from, or failing that the closest movable tile. It then resets the ready state and
 * throws at the target's tile.
 */
using NPBehave;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    [MultiScriptIntegrationTest(
        "跳跳繩",
        "跳跳繩",
        5
    )]
    public class AIBombFrogBehaviour : AIBehaviourBase
    {
        [Header("Shoot Method")]
        [SerializeField] public AIActionPrepare prepareShootAct;
        [SerializeField] public AIActionParabola shootAction;

        protected override Node AIProcess()
        {
            AIActionMethod actAM = shootAction.CreateActionMethod();
            AIActionMap actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            return new Selector(
                DoPrepareBomb(actMap),
                DoThrowBomb(actMap)
            );
        }

        protected Node DoPrepareBomb(AIActionMap actMap)
        {
            // After preparing, this branch fails while isReady holds, handing control to the throw
            // branch. DoThrowBombAction resets the ready state.
            if (this.prepareShootAct.isReady) return new AITaskFailer("Is Ready, no need to prepare");

            return new Sequence(
                new AIMoveAwayHero(this, actMap, 1),
                new Action ("DoPrepareBombAction", this.DoPrepareBombAction)
            );
        }

        protected bool DoPrepareBombAction()
        {
            this.prepareShootAct.DoPrepareAction();
            return true;
        }

        protected Node DoThrowBomb(AIActionMap actMap)
        {
            return new Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero),
                new Selector(
                    // 有穩穩投上照常投
                    new AIMoveToFarestInteractiveTile(this, actMap, false),
                    // 就算沒投上也照常投
                    new AIMoveToClosestMovableTile(this, actMap, false)
                ),
                new Action("DoThrowBombAction", this.DoThrowBombAction)
            );
        }

        protected bool DoThrowBombAction()
        {
            // Without a target the throw fails before the ready state is reset, so the bomb stays
            // ready for the next decision.
            if (this.tracingTarget == null) return false;

            // Ready done
            this.prepareShootAct.ResetReady();

            // Start Throw
            var startTile = this.characterBase.locationTile;
            var endTile = this.tracingTarget.tile;

            return this.shootAction.DoPrepareAction(startTile, endTile);
        }
    }
}
