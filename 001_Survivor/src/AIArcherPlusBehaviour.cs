/*
 * Extends the archer so that a reload turn reloads at once, without fetching a target or moving,
 * and then throws a trap at the current target; the two shooting branches are inherited unchanged.
 */
using System;
using UnityEngine;

using NPBehave;

using DrabeVan;

namespace Survivor
{
    public class AIArcherPlusBehaviour : AIArcherBehaviour
    {
        [SerializeField]
        private CardData trapCardData;
        [SerializeField]
        private int throwTrapLimit = 3;

        /// <summary>
        /// Counts throw nodes built so far and is never reset here.
        /// </summary>
        private int throwTrapCnt;

        protected override Node AIProcess()
        {
            AIActionMethod shootAM = shootAction.CreateActionMethod();
            AIActionMap shootAIActMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, shootAM);

            return new Selector(
                DoReloadAndThrowTrap(shootAIActMap),
            DoAttackTargetAsFarthestAs(shootAIActMap, shootAM),
            DoMoveCloseAndTryCoverShoot(shootAIActMap, shootAM)
                );
        }

        protected Node DoReloadAndThrowTrap(AIActionMap actMap)
        {
            return new Sequence(
                            new NPBehave.Action("IsDoReload", IsDoReload),
                            new NPBehave.Action("DoReload", DoReload),
                            DoThrowTrap()
                    );
        }

        private Node DoThrowTrap()
        {
            // These checks and the increment run while the tree is built, not when the node ticks.
            // With the default limit of 3, the fourth build that reaches this point with a target
            // gets a do-nothing node.
            if (throwTrapCnt >= throwTrapLimit)
            {
                return new AITaskDonothing("no trap cnt");
            }
            if (this.tracingTarget == null)
            {
                return new AITaskDonothing("no target");
            }

            throwTrapCnt++;
            TileUnit dstTile = tracingTarget.tile;

            return new AIThrowTrap(this, dstTile, 1, trapCardData);
        }
    }
}
