/*
 * A melee enemy whose tree handles the struggling state first and then falls back to the general
 * melee branches. Its DoPrepareMeleeAttack override chooses between the struggle action and a
 * melee attack.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIDogBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        public AIActionStruggle struggleAct;

        protected override Node AIProcess()
        {
            var actAM = meleeAction.CreateActionMethod();
            var actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            return new Selector(
               DoInStruggling(actAM),
               DoMoveAndPrepareMelee(actMap, actAM),
               DoTryMoveCloseAndPrepareMelee(actMap, actAM)
           );
        }

        protected Node DoInStruggling(AIActionMethod actAM)
        {
            return new Sequence(
               new Action("IsStruggling", IsStruggling),
               new Action("DoPrepareMeleeAttack", () =>
               {
                   DoPrepareMeleeAttack(actAM);
               })
            );
        }

        protected bool IsStruggling()
        {
            return characterBase.IsStruggling();
        }


        /// <summary>
        /// Chooses by struggling state: when not struggling, the struggle action is prepared; while
        /// struggling, melee is prepared. DoInStruggling only runs while struggling, so through
        /// that branch this always prepares melee.
        /// </summary>
        protected override bool DoPrepareMeleeAttack(AIActionMethod actAM)
        {
            // 被定住，重新掙脫
            if (!IsStruggling())
            {
                struggleAct.DoPrepareAction();
            }
            else
            {
                meleeAction.DoPrepareAction(actAM);
            }
            return true;
        }
    }
}
