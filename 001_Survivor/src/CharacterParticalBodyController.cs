/*
 * Drives a character's body through particle systems instead of an animator, while still
 * implementing ICharacterAnimator. It needs a CharacterBase on the same object, cached in Awake
 * and used to show or hide the shadow. PlayIdle starts the current particle style once and shows
 * the shadow, PlayDead stops emission and hides it, and ChangeAnimatorController swaps to another
 * style by index. The `isPlaying` flag keeps repeated idle calls from restarting the effect.
 */
using UnityEngine;

namespace Survivor
{
    [RequireComponent(typeof(CharacterBase))]
    public class CharacterParticalBodyController : MonoBehaviour, ICharacterAnimator
    {
        /// <summary>
        /// Set by PlayIdle and cleared by PlayDead, so idle restarts the particles only after a
        /// death stop.
        /// </summary>
        bool isPlaying = false;
        [SerializeField]
        public ParticleSystem currentStyle;
        [SerializeField]
        private ParticleSystem[] otherStyles;

        /// <summary>
        /// Cached in Awake; the RequireComponent attribute ensures the component exists, and
        /// PlayIdle or PlayDead before Awake would find it null.
        /// </summary>
        CharacterBase rootBase;

        /// <summary>
        /// Only logs when `currentStyle` is missing; PlayIdle, PlayDead and
        /// ChangeAnimatorController would still throw on a null style.
        /// </summary>
        public void Validate()
        {
            if (currentStyle == null)
            {
                Debug.LogError("CharacterParticalBodyController fail, currentStyle is null: " + gameObject.name);
            }
        }

        private void Awake()
        {
            rootBase = GetComponent<CharacterBase>();
        }

        /// <summary>
        /// Returns false for an index out of range or a style already current; otherwise it stops
        /// the old style including its children and plays the new one, regardless of `isPlaying`.
        /// </summary>
        public bool ChangeAnimatorController(int index)
        {
            if(!HasAnimatorControllerIndex(index))
            {
                return false;
            }

            ParticleSystem targetStyle = otherStyles[index];
            if (targetStyle == currentStyle)
            {
                return false;
            }

            currentStyle.Stop(true);
            currentStyle = targetStyle;
            currentStyle.Play(true);

            return true;
        }

        public void FinishAttack()
        {
            
        }

        /// <summary>
        /// Guards against a null or empty array and any index outside 0..Length-1, e.g. with 3
        /// styles only 0, 1 and 2 pass.
        /// </summary>
        public bool HasAnimatorControllerIndex(int index)
        {
            if(otherStyles == null || otherStyles.Length == 0)
            {
                return false;
            }

            if (index < 0 || index >= otherStyles.Length)
            {
                return false;
            }

            return true;
        }

        public void PlayAttack()
        {
            
        }

        public void PlayCharge()
        {
            
        }

        public void PlayDead()
        {
            isPlaying = false;
            // StopEmitting lets particles already emitted live out their lifetime, so the body
            // fades rather than vanishing at once.
            currentStyle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            rootBase.HideShadow();
        }

        public void PlayHurt()
        {
            
        }

        /// <summary>
        /// Returns early while already playing, so repeated idle calls do not restart the particles
        /// or the shadow.
        /// </summary>
        public void PlayIdle()
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            currentStyle.Play(true);
            rootBase.ShowShadow();
        }

        public void PlayOverrideAnimation(CharacterAnimationVisualState speAni)
        {
            
        }

        public void PlayReady(CharacterAnimationActionHand actionHand)
        {
            
        }

        public void ResetAnimation()
        {
            
        }

        public void ResumeAnimatorController()
        {
            
        }

        public void SetCharacterAnimationStatue(CharacterAnimationVisualState state)
        {
            
        }

        public void SetUsingEquipment(CharacterEquipmentVisualType left, CharacterEquipmentVisualType right)
        {
            
        }

        public void UpdateAllAnimatorVisual(bool isForceUpdate = false)
        {
            
        }
    }
}
