/*
 * Runs a spider egg that hatches once. The first tree built prepares a spawn of one or two
 * creatures, and every later turn does nothing. When the prepared spawn executes, the egg switches
 * to its second animator controller to show it has hatched. ValidateUnitTest logs an error if
 * either animator index is missing from the CharacterAIAnimatoerController.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AISpiderEggBehaviour : AIBehaviourBase
    {
        public static string AIID = "SpiderEgg";

        [SerializeField]
        public AIActionSpawn spawnAction;

        /// <summary>
        /// These are indices into the CharacterAIAnimatoerController; index 1 is swapped in when
        /// the spawn action executes.
        /// </summary>
        private readonly int generalAnimatorIndex = 0;
        private readonly int spawnedAnimatorIndex = 1;

        private bool hasSpawned = false;

        public override void ValidateUnitTest()
        {
            var aniCtrl = this.GetComponent<CharacterAIAnimatoerController>();
            if (false == aniCtrl.HasAnimatorControllerIndex(this.generalAnimatorIndex))
            {
                Debug.LogError("AISpiderEggBehaviour fail, no generalAnimatorIndex");
            }

            if (false == aniCtrl.HasAnimatorControllerIndex(this.spawnedAnimatorIndex))
            {
                Debug.LogError("AISpiderEggBehaviour fail, no spawnedAnimatorIndex");
            }

            base.ValidateUnitTest();
        }

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AISpiderEggBehaviour.AIID;
            base.Init(characterBase, outsideNeeded);
        }

        public override CharacterExecuteResult ExecutePrepareAttack()
        {
            // Only the spawn action changes the look; any other prepared action executes unchanged
            // through the base.
            if (this.IsPrepareAction(this.spawnAction))
            {
                characterBase.ChangeAnimatorController(this.spawnedAnimatorIndex);
                Debug.Log("DoSpawnAct");
            }
            
            return base.ExecutePrepareAttack();
        }

        protected override Node AIProcess()
        {
            return new Selector(
                this.DoSpawnNode(),
                new AITaskDonothing("Do nothing")
            );
        }

        private Node DoSpawnNode()
        {
            if (this.hasSpawned)
                return new AITaskFailer("has spawned");

            // The flag is set and the spawn prepared while the tree is being built, not when a
            // node runs, so both happen on the first AIProcess call.
            this.hasSpawned = true;

            int amount = 1;
            // There is a 30 percent chance of two spawns; otherwise one.
            if (DrabeVan.RandomHelper.IsPass(30))
            {
                amount = 2;
            }

            this.spawnAction.DoPrepareAction(amount);
            return new AITaskDonothing("Do nothing");
        }
    }
}
