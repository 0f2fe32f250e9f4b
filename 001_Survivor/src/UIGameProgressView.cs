/*
 * Drives the stage progress panel: a grid of event items arranged in rows, plus separate boss and
 * first items. Init wires the same click, enter and exit callbacks into every item, so it should
 * run before the items are used. GetEventFromRowItems maps a stage's event index back to its UI
 * item by asking the stage data for the event at each row and column position. Show and Hide fade
 * the whole panel through its canvas group, and the interactable toggles act on that same group.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
    public class UIGameProgressView : MonoBehaviour
    {
        [SerializeField] public CanvasGroup canvasGroup;
        [SerializeField] public CanvasGroup challengeCanvasGroup;
        [SerializeField] public TextMeshProUGUI challengeText;
        [SerializeField] public ObjectPool challengeFlagPool;
        [SerializeField] public List<UIGameProgressRowItem> rowItems = new List<UIGameProgressRowItem>();
        [SerializeField] public UIGameProgressEventItem bossItem;
        [SerializeField] public UIGameProgressEventItem firstItem;

        /// <summary>
        /// The boss and first items sit outside rowItems, so they are wired separately before the
        /// grid loop.
        /// </summary>
        public void Init(Action<UIGameProgressEventItem> onItemClick, Action<UIGameProgressEventItem> onItemEnter, Action<UIGameProgressEventItem> onItemExit)
        {
            bossItem.SetCallback(onItemClick, onItemEnter, onItemExit);
            firstItem.SetCallback(onItemClick, onItemEnter, onItemExit);

            for (int i = 0; i < rowItems.Count; i++)
            {
                var rowItem = rowItems[i];
                for (int j = 0; j < rowItem.eventItems.Count; j++)
                {
                    var eventItem = rowItem.eventItems[j];
                    eventItem.SetCallback(onItemClick, onItemEnter, onItemExit);
                }
            }
        }
        /// <summary>
        /// Walks the grid row by row and asks gpes for the event at (row i, column j); positions
        /// with no event are skipped. The first item whose event carries eventIndex is returned, so
        /// with two matches the earlier row wins, and null comes back when nothing matches.
        /// </summary>
        public UIGameProgressEventItem GetEventFromRowItems(GameProgressEventsOfStage gpes, int eventIndex)
        {
            for (int i = 0; i < rowItems.Count; i++)
            {
                var rowItem = rowItems[i];
                for (int j = 0; j < rowItem.eventItems.Count; j++)
                {
                    var eventItem = rowItem.eventItems[j];
                    // 比較indexes
                    var ge = gpes.GetEvent(i, j);
                    if (ge == null)
                        continue;
                    if (eventIndex == ge.eventIndex)
                    {
                        return eventItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only the items inside rowItems are freed here; bossItem and firstItem are not touched.
        /// </summary>
        public void FreeAllItems()
        {
            // 把所有的都free, 避免遺漏
            for (int i = 0; i < rowItems.Count; i++)
            {
                var rowItem = rowItems[i];
                for (int j = 0; j < rowItem.eventItems.Count; j++)
                {
                    var eventItem = rowItem.eventItems[j];
                    eventItem.Free();
                }
            }
        }

        public void Show(float duration)
        {
            canvasGroup.DOFade(1, duration);
        }

        public void Hide(float duration)
        {
            canvasGroup.DOFade(0, duration);
        }

        public void DisableInteractable()
        {
            canvasGroup.DisableInteractable();
        }

        public void EnableInteractable()
        {
            canvasGroup.EnableInteractable();
        }
    }
}
