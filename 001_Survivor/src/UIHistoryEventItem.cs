/*
 * A pooled icon for one saved progress event. It keeps the event, sets its icon and size from the
 * event type, and shows the chosen option number. Pointer enter and exit are passed to callbacks
 * that the history controller sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using TMPro;
using UnityEngine.EventSystems;


namespace Survivor
{
    public class UIHistoryEventItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] public SpriteAtlas iconAtlas;
        [SerializeField] public RectTransform rootRectTras;
        [SerializeField] public Image icon;
        [SerializeField] public TextMeshProUGUI text;
        
        private Action<UIHistoryEventItem> onPointEnter;
        private Action<UIHistoryEventItem> onPointerExit;
        public SavedGameProgressEvent info;

        public void SetInfo(SavedGameProgressEvent gameEvent)
        {
            info = gameEvent;
        }
        
        /// <summary>
        /// The sprite is found by the enum member's name, so atlas sprite names must match
        /// GameProgressEventType names. Boss icons get a wider root.
        /// </summary>
        public void SetImage(GameProgressEventType gameProgressEvent)
        {
            icon.sprite = iconAtlas.GetSprite(gameProgressEvent.ToString());

            if (gameProgressEvent == GameProgressEventType.Boss)
            {
                rootRectTras.sizeDelta = new Vector2(109.6154f, 50);
            }
            else
            {
                rootRectTras.sizeDelta = new Vector2(50, 50);
            }
        }

        /// <summary>
        /// Zero or negative values hide the label; the controller passes -1 for events without a
        /// numbered choice.
        /// </summary>
        public void SetSelectIdx(int selectIdx)
        {
            if (selectIdx <= 0)
            {
                this.text.enabled = false;
            }
            else
            {
                this.text.enabled = true;
                this.text.text = selectIdx.ToString();
            }
        }
        
        public void SetCallbacks(Action<UIHistoryEventItem> onPointEnter, Action<UIHistoryEventItem> onPointerExit)
        {
            this.onPointEnter = onPointEnter;
            this.onPointerExit = onPointerExit;
        }

        /// <summary>
        /// Does nothing until SetCallbacks has given it a handler.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointEnter == null)
            {
                return;
            }
            onPointEnter(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit == null)
            {
                return;
            }
            onPointerExit(this);
        }
        
        /// <summary>
        /// Adds half a unit to x and y of the world position; the controller uses it as the tooltip
        /// anchor.
        /// </summary>
        public Vector3 GetKeywordPos()
        {
            var retPos = transform.position;
            retPos.x += 0.5f;
            retPos.y += 0.5f;
            return retPos;
        }
    }
}
