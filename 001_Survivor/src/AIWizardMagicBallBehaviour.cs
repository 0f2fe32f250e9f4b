/*
 * Runs a magic ball whose only behaviour is to show a hint when the wizard has selected it. It
 * reads the wizard's public selectedMagicBalls, so the hint reflects whatever selection the wizard
 * holds when this tree is built.
 */
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIWizardMagicBallBehaviour : AIBehaviourBase
    {
        public static string AIID = "MagicBall";

        [SerializeField]
        public AIActionHint hintSelectedAct;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AIWizardMagicBallBehaviour.AIID;
            base.Init(characterBase, outsideNeeded);
        }

        protected override Node AIProcess()
        {
            return this.DoShowBeSelectedByWizard();
        }

        private Node DoShowBeSelectedByWizard()
        {
            // Any failed check skips the hint: no wizard from AIShareInfo, no AIWizardBehaviour on
            // it, the wizard is stunned, or this ball is not in its selection.
            var wizard = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AIWizardBehaviour.AIID);
            if (wizard == null)
            {
                return new AITaskFailer("No Find Wizard");
            }

            var wizardBeha = wizard.GetComponent<AIWizardBehaviour>();
            if (wizardBeha == null)
            {
                Debug.LogWarning("Wizard has no beha");
                return new AITaskFailer("Wizard has no beha");
            }

            if (wizardBeha.characterBase.IsStun())
            {
                return new AITaskFailer("No wizard is sturned");
            }

            if (wizardBeha.selectedMagicBalls == null || false == wizardBeha.selectedMagicBalls.Contains(this.characterBase))
            {
                return new AITaskFailer("No be selected by wizard");
            }

            // Prepares the hint; the returned node does nothing further.
            this.hintSelectedAct.DoPrepareAction();
            return new AITaskDonothing("DoShowBeSelectedByWizard");
        }        
    }
}
