/*
 * Animates one pooled combo number. Play resets the item and fades it in, slides it from fromPos
 * to its resting position, punches and shakes the number, and puts it above its siblings. Free
 * fades it out and deactivates it in OnKill, which DOTween also calls when an auto-killed tween
 * completes.
 */
using UnityEngine;

namespace Survivor
{
    using DG.Tweening;
    using TMPro;
    using UnityEngine.UI;

    public class UIComboNumberItem : MonoBehaviour
    {
        [SerializeField] private CanvasGroup rootCanvasGroup;
        [SerializeField] private RectTransform rootTrans, numObjTrans;
        [SerializeField] private UIImageNumber comboNum;
        private Vector2 originPos = Vector2.zero;
        [SerializeField] private Vector2 fromPos = Vector2.zero;

        #region Property&Controll

        private Tweener fadeTweener;

        #endregion

        #region Process Function
        private void Awake()
        {
            // The position laid out in the prefab is the resting point that each Play returns to.
            originPos = rootTrans.anchoredPosition;
        }
        #endregion

        public void Play(int num)
        {
            // Killing a pending fade-out fires its OnKill, which deactivates the item and clears
            // fadeTweener; the SetActive(true) below makes it visible again.
            if (fadeTweener != null)
            {
                fadeTweener.Kill();
                fadeTweener = null;
            }
            
            rootCanvasGroup.alpha = 0;
            // SetUpdate(true) runs the tween on unscaled time, so it plays even when
            // Time.timeScale is 0.
            rootCanvasGroup.DOFade(1, 0.15f).SetUpdate(true);
            rootTrans.anchoredPosition = originPos;
            // From() makes fromPos the start of the slide and originPos its end.
            rootTrans.DOAnchorPos(fromPos, 0.25f).From().SetUpdate(true);
            numObjTrans.localScale = Vector3.one;
            numObjTrans.DOPunchScale(new Vector3(2, 2, 1), 0.25f, 10, 1f).SetUpdate(true);
            numObjTrans.anchoredPosition = originPos;
            numObjTrans.DOShakeAnchorPos(0.6f, 25f, 20, 90, false, true).SetUpdate(true);
            comboNum.SetNum(num, false);
            comboNum.SetAnchorRight();
            comboNum.Show();
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }
        
        public void Free(float duration = 0.5f)
        {
            // A fade-out already running is left alone, so repeated Free calls do not restart it.
            if (fadeTweener != null) return;
            fadeTweener = rootCanvasGroup.DOFade(0, duration).OnKill(() =>
            {
                gameObject.SetActive(false);
                fadeTweener = null;
            });
        }
    }
}
