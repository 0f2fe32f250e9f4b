/*
 * Displays the summary panel: a title, pooled row objects, an exit button, a scroll area, a
 * backdrop and a coin counter. The controller calls RecycleItems and then SetItems for each run.
 * SetItems takes every row from the pool that matches its type and records it in usingItems, in
 * the order given. It then gives all rows one shared width.
 */
using System;
using System.Collections.Generic;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UITotalView : UIViewBase
    {
        [SerializeField] TextMeshProUGUI title;
        [SerializeField] ObjectPool itemPool;
        [SerializeField] ObjectPool itemBarPool;
        [SerializeField] UIButton btnExit;
        [SerializeField] public ScrollRect scrollRect;
        [SerializeField] Image backgroundImg;
        [SerializeField] public UICoinView uiCoinView;
        /// <summary>
        /// Extra width added after the widest row's text width, so that title and content do not
        /// touch.
        /// </summary>
        [SerializeField] float intervalOfItemContent 
            = 60;

        /// <summary>
        /// Public so the controller can iterate the rows in display order and use the count for
        /// auto-scrolling.
        /// </summary>
        public List<IUITotalItem> usingItems = new List<IUITotalItem>();

        /// <summary>
        /// Removes the exit callback so that a hidden view's button cannot trigger the controller
        /// again.
        /// </summary>
        public void End()
        {
            btnExit.ClearCallback();
        }
        public void ResetScrollPosition()
        {
            scrollRect.verticalNormalizedPosition = 1;
        }


        public void SetTitle(string str)
        {
            this.title.text = str;
        }
        public void SetExitBtn(string title,Action callback)
        {
            btnExit.SetText(title);
            btnExit.SetCallback(callback);
        }

        /// <summary>
        /// Must run before SetItems; otherwise usingItems keeps the previous run's rows and returns
        /// them again.
        /// </summary>
        public void RecycleItems()
        {
            usingItems.Clear();
            itemPool.RecycleAllPoolObjects();
            itemBarPool.RecycleAllPoolObjects();
        }
        public void SetItems(List<UITotalItemInfo> itemInfos)
        {
            // 刷新显示内容
            float maxTextWidth = 0;
            foreach(var info in itemInfos)
            {
                IUITotalItem item = null;
                // Text types use the text pool and Bar types use the bar pool. Any other value
                // leaves item null, and the row is skipped with a warning.
                switch(info.type)
                {
                    case UITotalItemInfo.UITotaalItemType.Text:
                        item = itemPool.GetPoolObject<UITotalItem>();
                        break;
                    case UITotalItemInfo.UITotaalItemType.Bar:
                        item = itemBarPool.GetPoolObject<UITotalItemBar>();
                        break;
                }
                if(item == null)
                {
                    Debug.LogWarning($"[{nameof(UITotalView)}] SetItems fail: " + info.title);
                    continue;
                }

                Vector2 textSizeDelta = item.SetInfo(info);
                if(textSizeDelta.x > maxTextWidth)
                {
                    maxTextWidth = textSizeDelta.x;
                }

                usingItems.Add(item);  // 录入
                // Pooled objects may come back in any order, so moving each one to the end makes
                // the layout follow the list order.
                item.transform.SetAsLastSibling(); // 更改顺序
            }
            // Every row gets the same width. For example, the widest content at 300 gives all rows
            // 360, and an empty list still adds 60 but sets no rows.
            maxTextWidth += intervalOfItemContent;

            // 设置宽度
            foreach(var item in usingItems)
            {
                item.SetWidth(maxTextWidth);
            }
        }

        public void SetScrollSensitivity(float value)
        {
            scrollRect.scrollSensitivity = value;
        }

        public void SetBackgroundAlpha(float alpha)
        {
            backgroundImg.SetAlpha(alpha);
        }

        /// <summary>
        /// Passes the duration straight to the coin view, so only whole seconds can be given here.
        /// </summary>
        public void HideCoinView(int duration)
        {
            uiCoinView.Hide(duration);
        }
        public void SetCoinNumber(int coinValue)
        {
            uiCoinView.SetIcon(CoinType.KillCoin);
            uiCoinView.SetCoinNumber(coinValue);
        }
    }
}
