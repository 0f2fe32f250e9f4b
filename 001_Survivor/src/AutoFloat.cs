/*
 * Moves the object back and forth forever between its starting local position and floatTo, using
 * one Yoyo tween that restarts on enable and pauses on disable.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using DrabeVan;
using UnityEngine.UI;

namespace Survivor
{
    public class AutoFloat : MonoBehaviour
    {
        [SerializeField] private Vector3 floatTo = new Vector3(1, 0, 0);
        [SerializeField] private float duration = 0.5f;
        [SerializeField] private Ease ease = Ease.InOutSine;

        private Tweener tweener;

        void Start()
        {
            CreateTweener();
        }

        private void CreateTweener()
        {
            tweener = transform.DOLocalMove(floatTo, duration)
                .SetEase(ease)
                .SetLoops(-1, LoopType.Yoyo);
        }

        private void OnEnable()
        {
            tweener.Restart();
        }

        private void OnDisable()
        {
            tweener.Pause();
        }

        private void OnDestroy()
        {

        }

        [EasyButton]
        private void Test()
        {
            tweener.Kill();
            // Rebuilds the tween so inspector changes to floatTo, duration or ease take effect.
            CreateTweener();
        }
    }
}
