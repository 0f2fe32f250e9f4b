/*
 * Each time the object is enabled, the icon sprite moves by the floatTo offset while fading from
 * opaque to clear over the same duration, then this GameObject is deactivated.
 */
using UnityEngine;
using TMPro;

using DG.Tweening;
using DrabeVan;
using UnityEngine.UI;

namespace Survivor
{
    public class AutoFloatAndDisable : MonoBehaviour
    {
        [SerializeField] public Vector3 floatTo = new Vector3(0,0,0);
        [SerializeField] public float duration = 0.5f;
        [SerializeField] private Ease floatEase = Ease.OutExpo;
        [SerializeField] private Ease fadeEase = Ease.InExpo;
        [SerializeField] private SpriteRenderer icon;

        private Vector3 originLocalPos = Vector3.zero;
        private Sequence sequence;

        private void Awake()
        {
            // The object's own local position is captured once here, and the icon transform is put
            // back to it at the start of every run.
            originLocalPos = transform.localPosition;
        }

        public void SetIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        private void RestartTween()
        {
            if (sequence != null)
            {
                // Killing the running sequence stops its OnComplete from deactivating the object
                // during a restart.
                sequence.Kill();
            }
            Transform t = icon.transform;
            t.localPosition = originLocalPos;
            var c = icon.color;
            c.a = 1;
            icon.color = c;
            sequence = DOTween.Sequence();
            // SetRelative makes floatTo an offset from the reset position rather than a target
            // point. Move and fade share the same duration, so the icon is fully clear when it
            // arrives and the object switches off.
            sequence
                .Append(t.DOLocalMove(floatTo, duration)
                    .SetRelative()
                    .SetEase(floatEase)
                )
                .Join(icon.DOFade(0, duration)
                    .SetEase(fadeEase)
                )
                .OnComplete(() =>
                {
                    this.gameObject.SetActive(false);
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
