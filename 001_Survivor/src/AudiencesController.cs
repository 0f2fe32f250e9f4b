/*
 * Drives the crowd animation from the arena atmosphere by mapping its percent, clamped to 0..1,
 * onto the animator's Lv float in 0..2, so 0.6 becomes 1.2. A positive duration tweens from the
 * animator's current Lv with DOTween, and any earlier tween is killed first so that only one runs
 * at a time. A duration of 0 or less sets the value at once.
 */
using DG.Tweening;
using UnityEngine;

namespace Survivor
{
    public class AudiencesController : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        public float currentValue;
        private const string ANIMATOR_LV_KEY = "Lv";
        readonly float maxValue = 2f;
        Tweener updateAudiencesTweener;

        public void UpdateAudiences(ArenaInfo arenaInfo, float duration = 0.25f)
        {
            float percent = arenaInfo.GetAtmospherePercent();
            UpdateAudiences(percent, duration);
        }
        public void UpdateAudiences(float atmospherePercent, float duration = 0.25f)
        {
            if (updateAudiencesTweener != null)
            {
                updateAudiencesTweener.Kill();
                updateAudiencesTweener = null;
            }
            if (atmospherePercent < 0)
            {
                atmospherePercent = 0;
            }

            if (atmospherePercent >= 1)
            {
                atmospherePercent = 1;
            }

            var insValue = maxValue * atmospherePercent;

            var currentLv = animator.GetFloat(ANIMATOR_LV_KEY);
            currentValue = insValue;

            if (duration > 0)
            {
                updateAudiencesTweener = DOVirtual.Float(currentLv, insValue, duration, OnUpdatePlayAudiences);
            }
            else
            {
                OnUpdatePlayAudiences(insValue);
            }
        }

        void OnUpdatePlayAudiences(float value)
        {
            animator.SetFloat(ANIMATOR_LV_KEY, value);
        }
    }
}
