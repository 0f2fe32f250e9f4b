/*
 * Defines the data for one summary row and the text-row component that displays it.
 * UITotalItemInfo is either a Text row (title, content string, coin reward) or a Bar row (title,
 * start, end and maximum values, reward), depending on which constructor built it. UITotalItem
 * shows Text rows. It reports its preferred width so the view can give all rows the same width,
 * and it plays a fade-and-slide entry, then a reward entry that reports its coins through a
 * callback.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;

namespace Survivor
{
    /// <summary>
    /// A value type, so lists hold copies, and each row keeps the info it received in SetInfo.
    /// </summary>
    public struct UITotalItemInfo
    {
        public enum UITotaalItemType
        {
            Text,
            Bar,
        }
        public UITotaalItemType type;
        public string title;
        public string content;
        /// <summary>
        /// Coins the row adds to the summary total when it plays; 0 or less means no reward is
        /// shown. For Bar rows it is the number of full bar passes.
        /// </summary>
        public int reward;

        public int srcValue;
        public int dstValue;
        public int maxValue;

        // UITotaalItemType.Text
        public UITotalItemInfo(string title, string content, int reward = 0)
        {
            // Every field is assigned, including the bar values, which stay 0 for text rows.
            this.type = UITotaalItemType.Text;
            this.title = title;
            this.content = content;
            this.reward = reward;
            
            this.srcValue = 0;
            this.dstValue = 0;
            this.maxValue = 0;
        }
        // UITotaalItemType.Bar
        public UITotalItemInfo(
            string title, int srcValue, int dstValue, int maxValue, int reward = 0)
        {
            // Content stays empty, because the bar itself displays the values.
            this.type = UITotaalItemType.Bar;
            this.title = title;
            this.content = string.Empty;
            this.reward = reward;

            this.srcValue = srcValue;
            this.dstValue = dstValue;
            this.maxValue = maxValue;
        }
    }
    public class UITotalItem : MonoBehaviour, IUITotalItem
    {
        [SerializeField] RectTransform rootRectTrans;
        [SerializeField] CanvasGroup rootCanvasGroup;
        [SerializeField] RectTransform itemRectTrans;
        [SerializeField] TextMeshProUGUI title;
        [SerializeField] TextMeshProUGUI content;
        
        [SerializeField] CanvasGroup rewardCanvasGroup;
        [SerializeField] RectTransform rewardRectTrans;
        [SerializeField] TextMeshProUGUI coinNum;

        public UITotalItemInfo info { get; private set; }
        /// <summary>
        /// Returns only a width: the preferred width of the title text plus that of the content
        /// text. The view uses the widest value across all rows to size every row.
        /// </summary>
        public Vector2 SetInfo(UITotalItemInfo info)
        {
            this.info = info;
            title.text = info.title;
            content.text = info.content;

            Vector2 textSizeDelta = Vector2.zero;
            textSizeDelta.x += title.GetPreferredValues(info.title).x;
            textSizeDelta.x += content.GetPreferredValues(info.content).x;
            return textSizeDelta;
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
        /// <summary>
        /// Kills any running reward tween before resetting it, so a tween left over from a previous
        /// run cannot fade the reward back in.
        /// </summary>
        public void HideReward()
        {
            DOTween.Kill(rewardRectTrans);
            DOTween.Kill(rewardCanvasGroup);
            rewardCanvasGroup.alpha = 0f;
            rewardRectTrans.anchoredPosition = Vector3.zero;
        }
        /// <summary>
        /// The tweens run on their own. The yieldWait enumerator alone decides how long the caller
        /// waits, which may be shorter than the animation.
        /// </summary>
        public IEnumerator PlayEnter(float duration, IEnumerator yieldWait)
        {
            DOTween.Kill(rootCanvasGroup);
            
            DOTween.Kill(itemRectTrans);
            itemRectTrans.anchoredPosition = Vector3.zero;
            // With From(false), the row starts 20 units above its resting position and slides down
            // to 0 over the duration.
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
            // A row with no reward finishes immediately and never calls the callback.
            if(info.reward <= 0)
                yield break;

            // The whole reward is reported in one call, before the "+N" label fades in.
            onPlayAddCoinEffect.Invoke(info.reward);

            coinNum.text = $"+{info.reward}"; 
            DOTween.Kill(rewardRectTrans);
            DOTween.Kill(rewardCanvasGroup);
            rewardRectTrans.anchoredPosition = Vector3.zero;
            rewardCanvasGroup.alpha = 0;
            rewardCanvasGroup.DOFade(1, duration);

            yield return yieldWait;
        }
    }
}
