/*
 * A melee enemy that can retreat and sing. Its tree tries singing first, then the inherited melee
 * branches. Executing a song sets a rest flag, and on the next run of the tree that flag makes the
 * first Selector child succeed once, so nothing is prepared that turn.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIDissenterBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        public AIActionSingingTo singingAction;

        bool isRestRound;

        /// <summary>
        /// Singing stops being chosen after this many successes.
        /// </summary>
        int successMax = 2;

        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            if (IsPrepareAction(singingAction))
            {
                isRestRound = true;
            }
            return base.ExecutePrepareAttack();
        }

        protected override Node AIProcess()
        {
            var actAM = meleeAction.CreateActionMethod();
            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            return new Selector(
               new Action("IsDoRestRound", IsDoRestRound),
               DoEscapeAndSinging(actMap),
               DoMoveAndPrepareMelee(actMap, actAM),
               DoTryMoveCloseAndPrepareMelee(actMap, actAM)
           );
        }

        private bool IsDoRestRound()
        {
            if (isRestRound)
            {
                isRestRound = false;
                // Clears the flag and succeeds, which ends the Selector with no action prepared.
                return true;
            }
            return false;
        }


        private Node DoEscapeAndSinging(AIActionMap actMap)
        {
            return new Sequence(
                new Action("IsDoSinging", IsDoSinging),
                new AIFetchTargetFromCamp(this, GameTags.Hero, false, false),
                new AIMoveToFarestMovableTile(this, actMap, false),
                new Action("DoSinging", DoSinging)
            );
        }

        private bool IsDoSinging()
        {
            // Example: at 40% HP singing is skipped; at 50% or more it is allowed while successCnt
            // is 0 or 1.
            if(characterBase.GetHpPercent() < 0.5f)
            {
                return false;
            }
            return singingAction.successCnt < successMax;
        }

        private bool DoSinging()
        {
            singingAction.DoPrepareAction(characterBase);
            return true;
        }

    }
}
