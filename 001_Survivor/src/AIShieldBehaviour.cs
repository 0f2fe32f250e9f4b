/*
 * Runs a shield bearer's turn. After fetching a hero target, it raises its block if addBlockAct
 * allows it, first moving to the farthest movable tile. Otherwise it falls back to the inherited
 * melee moves.
 */
using UnityEngine;

namespace Survivor
{
    public class AIShieldBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField]
        public AIActionAddBlock addBlockAct;

        protected override NPBehave.Node AIProcess()
        {
            AIActionMethod actionMethod = this.meleeAction.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actionMethod);

            NPBehave.Sequence seq = new NPBehave.Sequence(
                new AIFetchTargetFromCamp(this, GameTags.Hero, false, false),
                new NPBehave.Selector(
                    this.DoPrepareAddDefend(actionMap),
                    this.DoMoveAndPrepareMelee(actionMap, actionMethod),
                    this.DoTryMoveCloseAndPrepareMelee(actionMap, actionMethod))
                );
            return seq;
        }

        
        protected NPBehave.Node DoPrepareAddDefend(AIActionMap actMap)
        {
            // The permission check comes first, so no move is made when adding block is not
            // allowed. The block is prepared only after the move succeeds.
            return new NPBehave.Sequence(
                new NPBehave.Action("IsDoPrepareAddDef", () => this.IsDoPrepareAddDef()),
                new AIMoveToFarestMovableTile(this, actMap),
                new NPBehave.Action("DoPrepareAddDef", () => this.DoPrepareAddDef()));
        }
        
        protected bool IsDoPrepareAddDef()
        {
            return this.addBlockAct.IsDoPrepareAddDef();
        }

       
        protected bool DoPrepareAddDef()
        {
            this.addBlockAct.DoPrepareAction();
            return true;
        }
    }
}
