/*
 * One clickable option on the rest, meditation or store choice screen. It holds its sub-event
 * type, shows a matching sprite and label, and forwards button clicks and pointer enter and exit
 * to callbacks set by the view. The click callback receives the sub-event type, while enter and
 * exit pass the item itself so the listener can read its tooltip anchors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.EventSystems;
using TMPro;

namespace Survivor
{
    public class UISelectGPEItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private SpriteAtlas imgAtlas;
        [SerializeField] private Image img;
        [SerializeField] private TextMeshProUGUI desc;
        [SerializeField] private UIButton uiBtn;
        [SerializeField] private Image borderLight;        
        /// <summary>
        /// The world positions of these two anchors are passed to the keyword tooltip on hover.
        /// </summary>
        [SerializeField] public RectTransform keywordPos;
        [SerializeField] public RectTransform keywordNegaPos;

        public GameProgressSubEventType subEventMode;
    
        private System.Action<GameProgressSubEventType> onClick;
        private System.Action<UISelectGPEItem> onEnter;
        private System.Action<UISelectGPEItem> onExit;

        /// <summary>
        /// The button is wired once in Awake, but the handlers arrive later through SetCallback, so
        /// a click before that is ignored by the null check in OnBtnClick.
        /// </summary>
        private void Awake()
        {
            this.uiBtn.SetCallback(OnBtnClick);
        }

        public void SetSubMode(GameProgressSubEventType subEventMode)
        {
            this.subEventMode = subEventMode;
        }

        public void SetCallback(System.Action<GameProgressSubEventType> onClick, System.Action<UISelectGPEItem> onEnter, System.Action<UISelectGPEItem> onExit)
        {
            this.onClick = onClick;
            this.onEnter = onEnter;
            this.onExit = onExit;
        }

        public void SetDesc(string desc)
        {
            this.desc.text = desc;
        }

        /// <summary>
        /// Looks up the sprite by the enum member's name, so each sub-event needs an atlas sprite
        /// with exactly that name; None leaves the current sprite in place.
        /// </summary>
        public void SetImage(GameProgressSubEventType subEventMode)
        {
            if (subEventMode == GameProgressSubEventType.None)
            {
                return;
            }

            Sprite sprite = this.imgAtlas.GetSprite(subEventMode.ToString());
            this.img.sprite = sprite;
        }
        
        private void OnBtnClick()
        {
            if (this.onClick != null)
            {
                this.onClick(this.subEventMode);
            }
        }

        public void SetSelect()
        {
            this.borderLight.enabled = true;
        }

        public void Deselect()
        {
            this.borderLight.enabled = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (this.onEnter == null)
            {
                return;
            }

            this.onEnter(this);
        }

        /// <summary>
        /// Implemented explicitly, unlike OnPointerEnter, but the event system still calls it
        /// through the interface.
        /// </summary>
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (this.onExit == null)
            {
                return;
            }

            this.onExit(this);
        }
    }
}
