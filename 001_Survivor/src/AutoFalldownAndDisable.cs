/*
 * Each time the object is enabled, it drops in from an offset while its sprite fades in, then
 * fades out and deactivates the parent object.
 */
using UnityEngine;
using TMPro;

using DG.Tweening;
using DrabeVan;
using UnityEngine.UI;

namespace Survivor
{
    public class AutoFalldownAndDisable : MonoBehaviour
    {
        [SerializeField] private Vector3 floatFrom = new Vector3(0, 0, 0);
        [SerializeField] private float duration = 0.5f;
        [SerializeField] private Ease falldownEase = Ease.InOutSine;

        [SerializeField] private float fadeInDuration = 0.1f;
        [SerializeField] private Ease fadeInEase = Ease.InOutSine;
        [SerializeField] private float fadeOutDuration = 0.1f;
        [SerializeField] private Ease fadeOutEase = Ease.InOutSine;
        [SerializeField] private GameObject parent;
        [SerializeField] private SpriteRenderer spriteRenderer;

        private Sequence sequence;

        private void RestartTween()
        {
            // Killing the previous sequence stops its OnComplete from hiding the parent partway
            // through a new run.
            if (sequence != null)
            {
                sequence.Kill();
            }
            // Position and alpha are reset on each run, so a re-enabled object starts from its
            // initial state.
            transform.localPosition = Vector3.zero;
            var c = spriteRenderer.color;
            c.a = 0;
            spriteRenderer.color = c;
            sequence = DOTween.Sequence();
            // From(true) treats floatFrom as relative, so the move starts at zero plus floatFrom
            // and ends at zero. The fade-in runs alongside the fall and the fade-out follows it,
            // so with the defaults the parent is hidden after 0.5 + 0.1 = 0.6 s.
            sequence
                .Append(transform.DOLocalMove(floatFrom, duration)
                    .From(true)
                    .SetEase(falldownEase)
                )
                .Join(spriteRenderer.DOFade(1, fadeInDuration)
                    .SetEase(fadeInEase)
                )
                .Append(spriteRenderer.DOFade(0, fadeOutDuration)
                    .SetEase(fadeOutEase)
                )
                .OnComplete(() =>
                {
                    parent.SetActive(false);
                });
        }

        private void OnEnable()
        {
            RestartTween();
        }

        private void OnDestroy()
        {

        }

        [EasyButton]
        private void Test()
        {
            RestartTween();
        }
    }
}
