/*
 * Shows an integer value on a slider, with labels for the current and maximum values. SetBarMax
 * fixes the range starting at 0, and SetBarValue snaps the bar to a value. PlayHpBarTo animates
 * the slider and the number together, and KillHpBarTween can stop that animation.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

namespace Survivor
{
    public class UIBarView : MonoBehaviour
    {
        [SerializeField]
        private Slider slider = null;

        [SerializeField]
        private TextMeshProUGUI numTxt = null;

        [SerializeField]
        private TextMeshProUGUI maxTxt = null;

        public void SetBarMax(int max)
        {
            slider.minValue = 0;
            slider.maxValue = max;
            maxTxt.text = max.ToString();
        }

        public void SetBarValue(int value)
        {
            slider.value = value;
            numTxt.text = value.ToString();
        }

        public void KillHpBarTween()
        {
            // DOValue targets the slider and DOCounter targets the text, so both must be killed to
            // stop the whole animation.
            DOTween.Kill(slider);
            DOTween.Kill(numTxt);

        }

        public void PlayHpBarTo(int src, int dst, float duration = 1f)
        {
            // The slider snaps to src first because DOValue starts from the current value, while
            // DOCounter is given src directly.
            slider.value = src;
            slider.DOValue(dst, duration).SetEase(Ease.Linear);
            numTxt.DOCounter(src, dst, duration).SetEase(Ease.Linear);
        }

        public Vector3 GetTextEffectPos()
        {
            Vector3 pos = numTxt.transform.position;
            pos.x += 0.25f;
            pos.y -= 0.75f;
            return pos;
        }

    }
}
