/*
 * Presents one equipment slot: a slot frame with its highlight, a selection border with an arrow,
 * a UICardItem for the equipped card, and an increase-power button. Click, enter, exit and drop on
 * this object go to the border callbacks together with the card item. Card-level pointer and drag
 * callbacks are handed to the UICardItem, and increase-button callbacks to UIEquipmentIncreaseBtn.
 * Callers wire these with SetCallbacks, SetBorderCallbacks and SetDragCallbacks and clear them
 * with CleanCallbacks. UpdateIncreaseBtn derives the button's visibility and on or off state from
 * an equipment's card. The round-style methods tween the slot's anchored position.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Survivor {
    /// <summary>
    /// 弓箭欄按鈕
    /// </summary>
    public class UIEquipmentItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, 
        IPointerClickHandler, IDropHandler {
        /// <summary>
        /// 檯子外框
        /// </summary>
        [SerializeField]
        public Image slot;

        /// <summary>
        /// 檯子外框高亮
        /// </summary>
        [SerializeField]
        public Image slotHighlight;

        /// <summary>
        /// 卡片本體預置物件
        /// </summary>
        [SerializeField]
        public UICardItem cardItem;

        /// <summary>
        /// 邊框事件的回調函數
        /// </summary>
        public delegate void OnBorderPointCallback(UICardItem cardItem, PointerEventData eventData);

        /// <summary>
        /// 自己的 RectTransform
        /// </summary>
        [SerializeField]
        public RectTransform objRectTransform;

        /// <summary>
        /// 裝備選取邊框
        /// </summary>
        [SerializeField]
        private Image border;

        /// <summary>
        /// 計畫符號箭頭
        /// </summary>
        [SerializeField]
        private Image symbolArrow;

        /// <summary>
        /// 比較外框碰撞器
        /// </summary>
        [SerializeField]
        private Graphic borderCollider;

        /// <summary>
        /// 提升力量開關
        /// </summary>
        [SerializeField]
        private UIEquipmentIncreaseBtn increaseBtn;

        /// <summary>
        /// 裝備欄的快捷鍵顯示文字
        /// </summary>
        [SerializeField]
        public UIHotkeyText hotkeyText;

        /// <summary>
        /// 物品欄的快捷鍵顯示文字
        /// </summary>
        [SerializeField]
        public UIHotkeyText inchotkeyText;

        /// <summary>
        /// 當滑鼠進入邊框時的回調函數。
        /// </summary>
        private OnBorderPointCallback onBorderEnter;

        /// <summary>
        /// 當滑鼠離開邊框時的回調函數。
        /// </summary> 
        private OnBorderPointCallback onBorderExit;

        /// <summary>
        /// 當滑鼠點擊邊框時的回調函數。
        /// </summary>
        private OnBorderPointCallback onBorderClick;

        /// <summary>
        /// 當滑鼠放開邊框時的回調函數。
        /// </summary>
        private OnBorderPointCallback onBorderDrop;

        /// <summary>
        /// 當滑鼠左鍵點擊邊框時的回調。
        /// </summary>
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
            // Only the left button counts; right and middle clicks on the border do nothing.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (onBorderClick == null)
                return;

            // The cardItem reference is passed even when the slot is empty. In that case
            // SetCardAndUpdateVisual has deactivated the item, but the reference still arrives.
            onBorderClick(cardItem, eventData);
        }

        /// <summary>
        /// 當滑鼠進入邊框區域時的回調。
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            // An unset callback makes the event a no-op. SetBorderCallbacks with null therefore
            // disables individual border events.
            if (onBorderEnter == null)
                return;

            onBorderEnter(cardItem, eventData);
        }

        /// <summary>
        /// 當滑鼠離開邊框區域時的回調。
        /// </summary>
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            if (onBorderExit == null)
                return;

            onBorderExit(cardItem, eventData);
        }

        /// <summary>
        /// 當物品從物品欄拖放到這個物件時的觸發事件
        /// </summary>
        void IDropHandler.OnDrop(PointerEventData eventData) {
            // Fires when a drag ends over this object, letting the border callback decide what to
            // do with the dropped item.
            if (onBorderDrop == null)
                return;

            onBorderDrop(cardItem, eventData);
        }

        /// <summary>
        /// 設定檯子的寬度
        /// </summary>
        /// <param name="x">
        /// X方向的大小
        /// </param>
        public void SetSlotScaleX(int x) {
            // The integer replaces only the x scale. For example, -1 mirrors the frame
            // horizontally and 1 restores it.
            var scale = slot.transform.localScale;
            scale.x = x;
            slot.transform.localScale = scale;
            // The highlight receives the slot's whole scale vector, so its own y and z scale are
            // replaced by the slot's as well.
            slotHighlight.transform.localScale = scale;
        }

        /// <summary>
        /// 設定顏色
        /// </summary>
        /// <param name="color">
        /// 要設定的顏色
        /// </param>
        public void SetColor(Color color) {
            // The slot keeps the raw colour. The other three images get the colour multiplied by
            // ConstValue.EQUIP_HINT_COLOR_MULTIPLY_RATE, and Color times a float scales alpha as
            // well as RGB.
            slot.color = color;
            color *= ConstValue.EQUIP_HINT_COLOR_MULTIPLY_RATE;
            slotHighlight.color = color;
            border.color = color;
            symbolArrow.color = color;
        }

        /// <summary>
        /// 設定增加力量開關的顏色
        /// </summary>
        /// <param name="color">
        /// 要設定的顏色
        /// </param>
        public void SetIncreaseColor(Color color) {
            increaseBtn.SetColor(color);
        }

        /// <summary>
        /// 設定卡牌
        /// </summary>
        public void SetCardAndUpdateVisual(Card card, bool isDark, bool isSecHand = false) {
            // With a card, the item is activated before SetCard and ShowCard, so those run on an
            // active object. With null, FreeCard runs before deactivation, so the old card is
            // released while the item is still active.
            if (card != null) {
                cardItem.gameObject.SetActive(true);
                cardItem.SetCard(card);
                cardItem.ShowCard();
                // isSecHand is forwarded unchanged and defaults to false. The last two arguments
                // are always null here.
                cardItem.UpdateCardVisual(card, isDark, isSecHand, null, null);
            } else {
                cardItem.FreeCard();
                cardItem.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 設定該物件對外的回傳
        /// </summary>
        public void SetCallbacks(
            UICardItem.OnItemPointCallback onCardEnter = null,
            UICardItem.OnItemPointCallback onCardExit = null,
            UICardItem.OnItemPointCallback onCardClick = null,
            UICardItem.OnItemPointCallback onCardDown = null,
            Action onIncreaseBtnClick = null,
            Action onIncreaseBtnEnter = null,
            Action onIncreaseBtnExit = null) {
            // Parameters the caller omits default to null and are forwarded as null.
            cardItem.SetCallbacks(
                onCardEnter,
                onCardExit,
                onCardClick,
                onCardDown,
                null);
            // The increase-button hover callbacks are plain assignments in UIEquipmentIncreaseBtn,
            // so any omitted enter or exit callback clears the previous one.
            increaseBtn.SetCallback(onIncreaseBtnClick, onIncreaseBtnEnter, onIncreaseBtnExit);
        }

        /// <summary>
        /// 設定邊框回傳
        /// </summary> 
        public void SetBorderCallbacks(
            OnBorderPointCallback onBorderClick,
            OnBorderPointCallback onBorderEnter,
            OnBorderPointCallback onBorderExit,
            OnBorderPointCallback onBorderDrop) {

            // All four are replaced together, so a single border event cannot be updated without
            // passing the other three again.
            this.onBorderClick = onBorderClick;
            this.onBorderEnter = onBorderEnter;
            this.onBorderExit = onBorderExit;
            this.onBorderDrop = onBorderDrop;
        }


        /// <summary>
        /// 設定該物件拖和放對外的回傳
        /// </summary>
        public void SetDragCallbacks(
            UICardItem.OnItemPointCallback onDrag,
            UICardItem.OnItemPointCallback onInitDrag,
            UICardItem.OnItemPointCallback onBeginDrag,
            UICardItem.OnItemPointCallback onEndDrag,
            UICardItem.OnItemPointCallback onDrop) {
            cardItem.SetDragCallbacks(
                onDrag,
                onInitDrag,
                onBeginDrag,
                onEndDrag,
                onDrop);
        }

        /// <summary>
        /// 清除該物件對外的回傳
        /// </summary>
        public void CleanCallbacks() {
            // Border callbacks are cleared here directly. The card and increase-button callbacks
            // are cleared through their own components.
            onBorderClick = null;
            onBorderEnter = null;
            onBorderExit = null;
            onBorderDrop = null;
            cardItem.ClearAllCallbacks();
            increaseBtn.SetCallback(null, null, null);
        }

        /// <summary>
        /// 設成玩家在行動時的樣式
        /// </summary>
        /// <param name="duration">
        /// 過場時長
        /// </param>
        public void SetPlayerRoundStyle(float duration) {
            // Returns the slot to its anchored origin. OutBack overshoots slightly before
            // settling.
            objRectTransform.DOAnchorPos(Vector2.zero, duration)
                .SetEase(Ease.OutBack);
        }

        /// <summary>
        /// 設成玩家在由敵人行動時的樣式
        /// </summary>
        /// <param name="plus">
        /// 過場時顯示的Y軸位移
        /// </param>
        /// <param name="duration">
        /// 過場時間
        /// </param>
        public void SetNotPlayerRoundStyle(Vector2 plus, float duration) {
            // The offset is relative to the origin, not to the current position. For example, plus
            // (0, -40) always ends 40 units below origin, however often this is called.
            objRectTransform.DOAnchorPos(Vector2.zero + plus, duration)
                .SetEase(Ease.InOutBack);
        }

        /// <summary>
        /// 啟用外框可交互
        /// </summary>
        public void EnableBorderInteractable() {
            // A disabled Graphic is skipped by the UI raycaster, so toggling it decides whether
            // pointer hits on the border area reach this object's handlers.
            borderCollider.enabled = true;
        }

        /// <summary>
        /// 啟用外框不可交互
        /// </summary>
        public void DisableBorderInteractable() {
            borderCollider.enabled = false;
        }

        /// <summary>
        /// 取得外框是否可交互
        /// </summary>
        /// <returns>
        /// 是否可交互
        /// </returns>
        public bool GetBorderInteractable() {
            return borderCollider.enabled;
        }

        /// <summary>
        /// 展開外框
        /// </summary>
        public void ShowBorder() {
            // Border and arrow are always switched together, so they never show apart through
            // these two methods.
            border.enabled = true;
            symbolArrow.enabled = true;
        }

        /// <summary>
        /// 隱藏外框
        /// </summary>
        public void HideBorder() {
            border.enabled = false;
            symbolArrow.enabled = false;
        }

        /// <summary>
        /// 取消選取卡片
        /// </summary>
        public void DeselectCard() {
            // Forwards to the card item with false. The meaning of that flag belongs to
            // UICardItem.
            cardItem.SetDeselect(false);
        }

        /// <summary>
        /// 關掉卡片亮框
        /// </summary>
        public void HideLightBorder() {
            cardItem.HideLightBorder();
        }

        /// <summary>
        /// 啟用卡片可交互
        /// </summary>
        public void EnableCardItemInteractable() {
            cardItem.EnableInteractable();
        }

        /// <summary>
        /// 啟用卡片不可交互
        /// </summary>
        public void DisableCardItemInteractable() {
            cardItem.DisableInteractable();
        }

        /// <summary>
        /// 取得卡片是否可交互
        /// </summary>
        /// <returns>
        /// 是否可交互
        /// </returns>
        public bool GetCardItemInteractable() {
            return cardItem.GetInteractable();
        }

        /// <summary>
        /// 卡片顯示
        /// </summary>
        public void ShowCard() {
            cardItem.ShowCard();
        }

        /// <summary>
        /// 卡片消失
        /// </summary>
        public void HideCard() {
            cardItem.HideCard();
        }

        /// <summary>
        /// 解除卡片綁定並回傳
        /// </summary>
        public Card FreeCard() {
            return cardItem.FreeCard();
        }

        /// <summary>
        /// 檢查卡片格內是否為指定的卡片
        /// </summary>
        public bool IsSameCard(Card card) {
            // A null argument returns false even when the slot is empty and GetCard would also
            // yield null.
            if (card == null)
                return false;

            // Casting both sides to object forces a reference comparison, bypassing any ==
            // overload Card may define. Only the very same instance matches.
            return (object)cardItem.GetCard() == (object)card;
        }

        /// <summary>
        /// 播放卡片進場動畫
        /// </summary>
        public void PlayCardEnter() {
            // The enter animation always uses a fixed 0.6-second duration.
            cardItem.PlayEnterAni(0.6f);
        }

        #region 力量按鈕處理

        /// <summary>
        /// 根據裝備卡片的力量狀態更新 MP 使用按鈕顯示
        /// </summary>
        /// <param name="equipment">
        /// 角色裝備
        /// </param>
        public bool UpdateIncreaseBtn(CharacterEquipment equipment) {
            // Any of the three conditions hides the button. It fades out over 0.5 seconds while
            // the switch turns off over 0.2 seconds, and the method returns false so callers know
            // no button is shown.
            if (equipment == null || equipment.card == null || !equipment.card.CanUseIncreasePower()) {
                increaseBtn.HideIncreaseBtn(0.5f);
                increaseBtn.SwitchOffIncreaseBtn(0.2f);
                return false;
            }

            // From here on the button is visible. The return value is true whichever state it ends
            // up in.
            increaseBtn.ShowIncreaseBtn(0.5f);

            // When increase is in use the switch turns on and the hint is hidden. Otherwise the
            // switch turns off and the hint is shown, so exactly one of switch-on or hint is
            // visible.
            if (equipment.card.isUsingIncrease) {
                increaseBtn.SwitchOnIncreaseBtn(0.2f);
                increaseBtn.TurnOffHint();
            } else {
                increaseBtn.SwitchOffIncreaseBtn(0.2f);
                increaseBtn.TurnOnHint();
            }

            return true;
        }

        /// <summary>
        /// 隱藏 MP 使用按鈕
        /// </summary>
        /// <param name="duration">
        /// 持續時間，若大於 0 可漸變隱藏按鈕，否則即可隱藏。
        /// </param>
        public void HideIncreaseBtn(float duration = 0) {
            // One duration drives both the root fade and the switch fade. The default of 0 snaps
            // both off at once.
            increaseBtn.HideIncreaseBtn(duration);
            increaseBtn.SwitchOffIncreaseBtn(duration);
        }

        /// <summary>
        /// 取得 MP 使用按鈕的位置
        /// </summary>
        /// <returns>
        /// MP 使用按鈕的位置
        /// </returns>
        public Vector3 GetIncreaseBtnPos() {
            // This is the world-space transform position, not the anchored position.
            return increaseBtn.transform.position;
        }
        #endregion

        /// <summary>
        /// 顯示裝備槽的高亮提示
        /// </summary>
        public void ShowSlotHightlight() {
            // Only enables the image. Its colour and scale come from SetColor and SetSlotScaleX.
            slotHighlight.enabled = true;
        }

        /// <summary>
        /// 隱藏裝備槽的高亮提示
        /// </summary>
        public void HideSlotHighlight() {
            slotHighlight.enabled = false;
        }
    }
}  
