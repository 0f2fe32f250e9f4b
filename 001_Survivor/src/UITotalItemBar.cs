/*
 * Shows a Bar-type summary row using a UIBarView instead of a content string. Its entry animation
 * is the same as the text row's. Its reward animation fills the bar several times: it goes from
 * srcValue up to maxValue, then from 0 to maxValue once per reward coin, and finally from 0 to
 * dstValue. Each full fill reports one coin through the callback.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;

namespace Survivor
{
    public class UITotalItemBar : MonoBehaviour, IUITotalItem
    {
        [SerializeField] RectTransform rootRectTrans;
        [SerializeField] CanvasGroup rootCanvasGroup;
        [SerializeField] RectTransform itemRectTrans;
        [SerializeField] TextMeshProUGUI title;
        [SerializeField] UIBarView content;
        [SerializeField] CanvasGroup rewardCanvasGroup;
        [SerializeField] RectTransform rewardRectTrans;
        [SerializeField] TextMeshProUGUI coinNum;

        public UITotalItemInfo info { get; private set; }
        /// <summary>
        /// The bar is set up at srcValue with no tween running, and the width counts the bar's
        /// fixed size instead of a text measurement.
        /// </summary>
        public Vector2 SetInfo(UITotalItemInfo info)
        {
            this.info = info;
            title.text = info.title;

            content.KillHpBarTween();
            content.SetBarMax(info.maxValue);
            content.SetBarValue(info.srcValue);

            Vector2 result = Vector2.zero;
            result.x += title.GetPreferredValues(info.title).x;
            result.x += (content.transform as RectTransform).sizeDelta.x;
            return result;
        }
        public void SetWidth(float width)
        {
            Vector2 rootSizeDelta = rootRectTrans.sizeDelta;
            rootSizeDelta.x = width;
            rootRectTrans.sizeDelta = rootSizeDelta;
        }

        public void Hide()
        {
            DOTween.Kill(rootCanvasGroup);
            rootCanvasGroup.alpha = 0f;
        }
        public void HideReward()
        {
            DOTween.Kill(rewardRectTrans);
            DOTween.Kill(rewardCanvasGroup);
            rewardCanvasGroup.alpha = 0f;
            rewardRectTrans.anchoredPosition = Vector3.zero;
        }
        public IEnumerator PlayEnter(float duration, IEnumerator yieldWait)
        {
            DOTween.Kill(rootCanvasGroup);
            
            DOTween.Kill(itemRectTrans);
            itemRectTrans.anchoredPosition = Vector3.zero;
            itemRectTrans
                .DOAnchorPosY(20, duration)
                .From(false);

            rootCanvasGroup.alpha = 0f;
            rootCanvasGroup.DOFade(1f, duration);

            yield return yieldWait; // 当前条目的动画同意
        }
        public IEnumerator PlayRewardEnter(float duration, 
            Action<int> onPlayAddCoinEffect, IEnumerator yieldWait)
        {
            // One pass per reward coin plus a final partial pass. For example, srcValue 7,
            // dstValue 3, maxValue 10 and reward 2 play 7→10, 0→10, then 0→3.
            int playTime = info.reward + 1;
            for(int i = 0; i < playTime; i++)
            {
                int startValue = 0;
                // Only the first pass starts at srcValue; every later pass starts from an empty
                // bar.
                if(i == 0)
                {
                    startValue = info.srcValue;
                }
                else
                {
                    startValue = 0;
                }
                int endValue = info.dstValue;
                // Only the last pass stops at dstValue; every earlier pass fills the bar to
                // maxValue. With reward 0, the single pass goes straight from srcValue to
                // dstValue.
                if(i == (playTime - 1))
                {
                    endValue = info.dstValue;
                }
                else
                {
                    endValue = info.maxValue;
                }

                float barPlayTime = 0.75f;
                content.PlayHpBarTo(startValue, endValue, barPlayTime);
                yield return new WaitForSeconds(barPlayTime);

                // The final partial pass ends the coroutine before any coin is reported.
                if(i == (playTime - 1))
                    yield break;

                // Each full pass adds exactly one coin, and the label shows the running count (+1,
                // +2, …) rather than the total.
                onPlayAddCoinEffect.Invoke(1);
                coinNum.text = $"+{i+1}";

                DOTween.Kill(rewardRectTrans);
                DOTween.Kill(rewardCanvasGroup);
                rewardRectTrans.anchoredPosition = Vector3.zero;
                rewardCanvasGroup.alpha = 0;
                rewardCanvasGroup.DOFade(1, duration);
                yield return yieldWait;
            }
        }
    }
}
