/*
 * Drives a character's Animator through a single integer parameter. Each Play method records a
 * visual state, and UpdateAllAnimatorVisual turns the recorded state into the value of the Action
 * integer. The component can also swap the animator's controller for one of a serialized list by
 * index, and restore the controller captured in Awake. The state is kept in currentState, so
 * setting a state has no visible effect until UpdateAllAnimatorVisual is called.
 */
using UnityEngine;

namespace Survivor {
    public class CharacterAIAnimatoerController : MonoBehaviour, ICharacterAnimator
    {
        [SerializeField] Animator animator;
        
        /// <summary>
        /// Name of the integer parameter that the animator controllers must declare; every state
        /// change is written through it.
        /// </summary>
        private readonly string ACTION_KEY = "Action";
        
        private CharacterAnimationVisualState currentState;
        [SerializeField] private RuntimeAnimatorController[] otherAniCtrls;
        /// <summary>
        /// The controller on the animator at Awake, kept so ResumeAnimatorController can undo
        /// ChangeAnimatorController.
        /// </summary>
        private RuntimeAnimatorController rootAniCtrl;

        public void OnValidate() {
            Validate();
        }

        public void Validate() {
        }

        private void Awake() {
            rootAniCtrl = animator.runtimeAnimatorController;
        }

        /// <summary>
        /// False for a null or empty list and for any index outside 0..Length-1; for example, index
        /// 2 with two controllers is rejected.
        /// </summary>
        public bool HasAnimatorControllerIndex(int index) {
            if (otherAniCtrls == null || otherAniCtrls.Length == 0) {
                return false;
            }

            if (index < 0 || index >= otherAniCtrls.Length) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the index is rejected, the current controller stays in place and the method returns
        /// false.
        /// </summary>
        public bool ChangeAnimatorController(int index) {
            if (!HasAnimatorControllerIndex(index)) {
                return false;
            }
            animator.runtimeAnimatorController = this.otherAniCtrls[index];
            return true;
        }

        public void ResumeAnimatorController() {
            animator.runtimeAnimatorController = this.rootAniCtrl;
        }

        /// <summary>
        /// Sets Idle and writes the parameter in one step, putting the animator back on value 0.
        /// </summary>
        public void ResetAnimation() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
            UpdateAllAnimatorVisual(true);
        }

        /// <summary>
        /// Only stores the state; the Animator is not touched until UpdateAllAnimatorVisual runs.
        /// </summary>
        public void SetCharacterAnimationStatue(CharacterAnimationVisualState state) {
            this.currentState = state;
        }

        /// <summary>
        /// Does nothing if no animator is assigned. Idle and Ready share 0, Attack is 1, Hurt 2,
        /// Dead 3, Charge 4 and Special1 100; any other state falls back to 0, so an unlisted state
        /// shows as idle.
        /// </summary>
        public void UpdateAllAnimatorVisual(bool isForceUpdate = false) {
            if (animator == null) { return; }

            int animInt = 0;
            switch(this.currentState) {
                case CharacterAnimationVisualState.Idle:
                case CharacterAnimationVisualState.Ready:
                    animInt = 0;
                    break;

                case CharacterAnimationVisualState.Attack:
                    animInt = 1;
                    break;

                case CharacterAnimationVisualState.Hurt:
                    animInt = 2;
                    break;

                case CharacterAnimationVisualState.Dead:
                    animInt = 3;
                    break;
                
                case CharacterAnimationVisualState.Charge:
                    animInt = 4;
                    break;

                case CharacterAnimationVisualState.Special1:
                    animInt = 100;
                    break;
            }

            animator.SetInteger(ACTION_KEY, animInt);

        }

        public void SetUsingEquipment(
            CharacterEquipmentVisualType left, 
            CharacterEquipmentVisualType right
        ) {
        }

        public void PlayIdle() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
            UpdateAllAnimatorVisual();
        }

        public void PlayReady(CharacterAnimationActionHand actionHand) {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
            UpdateAllAnimatorVisual();
        }

        public void PlayAttack() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Attack);
            UpdateAllAnimatorVisual();
        }

        public void FinishAttack() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
            UpdateAllAnimatorVisual();
        }

        public void PlayHurt() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Hurt);
            UpdateAllAnimatorVisual();
        }

        public void PlayDead() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Dead);
            UpdateAllAnimatorVisual();
        }

        public void PlayCharge() {
            SetCharacterAnimationStatue(CharacterAnimationVisualState.Charge);
            UpdateAllAnimatorVisual();
        }
        
        /// <summary>
        /// Lets an action's visual pick any state; for example, Special1 sends 100 to the Action
        /// parameter.
        /// </summary>
        public void PlayOverrideAnimation(CharacterAnimationVisualState ani) {
            SetCharacterAnimationStatue(ani);
            UpdateAllAnimatorVisual();
        }
    }
}
