/*
 * A compact card view that shows a Card's icon and numbers, forwards pointer and drag events to
 * callbacks set by its owner, and animates selection and entry with DOTween. SetCallbacks and
 * SetDragCallbacks store delegates that the handler methods invoke with this card. Drag and drop
 * events arrive through listener components that SetDragCallbacks attaches on demand. SetCard
 * stores the card that EnableInteractable depends on, while SetView only redraws from the card it
 * is given. The tweens on canvasGroup and cardTrans are killed without completing before each new
 * alpha or position change, so an earlier tween cannot overwrite the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;
using DrabeVan;
using Sirenix.OdinInspector;

namespace Survivor
{
    /// <summary>
    /// UI小卡片，放摘要資訊
    /// </summary>
    public class UISmallCard : MonoBehaviour, IUIEquippable, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler
    {
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] Image icon;
        [SerializeField] Image border;
        [SerializeField] RectTransform cardTrans;

        [SerializeField] TextMeshProUGUI equipNum;
        [SerializeField] TextMeshProUGUI increaseNum;
        [SerializeField] TextMeshProUGUI mainNum;

        /// <summary>
        /// World-space offset added to the card's position for GetUseItemPos; the default places
        /// that point 0.6 units below the card.
        /// </summary>
        public Vector3 useItemPosOffset = new Vector3(0f, -0.6f, 0f);
        [SerializeField] RectTransform keywordPos;
        [SerializeField] RectTransform keywordNegaPos;

        /// <summary>
        /// Each callback receives the card that raised the event, so one handler can serve many
        /// cards.
        /// </summary>
        public delegate void OnItemPointCallback(UISmallCard smallItem, PointerEventData eventData);

        OnItemPointCallback onPointEnter;
        OnItemPointCallback onPointExit;
        OnItemPointCallback onPointClick;
        OnItemPointCallback onPointDown;

        OnItemPointCallback onDrag;
        OnItemPointCallback onInitDrag;
        OnItemPointCallback onBeginDrag;
        OnItemPointCallback onEndDrag;
        OnItemPointCallback onDrop;

        /// <summary>
        /// Set by SetCard and cleared by FreeCard; EnableInteractable refuses to enable the card
        /// while it is null.
        /// </summary>
        Card _card;

        #region on Point

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Only left-button clicks are forwarded; right and middle clicks are ignored.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (onPointClick != null)
            {
                onPointClick(this, eventData);
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (onPointDown != null)
            {
                onPointDown(this, eventData);
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (onPointExit != null)
            {
                onPointExit(this, eventData);
            }
        }

        /// <summary>
        /// Unlike click and down, enter and exit are forwarded for any pointer, with no button
        /// filter.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (onPointEnter != null)
            {
                onPointEnter(this, eventData);
            }
        }

        #endregion

        #region drag callbacks

        /// <summary>
        /// These private handlers are not called by Unity directly; SetDragCallbacks hands them to
        /// the listener components, which invoke them.
        /// </summary>
        private void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
                onDrag(this, eventData);
        }

        private void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (onInitDrag != null)
                onInitDrag(this, eventData);
        }

        private void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null)
                onBeginDrag(this, eventData);
        }

        private void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
                onEndDrag(this, eventData);
        }

        private void OnDrop(PointerEventData eventData)
        {
            if (onDrop != null)
                onDrop(this, eventData);
        }

        #endregion

        public void SetCallbacks(OnItemPointCallback onPointEnter, OnItemPointCallback onPointExit, OnItemPointCallback onPointClick, OnItemPointCallback onPointDown)
        {
            this.onPointEnter = onPointEnter;
            this.onPointExit = onPointExit;
            this.onPointClick = onPointClick;
            this.onPointDown = onPointDown;
        }

        public void SetDragCallbacks(OnItemPointCallback onDrag = null, OnItemPointCallback onInitDrag = null, OnItemPointCallback onBeginDrag = null, OnItemPointCallback onEndDrag = null, OnItemPointCallback onDrop = null)
        {
            this.onDrag = onDrag;
            this.onInitDrag = onInitDrag;
            this.onBeginDrag = onBeginDrag;
            this.onEndDrag = onEndDrag;
            this.onDrop = onDrop;

            // The drag listener is attached only if at least one of the four drag callbacks is
            // given. Once attached it is never removed, so a later call with nulls leaves it wired
            // to handlers that simply find no callback.
            if (onDrag != null || onInitDrag != null || onBeginDrag != null || onEndDrag != null)
            {
                // GetOrAddComponent reuses an existing listener, so repeated calls do not stack
                // components.
                var trigger = gameObject.GetOrAddComponent<EventTriggerDragListener>();
                trigger.onDrag = OnDrag;
                trigger.onInitDrag = OnInitializePotentialDrag;
                trigger.onBeginDrag = OnBeginDrag;
                trigger.onEndDrag = OnEndDrag;
            }

            // Drop is handled by a separate listener and is attached only when a drop callback
            // exists.
            if(this.onDrop != null)
            {
                var trigger2 = gameObject.GetOrAddComponent<EventTriggerDropListener>();
                trigger2.onDrop = OnDrop;
            }
        }

        #region interactable

        /// <summary>
        /// 必須有顯示卡片才能啟用，否則會進到EnableInteractable()無效狀態
        /// </summary>
        public void EnableInteractable()
        {
            // A card slot with no Card stays non-interactable even if asked to enable.
            if (_card == null)
                return;

            canvasGroup.EnableInteractable();
        }

        /// <summary>
        /// 此函式可以呼叫，因為是通知小卡不要讓玩家按
        /// </summary>
        public void DisableInteractable()
        {
            // No card check here, since blocking input is valid whether or not a card is shown.
            canvasGroup.DisableInteractable();
        }

        public bool GetInteractable()
        {
            return canvasGroup.interactable;
        }

        #endregion

        #region show / hide

        public void SetCard(Card card)
        {
            _card = card;

            if (card == null)
                return;

            // Renames the GameObject to the card title; passing null clears _card but keeps the
            // previous name.
            name = card.title;
        }

        public Card GetCard()
        {
            return _card;
        }

        public void FreeCard()
        {
            _card = null;
        }

        public void ShowCard()
        {
            // Kills any running fade on the group so it cannot move alpha away from 1 after this.
            DOTween.Kill(canvasGroup, false);
            canvasGroup.alpha = 1f;
        }

        public void HideCard()
        {
            DOTween.Kill(canvasGroup, false);
            canvasGroup.alpha = 0f;
        }

        #endregion

        #region rerender

        public void SetView(Card card, CharacterAction charaAct = null, CardController cardCtrl = null)
        {
            // A null card hides the view without clearing icon or numbers, and it does not touch
            // _card.
            if (card == null)
            {
                HideCard();
                return;
            }

            canvasGroup.alpha = 1f;
            icon.sprite = card.data.cardImage;
            UpdateEquipNumber(card);
            UpdateIncreaseNumber(card);

            // The environment-based number is used only when both charaAct and cardCtrl are
            // supplied; if either is missing, the card's own numbers are used.
            if (charaAct != null && cardCtrl != null)
            {
                CardNumberEnvironment env = new CardNumberEnvironment(charaAct.charaBase, null, charaAct.arenaInfo, cardCtrl);
                UpdateMainNumberByEnvironment(card, env);
            }
            else
            {
                UpdateMainNumber(card);
            }
        }

        void UpdateIncreaseNumber(Card card)
        {
            // Cards whose data does not show an increase hide the label entirely instead of
            // showing 0.
            if (!card.data.IsShowIncrease())
            {
                increaseNum.gameObject.SetActive(false);
                return;
            }

            increaseNum.gameObject.SetActive(true);

            int originValue = card.GetOriginIncrease();
            int adjustedValue = card.GetAdjustedIncrease();
            // The colour comes from UICardItem comparing the original value with the adjusted one;
            // the text always shows the adjusted value.
            Color color = UICardItem.GetNumberColor(originValue, adjustedValue);

            increaseNum.text = adjustedValue.ToString();
            increaseNum.color = color;
        }

        void UpdateEquipNumber(Card card)
        {
            if (!card.data.IsEquipment())
            {
                equipNum.gameObject.SetActive(false);
                return;
            }

            equipNum.gameObject.SetActive(true);
            UICardItem.SetEquipNumber(equipNum, card);
        }

        void UpdateMainNumber(Card card)
        {
            // Hidden when the card has no main number, so the label never shows a stale value from
            // a previous card.
            if (!card.IsShowMainNumber())
            {
                mainNum.gameObject.SetActive(false);
                return;
            }

            int originNum = card.GetOriginNumber();
            int adjustedNum = card.GetAdjustNumber();
            Color color = UICardItem.GetNumberColor(card, originNum, adjustedNum);
            // The attack count is passed with the number, so SetMainNumber can format multi-attack
            // cards differently.
            int attackCount = card.GetMultiAttackCount();

            UICardItem.SetMainNumber(mainNum, adjustedNum, color, attackCount);
            mainNum.gameObject.SetActive(true);
        }

        public void UpdateMainNumberByEnvironment(Card card, CardNumberEnvironment env)
        {
            if (!card.IsShowMainNumber())
            {
                mainNum.gameObject.SetActive(false);
                return;
            }

            int originNum = card.GetOriginNumber();
            // Same as UpdateMainNumber, except that the adjusted value, colour and attack count
            // are computed against env instead of the card alone.
            int adjustedNum = card.GetAdjustNumberByEnvironment(env);
            Color color = UICardItem.GetNumberColor(env, card, originNum, adjustedNum);
            int attackCount = env.GetMultiAttackCount(card);

            UICardItem.SetMainNumber(mainNum, adjustedNum, color, attackCount);
            mainNum.gameObject.SetActive(true);
        }

        #endregion

        #region tween animation

        /// <summary>
        /// Tracks whether SetSelect moved the card. SetDeselect checks it so that calling
        /// SetDeselect on an unselected card does not kill a running tween such as the enter slide.
        /// </summary>
        bool isSelected;

        /// <summary>
        /// Offsets are absolute anchored positions, not increments; with the defaults the card
        /// rises to (0, 10) over 0.3 seconds.
        /// </summary>
        public void SetSelect(float addPosX = 0f, float addPosY = 10f)
        {
            isSelected = true;

            DOTween.Kill(cardTrans, false);
            cardTrans.DOAnchorPos(new Vector2(addPosX, addPosY), 0.3f).SetEase(Ease.OutQuart);
        }

        public void SetDeselect()
        {
            // Returns early for an unselected card, leaving any current cardTrans tween untouched.
            if (!isSelected)
                return;

            isSelected = false;

            DOTween.Kill(cardTrans, false);
            // Returns to the rest position (0, 0) in 0.2 seconds, faster than the 0.3-second rise.
            cardTrans.DOAnchorPos(Vector2.zero, 0.2f).SetEase(Ease.OutQuart);
        }

        #endregion

        #region IUI implementations

        Vector3 IUIEquippable.GetKeywordPos()
        {
            return keywordPos.position;
        }

        Vector3 IUIEquippable.GetKeywordNegaPos()
        {
            return keywordNegaPos.position;
        }

        Vector3 IUIEquippable.GetUseItemPos()
        {
            // For example, a card at (2, 1, 0) with the default offset reports (2, 0.4, 0).
            return transform.position + useItemPosOffset;
        }

        Vector3 IUIEquippable.GetEffTextPos()
        {
            return transform.position;
        }

        void IUIEquippable.PlayEnterAni()
        {
            PlayEnterAni(0.6f);
        }

        public void HideLightBorder()
        {
            border.enabled = false;
        }

        public void ShowLightBorder()
        {
            border.enabled = true;
        }

        public void PlayEnterAni(float duration = 0.6f)
        {
            DOTween.Kill(canvasGroup, false);
            DOTween.Kill(cardTrans, false);

            // Alpha is forced to 0 first so the fade always starts from invisible, even if the
            // card was fully shown.
            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1f, duration);

            cardTrans.anchoredPosition = Vector2.zero;
            // From() turns this into a slide from y = 20 down to the y = 0 just set, so the card
            // drops into place as it fades in.
            cardTrans.DOAnchorPosY(20f, duration).SetEase(Ease.OutQuart).From();
        }

        #endregion
    }
}
