/*
 * Drives the slime mother with a Selector that tries an active spawn before the two inherited
 * melee branches. The spawn guard is evaluated while the tree is built. When it passes, the mother
 * first moves away from the hero and only then prepares the spawn. Slimes find her through
 * AIShareInfo by her AIID so they can heal her.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AISlimeMotherBehaviour : AIGeneralMeleeBehaviour
    {
        /// <summary>
        /// AISlimeBehaviour looks up this ID to find the mother it returns to.
        /// </summary>
        public static string AIID = "SlimeMom";

        [SerializeField]
        public AIActionSlimeSpawn activeSpawnAct;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AISlimeMotherBehaviour.AIID;
            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            var actAM = this.meleeAction.CreateActionMethod();
            var actionMap = new AIActionMap(characterBase, characterBase.locationTile, this.movePoint, actAM);

            return new Selector(
                this.DoActiveSpawnAction(),
                this.DoMoveAndPrepareMelee(actionMap, actAM),
                this.DoTryMoveCloseAndPrepareMelee(actionMap, actAM)
            );
        }

        private Node DoActiveSpawnAction()
        {
            if (false == this.activeSpawnAct.IsDoActiveSpawnAction(this.characterBase, 0.5f))
            {
                return new AITaskFailer("No Pass Spawn");
            }

            var moveMap = new MoveMap(
                    characterBase, characterBase.locationTile,
                    this.movePoint, false);
                    
            // The retreat comes before the spawn; if the move node fails, the Sequence stops and
            // no spawn is prepared.
            return new Sequence(
                new AIMoveAwayHero(this, moveMap, 1, true, false),
                new Action("DoPrepareActiveSpawnAction", DoPrepareActiveSpawnAction)
            );
        }
        private bool DoPrepareActiveSpawnAction()
        {
            this.activeSpawnAct.DoPrepareAction();
            return true;
        }
    }
}
