/*
 * Drives a pooled list of selectable text items, along with a title and a close area.
 * SetSelectorItems takes one UISelectorItem from itemPool for each title, gives it its list
 * position as its index and the shared click callback, and records it in usingItems.
 * FreeUsingItems clears those indexes and callbacks and empties the record, while RecycleAllItems
 * hands the objects back to the pool. The two release calls touch different state, so a full reset
 * needs both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DrabeVan;
using TMPro;
using Sirenix.OdinInspector;

namespace Survivor
{
    public class UISelectorView : UIViewBase
    {
        /// <summary>
        /// Assigns rather than adds, so a second Init replaces the earlier exit handler on
        /// closePanel.
        /// </summary>
        public void Init(EventTriggerListener.PointerDelegate onExitClick)
        {
            EventTriggerListener.Get(closePanel).onPointerClick = onExitClick;
        }

        public void SetTitle(string str)
        {
            title.text = str;
        }

        [SerializeField] GameObject closePanel;
        [SerializeField] TextMeshProUGUI title;

        #region pool item

        public void RecycleAllItems()
        {
            itemPool.RecycleAllPoolObjects();
        }

        /// <summary>
        /// 使用物件池產生項目
        /// </summary>
        public void SetSelectorItems(List<string> itemTitles, UISelectorItem.OnItemClick onItemClick)
        {
            // Items are appended to usingItems, so calling this again without FreeUsingItems keeps
            // the earlier entries as well; an empty list adds nothing.
            for (int i = 0; i < itemTitles.Count; i++)
            {
                int index = i;
                string str = itemTitles[i];
                UISelectorItem selectorItem = itemPool.GetPoolObject<UISelectorItem>();
                selectorItem.SetTitle(str);
                selectorItem.SetIndex(index);
                selectorItem.SetCallback(onItemClick);
                // Every item handed out here starts with its cover image hidden, whatever state it
                // was pooled in.
                selectorItem.coverImg.enabled = false;

                usingItems.Add(selectorItem);
            }
        }

        public void FreeUsingItems()
        {
            foreach (var item in usingItems)
            {
                // -1 marks an item as holding no list position, and the null callback drops the
                // shared click handler from a released item.
                item.SetIndex(-1);
                item.SetCallback(null);
            }

            usingItems.Clear();
        }

        #endregion

        [SerializeField] ObjectPool itemPool;
        List<UISelectorItem> usingItems = new List<UISelectorItem>();

        #region other funcs

        [SerializeField] public ScrollRect scrollRect;

        public void SetScrollSensitivity(float value)
        {
            scrollRect.scrollSensitivity = value;
        }

        #endregion
    }
}
