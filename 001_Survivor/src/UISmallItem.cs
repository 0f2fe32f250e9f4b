/*
 * A slot that holds a UISmallCard, with a clickable and droppable border, an optional locked panel
 * and an unlock button. Left clicks and drops on the slot are forwarded to the two border
 * callbacks together with the slot itself. Init gives the slot its index and hides the locked
 * panel. The border images and the border's raycast target are switched separately, so a border
 * can be shown without accepting input, and the other way around.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using DrabeVan;
using Sirenix.OdinInspector;

namespace Survivor
{
    /// <summary>
    /// UI小卡片，放摘要資訊
    /// </summary>
    public class UISmallItem : MonoBehaviour, IPointerClickHandler, IDropHandler
    {
        [SerializeField] public Image borderImg;
        [SerializeField] public Image symbolArrow;
        [SerializeField] Graphic borderCollider;
        [SerializeField] public UISmallCard smallCard;
        [SerializeField] public UIPointEnterExitHandler lockedPanel;
        [SerializeField] public UIStoreBuyBtn unlockBtn;
        [SerializeField] public UIHotkeyText hotkeyText;
        /// <summary>
        /// Stays -1 until Init assigns the slot's position.
        /// </summary>
        public int index { get; private set; } = -1;

        public delegate void OnBorderPointCallback(UISmallItem cardItem, PointerEventData eventData);

        OnBorderPointCallback onBorderClick;
        OnBorderPointCallback onBorderDrop;

        #region event trigger callbacks

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Only left clicks reach onBorderClick; drops are forwarded regardless of button.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (onBorderClick == null)
                return;
            onBorderClick(this, eventData);
        }

        void IDropHandler.OnDrop(PointerEventData eventData)
        {
            if (onBorderDrop == null)
                return;
            onBorderDrop(this, eventData);
        }

        #endregion

        #region initialize

        public void Init(int index)
        {
            this.index = index;
            // Each Init also hides the locked panel, so a reused slot starts unlocked until
            // ShowUnlockedPanel is called.
            HideUnlockedPanel();
        }

        public void SetBorderCallbacks(OnBorderPointCallback onBorderClick, OnBorderPointCallback onBorderDrop)
        {
            this.onBorderClick = onBorderClick;
            this.onBorderDrop = onBorderDrop;
        }

        #endregion

        #region enable/disable control

        public void DisableSlot()
        {
            gameObject.SetActive(false);
        }

        public void EnableSlot()
        {
            gameObject.SetActive(true);
        }

        public void ShowBorder()
        {
            // Only the visible images change here; pointer hits depend on borderCollider.
            borderImg.enabled = true;
            symbolArrow.enabled = true;
        }

        public void HideBorder()
        {
            borderImg.enabled = false;
            symbolArrow.enabled = false;
        }

        public void EnableBorderInteractable()
        {
            // A disabled Graphic is not hit by UI raycasts, so this switches whether
            // borderCollider can receive pointer input, independently of the visible border
            // images.
            borderCollider.enabled = true;
        }

        public void DisableBorderInteractable()
        {
            borderCollider.enabled = false;
        }

        public bool GetBorderInteractable()
        {
            return borderCollider.enabled;
        }

        #endregion

        #region card control

        public void DeselectCard()
        {
            smallCard.SetDeselect();
        }

        public void HideLightBorder()
        {
            smallCard.HideLightBorder();
        }

        #endregion

        #region IUIEquippable

        public Vector3 GetEffTextPos()
        {
            return transform.position;
        }

        #endregion

        #region locked panel

        /// <summary>
        /// Slots without a locked panel ignore this call. When the panel exists, unlockBtn is
        /// expected to be assigned too, since it is used without a check.
        /// </summary>
        public void ShowUnlockedPanel(bool isShowUnlockBtn)
        {
            if (lockedPanel == null)
                return;

            lockedPanel.gameObject.SetActive(true);
            unlockBtn.gameObject.SetActive(isShowUnlockBtn);
        }

        public void HideUnlockedPanel()
        {
            if (lockedPanel == null)
                return;

            lockedPanel.gameObject.SetActive(false);
        }

        #endregion
    }
}
