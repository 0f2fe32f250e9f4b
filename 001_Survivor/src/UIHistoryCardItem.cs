/*
 * A card entry in a history list that shows a label in a given color with optional up and down
 * counts, and reports pointer enter and exit to callbacks set through Init along with its index.
 * Both keyword position methods return a point half a unit right and up from the item's world
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

namespace Survivor
{
    public class UIHistoryCardItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] TextMeshProUGUI numUp;
        [SerializeField] TextMeshProUGUI numDown;

        public int index;
        Action<UIHistoryCardItem> onPointEnter;
        Action<UIHistoryCardItem> onPointerExit;

        public void Init(int index, Action<UIHistoryCardItem> onPointEnter, Action<UIHistoryCardItem> onPointerExit)
        {
            this.index = index;
            this.onPointEnter = onPointEnter;
            this.onPointerExit = onPointerExit;
        }

        /// <summary>
        /// Before Init the callbacks are null, and the null-conditional call then does nothing.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            onPointEnter?.Invoke(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke(this);
        }

        public void SetView(string cardStr, Color color)
        {
            text.text = cardStr;
            text.color = color;
        }

        /// <summary>
        /// A count of zero or less leaves that label as it was instead of hiding it, so counts from
        /// an earlier call stay visible unless HideNum runs.
        /// </summary>
        public void SetNum(int numUp, int numDown)
        {
            if (numUp > 0)
            {
                this.numUp.enabled = true;
                this.numUp.text = numUp.ToString();
            }
            if (numDown > 0)
            {
                this.numDown.enabled = true;
                this.numDown.text = numDown.ToString();
            }
        }

        public void HideNum()
        {
            numUp.enabled = false;
            numDown.enabled = false;
        }

        public Vector3 GetKeywordPos()
        {
            var pos = this.transform.position;
            pos.x += 0.5f;
            pos.y += 0.5f;
            return pos;
        }

        public Vector3 GetKeywordNegaPos()
        {
            var pos = this.transform.position;
            pos.x += 0.5f;
            pos.y += 0.5f;
            return pos;
        }
    }
}
