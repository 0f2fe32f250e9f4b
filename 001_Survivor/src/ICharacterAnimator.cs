/*
 * Animation contract for a character: set a visual state or play single animations, set the
 * equipment shown in each hand, and switch the animator controller by index and back again.
 */
namespace Survivor
{
    public interface ICharacterAnimator
    {
        void Validate();
        void ResetAnimation();
        void UpdateAllAnimatorVisual(bool isForceUpdate = false);

        void SetCharacterAnimationStatue(CharacterAnimationVisualState state);

        void SetUsingEquipment(CharacterEquipmentVisualType left, CharacterEquipmentVisualType right);
        void PlayIdle();
        void PlayReady(CharacterAnimationActionHand actionHand);
        void PlayAttack();
        void PlayHurt();
        void FinishAttack();
        void PlayDead();

        void PlayCharge();
        void PlayOverrideAnimation(CharacterAnimationVisualState speAni);
        
        bool HasAnimatorControllerIndex(int index);
        bool ChangeAnimatorController(int index);
        void ResumeAnimatorController();
    }
}
