/*
 * Drives a slime enemy by building an NPBehave Selector each AI turn. The Selector tries, in
 * order, returning to its mother, an active spawn, and the two inherited melee branches. Each
 * guard is checked while the tree is being built, so a failed check gives the Selector an
 * AITaskFailer in place of that branch. Returning has two phases. First the tree moves the slime
 * next to the mother and prepares returnMomAct. Then, when that prepared action executes, the
 * callback registered in Init checks the mother again and merges the slime's hp into hers.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AISlimeBehaviour : AIGeneralMeleeBehaviour
    {
        public static string AIID = "Slime";

        [SerializeField]
        public AIActionSlimeSpawn activeSpawnAct;

        [SerializeField]
        public AIActionPrepare returnMomAct;

        [SerializeField]
        public AIChance returnMomChance;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AISlimeBehaviour.AIID;

            // Links the prepared returnMomAct to OnDoReturnToMotherAction, which does the hp
            // transfer and the slime's death when that action executes.
            this.returnMomAct.SetExecutePrepareActionCallback(OnDoReturnToMotherAction);

            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            this.AutoFetchTracingTarget(GameTags.Hero);

            var actAM = this.meleeAction.CreateActionMethod();
            var actionMap = new AIActionMap(characterBase, characterBase.locationTile, this.movePoint, actAM);

            // Order is priority: an NPBehave Selector stops at the first child that succeeds, so
            // returning to the mother outranks spawning, and spawning outranks melee.
            return new Selector(                
                this.DoReturnToMother(),
                this.DoActiveSpawnAction(),
                this.DoMoveAndPrepareMelee(actionMap, actAM),
                this.DoTryMoveCloseAndPrepareMelee(actionMap, actAM)
            );
        }

        private Node DoActiveSpawnAction()
        {
            if (false == this.activeSpawnAct.IsDoActiveSpawnAction(this.characterBase, 2f))
            {
                return new AITaskFailer("IsDoActiveSpawnAction false");
            }

            var moveMap = new MoveMap(
                    characterBase, characterBase.locationTile,
                    this.movePoint, false);

            // The slime steps to the closest movable tile before the spawn is queued; if the move
            // node fails, the Sequence stops and no spawn is prepared.
            return new Sequence(
                new AIMoveToClosestMovableTile(this, moveMap,false),
                new Action("DoPrepareActiveSpawnAction", DoPrepareActiveSpawnAction)
            );
        }
        private bool DoPrepareActiveSpawnAction()
        {
            this.activeSpawnAct.DoPrepareAction();
            return true;
        }

        private Node DoReturnToMother()
        {
            var mother = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AISlimeMotherBehaviour.AIID);
            if (mother == null)
            {
                return new AITaskFailer("No Find Mom");
            }
            // All four guards must pass: a mother is found, she is below max hp, she is within
            // distance 2, and a chance roll fed the slime's lost-hp percent succeeds.
            if (mother.hp >= mother.GetHpMax())
            {
                return new AITaskFailer("Mom hp is full");
            }
            if (false == this.IsDestinationClose(mother, 2))
            {
                return new AITaskFailer("Mom is too far");
            }
            if (false == this.returnMomChance.IsPass(this.characterBase.GetLostHpPercent()))
            {
                return new AITaskFailer("Chance no pass");
            }

            // A circle of radius 1 around the mother makes the slime walk to a tile beside her,
            // which matches the distance-1 check made again when the action executes.
            var selectArea = new SelectArea(SelectAreaType.Circle, 1, 0);
            var moveMap = new MoveInteractiveMap(characterBase, this.movePoint, mother, selectArea );
            return new Sequence(
                new AIMoveToInteractiveTile(this, moveMap, selectArea, mother),
                new Action("DoPrepareReturnToMother", DoPrepareReturnToMother)
            );
        }
        private bool DoPrepareReturnToMother()
        {
            this.returnMomAct.DoPrepareAction();
            return true;
        }

        /// <summary>
        /// Runs when returnMomAct executes, possibly after the mother has moved or died, hence the
        /// second lookup and the tighter distance of 1. Returns null on every path.
        /// </summary>
        private CharacterExecuteResult OnDoReturnToMotherAction()
        {
            var mother = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AISlimeMotherBehaviour.AIID);
            if (mother == null)
            {
                Debug.Log("沒有母體，無法回歸");
                return null;
            }
            if (false == this.IsDestinationClose(mother, 1))
            {
                Debug.Log("和母體分開了，無法回歸");
                return null;
            }

            Debug.Log("母體回歸");

            /// Jump
            var from = this.characterBase.locationTile;
            var to = mother.locationTile;
            var actionCurve = this.osn.executeSystem.jumpCurve;
            
            // The slime offers its whole current hp to the mother; whatever AddHp returns is the
            // amount the heal effect displays.
            var returnHp = this.characterBase.hp;
            returnHp = mother.AddHp(returnHp, false);
            
            // The slime is marked dead before the visuals are queued; the body is only deactivated
            // later, inside the command list, after the jump animation.
            this.characterBase.SetDead(true);

            // Used both as the jump's duration argument and as the heal effect's delay argument,
            // so changing it keeps the two aligned.
            float interval = 0.5f;

            var visCommmands = new VisualActionsCommand(CommandWaitRate.Short);
            visCommmands.Add(this.osn.executeSystem.move.VisualJumpTo(this.characterBase, from, to, interval, 0.8f, actionCurve), 0f, CommandWaitRate.Short);
            visCommmands.Add(DrabeVan.CoroutineExtension.YieldAction(() => { this.characterBase.DisableActive(); }), 0f, CommandWaitRate.Short);
            visCommmands.Add(this.osn.executeSystem.PlayHealEffect(mother, returnHp), interval, CommandWaitRate.Long);
            this.osn.visualCommandInvoker.AddCommand(visCommmands);

            return null;
        }
    }
}
