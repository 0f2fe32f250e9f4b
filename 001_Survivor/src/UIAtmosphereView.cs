/*
 * Drives an announcer panel that shows a colored description and a coin-count panel, both animated
 * with DOTween. Awake hides both canvas groups and records the description and coin anchored
 * positions, and the later show calls snap back to those spots before tweening, so Awake must run
 * first. ResetUIAtmosphereView clears both texts and drops the root 150 units down, and MoveTop
 * tweens it back up to y 0. The coin panel runs through StartReadyAddCoinNumber, then
 * UpdateReadyAddCoinNumber, then StopReadyAddCoinNumber.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace Survivor
{
    public class UIAtmosphereView : MonoBehaviour
    {

        [SerializeField]
        public RectTransform rootRectTrans;

        [SerializeField]
        public CanvasGroup descCanvasGroup;

        [SerializeField]
        public RectTransform descTrans;

        [SerializeField]
        public TextMeshProUGUI atmosphereDesc;

        [SerializeField]
        public Image atmosphereDescImg;

        [SerializeField]
        public CanvasGroup readyGetCoinCanvasGroup;

        [SerializeField]
        public RectTransform readyCoinTrans;

        [SerializeField]
        public TextMeshProUGUI readyGetCoinText;


        /// <summary>
        /// Awake fills these from the editor layout, so the zero defaults matter only if a show
        /// method runs before Awake.
        /// </summary>
        private Vector2 originDescAnchoredPos = Vector3.zero;
        private Vector2 originCoinAnchoredPos = Vector3.zero;

        private void Awake()
        {
            RectTransform rectTrans = transform as RectTransform;
            rootRectTrans.anchoredPosition = Vector2.zero;
            descCanvasGroup.alpha = 0;
            readyGetCoinCanvasGroup.alpha = 0;

            originDescAnchoredPos = descTrans.anchoredPosition;
            originCoinAnchoredPos = readyCoinTrans.anchoredPosition;
        }

        public void ResetUIAtmosphereView()
        {
            descCanvasGroup.alpha = 0;
            atmosphereDesc.text = string.Empty;
            readyGetCoinCanvasGroup.alpha = 0;
            readyGetCoinText.text = string.Empty;
            rootRectTrans.anchoredPosition = new Vector2(0f, -150f);
        }


        public void MoveTop(float duration)
        {
            rootRectTrans.DOAnchorPosY(0, duration).SetEase(Ease.OutBack);
        }

        public void ShowAnnouncerDesc(string desc, float duration, Color color)
        {  
            // Kills tweens whose target is the canvas group, such as an unfinished hide fade, so
            // that fade cannot pull alpha down against the new fade-in.
            DOTween.Kill(descCanvasGroup);
            descTrans.localScale = Vector3.one;
            // The origin is restored first because From on the next call treats the current
            // position as the end point, so the text slides from y 100 down to its origin with an
            // OutBack overshoot.
            descTrans.anchoredPosition = originDescAnchoredPos;
            (descTrans.DOAnchorPosY(100f, duration).From()).SetEase(Ease.OutBack);
            descCanvasGroup.DOFade(1f, duration);

            atmosphereDesc.text = desc;
            atmosphereDescImg.color = color;
        }

        public void ShowAnnouncerDescShake(string desc, float duration, float shakeDuration, Color atmosphereColor)
        {
            DOTween.Kill(descCanvasGroup);
            descTrans.anchoredPosition = originDescAnchoredPos;
            descCanvasGroup.DOFade(1f, duration);

            atmosphereDesc.text = desc;
            atmosphereDescImg.color = atmosphereColor;
            // Shakes relative to the origin for shakeDuration with strength 50 and vibrato 30,
            // fading the shake out. The 1.4 scale below is set at once and stays until
            // ShowAnnouncerDesc resets the scale to one.
            descTrans.DOShakeAnchorPos(shakeDuration, 50f, 30, 90, false, true).SetRelative();

            float scale = 1.4f;
            descTrans.localScale = new Vector3(scale, scale, 1f);
        }

        public void HideAnnouncerDesc(float duration)
        {
            descCanvasGroup.DOFade(0f, duration);
        }
        public void UpdateReadyAddCoinNumber(int amount)
        {
            readyGetCoinText.text = amount.ToString();
        }
        public Vector3 GetReadyAddCoinNumberPos()
        {
            // This is a world-space offset: text at (2, 3, 0) gives (3.5, 2.5, 0).
            Vector3 pos = readyGetCoinText.transform.position;
            pos.x += 1.5f;
            pos.y -= 0.5f;
            return pos;
        }

        public void StartReadyAddCoinNumber(float duration)
        {
            readyCoinTrans.anchoredPosition = originCoinAnchoredPos;
            readyGetCoinCanvasGroup.DOFade(1f, duration);
            UpdateReadyAddCoinNumber(0);
        }

        public void StopReadyAddCoinNumber(float duration)
        {
            // Slides the panel to anchored y 0 while it fades out, and the next
            // StartReadyAddCoinNumber snaps it back to the recorded origin.
            readyCoinTrans.DOAnchorPosY(0f, duration);
            readyGetCoinCanvasGroup.DOFade(0f, duration);
        }


        //Test
        private void TestShowAnnouncerDesc()
        {
            ShowAnnouncerDesc("TEST", 0.5f, GameColorData.instance.MURMUR_NORMAL);
        }

        private void TestShowAnnouncerDescShake()
        {
            ShowAnnouncerDescShake("鬥技場的惡魔", 0.5f, 0.75f, GameColorData.instance.MURMUR_BAD);
        }
        private void TestHideAnnouncerDesc()
        {
            HideAnnouncerDesc(0.5f);
        }
    }
}
