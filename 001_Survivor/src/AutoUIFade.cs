using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// Fades the image from fadeFrom to fadeTo each time it is enabled, then deactivates the
    /// object.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class AutoUIFade : MonoBehaviour
    {
        #region Private Fields

        [SerializeField] private Image ui;

        [SerializeField] private float fadeFrom;
        [SerializeField] private float fadeTo = 1;
        [SerializeField] private float duration = 0.5f;

        [SerializeField] private Ease ease = Ease.InQuart;

        private Color originColor = Color.red;

        private bool restarting;

        #endregion

        #region Private Methods

        private void Awake()
        {
            // Keeps the authored RGB so later enables only change alpha.
            this.originColor = ui.color;
        }

        private void OnEnable()
        {
            // Stops any fade still running on this image before a new one starts.
            this.restarting = true;
            DOTween.Kill(ui);
            this.restarting = false;
            this.originColor.a = fadeFrom;
            ui.color = originColor;
            // OnKill runs when the tween completes as well as when it is killed early, so the
            // object hides either way, except when OnEnable itself replaces the old fade.
            ui.DOFade(fadeTo, duration).SetEase(ease).OnKill(() =>
            {
                if (!this.restarting)
                {
                    this.gameObject.SetActive(false);
                }
            });
        }

        #endregion
    }
}
