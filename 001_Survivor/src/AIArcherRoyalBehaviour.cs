/*
 * Runs a stronger archer whose Selector tries four branches in order: reload then parabola split,
 * a chance-gated rocket, a normal shot, and a move-and-split fallback. The hero target is fetched
 * up front so the split helpers can read tracingTarget.tile. isNeedReload is raised after a
 * prepared shot or rocket. Unlike the base archer, the reload branch goes on to prepare a split,
 * so a reload turn still attacks. Each branch builds its own action method and map from the tile
 * the archer stands on at build time.
 */
using System;
using UnityEngine;

using NPBehave;

using DrabeVan;

namespace Survivor
{
    public class AIArcherRoyalBehaviour : AIArcherBehaviour
    {
        [SerializeField]
        public AIActionParabola paraSplitAct;
        [SerializeField]
        public AIActionDirectRocket rocketAct;

        /// <summary>
        /// Rolled with the character's lost-HP percent each time the tree is built.
        /// </summary>
        [SerializeField]
        private AIChance rocketChance = new AIChance();

        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            // A prepared rocket also requires a reload, not only the plain shot.
            if (this.IsPrepareAction(shootAction) || this.IsPrepareAction(rocketAct))
            {
                isNeedReload = true;
            }

            return base.ExecutePrepareAttack();
        }

        protected override Node AIProcess()
        {
            AutoFetchTracingTarget(GameTags.Hero);

            return new Selector(
                DoReloadAndParaSplit(),
                DoRocketShoot(),
                DoGeneralShoot(),
                DoMoveFarestAndParabolaSplit()
                );
        }

        protected Node DoReloadAndParaSplit()
        {
            AIActionMethod splitAM = paraSplitAct.CreateActionMethod();
            AIActionMap paraAIActMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, splitAM);

            return new Sequence(
                            new NPBehave.Action("IsDoReload", IsDoReload),
                            new Selector(
                                new Sequence(
                                    new AIFetchTargetFromMap(this, paraAIActMap, PriorityOfFetch.Closest, GameTags.Hero),
                                    new NPBehave.Action("DoReload", DoReload)
                                ),
                                new Sequence(
                                    new AIMoveToClosestMovableTile(this, paraAIActMap, false),
                                    new NPBehave.Action("DoReload", DoReload)
                            )),
                            new NPBehave.Action("DoPrepareParabolaSplit", DoPrepareParabolaSplit)
            );
        }
       

        /// <summary>
        /// Relies on tracingTarget being set, either by the fetch earlier in the same Sequence or
        /// by AutoFetchTracingTarget in AIProcess.
        /// </summary>
        private bool DoPrepareParabolaSplit()
        {
            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;
            return paraSplitAct.DoPrepareAction(srcTile, dstTile, false);
        }
        protected Node DoRocketShoot()
        {
            // A failed roll puts a failing task in place of the branch, so the Selector falls
            // through to DoGeneralShoot.
            if (!this.rocketChance.IsPass(this.characterBase.GetLostHpPercent()))
            {
                return new AITaskFailer("DoRocketShoot is no Pass");
            }
            AIActionMethod rocketAM = rocketAct.CreateActionMethod();
            AIActionMap rocketAIActMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, rocketAM);

            // Takes the nearest hero the rocket can reach, moves to the farthest tile still in
            // range, and fires. The lambda discards the result of DoPrepareAction, so this Action
            // succeeds once it runs.
            return new Sequence(
                    new AIFetchTargetFromMap(this, rocketAIActMap, PriorityOfFetch.Closest, GameTags.Hero),
                    new AIMoveToFarestInteractiveTile(this, rocketAIActMap, false),
                    new NPBehave.Action("DoRocketShoot", () =>
                    {
                        TileUnit srcTile = this.characterBase.locationTile;
                        TileUnit dstTile = this.tracingTarget.tile;
                        rocketAct.DoPrepareAction(srcTile, dstTile, rocketAM);
                    })
                );
        }
        protected Node DoGeneralShoot()
        {
            AIActionMethod shootAM = shootAction.CreateActionMethod();
            AIActionMap shootAIActMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, shootAM);

            // Same shape as the rocket branch but uses shootAction, so it runs whenever the rocket
            // roll fails or the rocket finds no hero.
            return new Sequence(
                    new AIFetchTargetFromMap(this, shootAIActMap, PriorityOfFetch.Closest, GameTags.Hero),
                    new AIMoveToFarestInteractiveTile(this, shootAIActMap, false),
                    new NPBehave.Action("DoGeneralShoot", () =>
                    {
                        TileUnit srcTile = this.characterBase.locationTile;
                        TileUnit dstTile = this.tracingTarget.tile;
                        shootAction.DoPrepareAction(srcTile, dstTile, shootAM);
                    })
                );
        }
        protected Node DoMoveFarestAndParabolaSplit()
        {
            AIActionMethod splitAM = paraSplitAct.CreateActionMethod();
            AIActionMap paraAIActMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, splitAM);

            // Reached when the earlier branches fail. It tries the farthest interactive tile for
            // the split, falls back to simply closing in, and prepares the split after either
            // move.
            return new Sequence(
                    new Selector(
                        new AIMoveToFarestInteractiveTile(this, paraAIActMap, false),
                        new AIMoveToClosestMovableTile(this, paraAIActMap, false)),
                    new NPBehave.Action("DoPrepareParabolaSplit", DoPrepareParabolaSplit)
                );
        }
    }
}
