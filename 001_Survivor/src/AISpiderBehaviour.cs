/*
 * Drives a spider that tracks the hero. While it is struggling, it always prepares an attack in
 * place; otherwise it uses the inherited move-and-melee branches. Its attack choice is a coin flip
 * between the struggle action and the ordinary melee action.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AISpiderBehaviour : AIGeneralMeleeBehaviour
    {
        public static string AIID = "Spider";

        [SerializeField]
        public AIActionStruggle struggleAct;
        
        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AISpiderBehaviour.AIID;
            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            this.AutoFetchTracingTarget(GameTags.Hero);

            var actAM = this.meleeAction.CreateActionMethod();
            var actionMap = new AIActionMap(characterBase, characterBase.locationTile, this.movePoint, actAM);

            return new Selector(
                this.DoInStruggling(actAM),
                this.DoMoveAndPrepareMelee(actionMap, actAM),
                this.DoTryMoveCloseAndPrepareMelee(actionMap, actAM)
            );
        }

        protected Node DoInStruggling(AIActionMethod actAM)
        {
            // IsStruggling returns a bool, so the Sequence fails when the spider is not
            // struggling. The lambda returns nothing, so NPBehave's Action always reports success
            // for it.
            return new Sequence(
                new NPBehave.Action("IsStruggling", this.IsStruggling),
                new NPBehave.Action("DoPrepareMeleeAttack", () => { this.DoPrepareMeleeAttack(actAM); } )
            );
        }

        protected bool IsStruggling()
        {
            return this.characterBase.IsStruggling();
        }

        protected override bool DoPrepareMeleeAttack(AIActionMethod actAM)
        {
            // There is a 50 percent chance to prepare the struggle action instead of a melee hit.
            // The method returns true either way, so the calling Action succeeds.
            if (DrabeVan.RandomHelper.IsPass(50))
            {
                this.struggleAct.DoPrepareAction();
            }
            else
            {
                this.meleeAction.DoPrepareAction(actAM);
            }

            return true;
        }
    }
}
