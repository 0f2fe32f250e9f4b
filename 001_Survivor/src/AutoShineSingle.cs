/*
 * Pulses the alpha of this object's Image (on the UI layer) or SpriteRenderer (any other layer)
 * back and forth while the component is enabled. OnEnable builds one endless DOTween sequence from
 * GetTweener plus an optional pause. OnDisable kills that sequence and clears the field, so the
 * next enable builds a fresh one.
 */
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class AutoShineSingle : MonoBehaviour
    {
        #region Private Fields

        [SerializeField] private float fadeFrom = 1;
        [SerializeField] private float fadeTo = 0.5f;
        [SerializeField] private float duration = 0.3f;

        [SerializeField] private Ease ease = Ease.InOutSine;

        [SerializeField] private float interval = 0;

        #endregion

        #region Private Methods

        private Sequence sequence;

        private void OnEnable()
        {
            // A sequence that is still held is kept, so a second one is never stacked on top of
            // it.
            if (sequence != null)
            {
                return;
            }

            this.sequence = DOTween.Sequence();

            sequence.Append(GetTweener());

            if (this.interval > 0)
            {
                sequence.AppendInterval(this.interval);
            }

            // Because the interval comes after the fade, both pauses fall at the fadeTo end. The
            // forward pass plays the fade and then the pause, and the yoyo pass plays the pause
            // and then the fade back.
            sequence.SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDisable()
        {
            if(this.sequence == null)
            {
                return;
            }

            this.sequence.Kill();
            this.sequence = null;
        }

        private Tweener GetTweener()
        {
            // The alpha is forced to fadeFrom before the tween is made, so each new sequence
            // starts from that value.
            if (gameObject.layer == LayerMask.NameToLayer("UI"))
            {
                var image = GetComponent<Image>();
                var color = image.color;
                color.a = fadeFrom;
                image.color = color;
                return image.DOFade(fadeTo, duration).SetEase(ease);
            }
            else
            {
                var sprite = GetComponent<SpriteRenderer>();
                var color = sprite.color;
                color.a = fadeFrom;
                sprite.color = color;
                return sprite.DOFade(fadeTo, duration).SetEase(ease);
            }
        }

        #endregion
    }
}
