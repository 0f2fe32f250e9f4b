/*
 * Draws one card and passes pointer and drag input on it to callbacks set by the screen that owns
 * the widget. The card bound through SetCard controls whether the item can be made interactable
 * and is returned by GetCard or FreeCard. Drawing is separate from binding, so UpdateCardVisual,
 * the Update methods and the origin-card variants can draw any card. Numbers are coloured by
 * comparing an adjusted value with a base value through the GetNumberColor overloads. Show, hide,
 * select and the animations run DOTween tweens on the canvas group or on the inner card transform,
 * and each first kills the running tweens on its target.
 */
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// Full-size card widget: hand cards, equipment slots, rewards, store and deck screens.
    /// SetCard binds a card for input and callbacks; UpdateCardVisual draws a card (title, art,
    /// cost, numbers, colour).
    /// </summary>
    public class UICardItem : MonoBehaviour, IUIEquippable, IPointerEnterHandler, IPointerExitHandler,
        IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        #region Fields
        /// <summary>
        /// Carries both the alpha used by show, hide and the fades, and the interactable state.
        /// </summary>
        [SerializeField] private CanvasGroup canvasGroup;
        /// <summary>
        /// rootTrans places the whole item. cardTrans is the inner card that selection and the
        /// animations move and scale, so they leave the layout position alone.
        /// </summary>
        [SerializeField] private RectTransform rootTrans;
        [SerializeField] private RectTransform cardTrans;

        /// <summary>
        /// Sprites named after UICardItemBgType, UICardItemBorderType, UICardItemSlotType and
        /// UICardMainIconType.
        /// </summary>
        [SerializeField] private SpriteAtlas cardAtlas;

        [SerializeField] private Image bgImg;
        [SerializeField] private Image borderImg;
        [SerializeField] private Image slotImg;
        [SerializeField] private Image cardImg;
        [SerializeField] private Image lightBorder;
        [SerializeField] private Image darkMask;
        [SerializeField] private Image secHandMask;
        [SerializeField] private Image mainIcon;
        [SerializeField] private Image flagIcon;
        [SerializeField] private GameObject keywordBg;
        [SerializeField] private GameObject increaseOnObj;

        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI descText;
        [SerializeField] private TextMeshProUGUI energyNum;
        [SerializeField] private TextMeshProUGUI mainNum;
        [SerializeField] private TextMeshProUGUI equipNum;
        [SerializeField] private TextMeshProUGUI increaseNum;

        [SerializeField] private UIHotkeyText hotkeyText;

        [SerializeField] private RectTransform keywordPos;
        [SerializeField] private RectTransform keywordNegaPos;

        /// <summary>
        /// World-space offset from the item's position, used by GetUseItemPos.
        /// </summary>
        public Vector3 useItemPosOffset = new Vector3(0f, -0.6f, 0f);

        public delegate void OnItemPointCallback(UICardItem item, PointerEventData eventData);

        /// <summary>
        /// SetCallbacks replaces these as a set; a null callback simply ignores its event.
        /// </summary>
        private OnItemPointCallback onPointEnter;
        private OnItemPointCallback onPointExit;
        private OnItemPointCallback onPointClick;
        private OnItemPointCallback onPointDown;
        private OnItemPointCallback onPointUp;

        /// <summary>
        /// These drag callbacks are reached only through the listener components that
        /// SetDragCallbacks adds, because the widget implements no drag interface itself.
        /// </summary>
        private OnItemPointCallback onDrag;
        private OnItemPointCallback onInitDrag;
        private OnItemPointCallback onBeginDrag;
        private OnItemPointCallback onEndDrag;
        private OnItemPointCallback onDrop;

        /// <summary>
        /// The bound card, which can differ from the card last drawn.
        /// </summary>
        private Card _card;
        /// <summary>
        /// Set by SetSelect and cleared by SetDeselect, so SetDeselect does nothing on a card that
        /// was never raised.
        /// </summary>
        private bool isSelected;
        #endregion

        #region On Point
        /// <summary>
        /// Enter and exit pass through for every button; only click, down and up are limited to the
        /// left button.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (this.onPointEnter != null)
            {
                this.onPointEnter(this, eventData);
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (this.onPointExit != null)
            {
                this.onPointExit(this, eventData);
            }
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Only the primary button picks or plays a card.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (this.onPointClick != null)
            {
                this.onPointClick(this, eventData);
            }
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (this.onPointDown != null)
            {
                this.onPointDown(this, eventData);
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            if (this.onPointUp != null)
            {
                this.onPointUp(this, eventData);
            }
        }

        /// <summary>
        /// Reached through the delegate that SetDragCallbacks hands to EventTriggerDragListener.
        /// </summary>
        private void OnDrag(PointerEventData eventData)
        {
            if (this.onDrag != null)
                this.onDrag(this, eventData);
        }

        private void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (this.onInitDrag != null)
                this.onInitDrag(this, eventData);
        }

        private void OnBeginDrag(PointerEventData eventData)
        {
            if (this.onBeginDrag != null)
                this.onBeginDrag(this, eventData);
        }

        private void OnEndDrag(PointerEventData eventData)
        {
            if (this.onEndDrag != null)
                this.onEndDrag(this, eventData);
        }

        private void OnDrop(PointerEventData eventData)
        {
            if (this.onDrop != null)
                this.onDrop(this, eventData);
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Every call overwrites all five pointer callbacks, so callbacks left out become null and
        /// stop firing.
        /// </summary>
        public void SetCallbacks(OnItemPointCallback onPointEnter, OnItemPointCallback onPointExit, OnItemPointCallback onPointClick = null,
            OnItemPointCallback onPointDown = null, OnItemPointCallback onPointUp = null)
        {
            this.onPointEnter = onPointEnter;
            this.onPointExit = onPointExit;
            this.onPointClick = onPointClick;
            this.onPointDown = onPointDown;
            this.onPointUp = onPointUp;
        }

        /// <summary>
        /// The drag listener is added only when a drag callback is given, so cards that are not
        /// dragged leave drags to their parent (e.g. a scroll view).
        /// </summary>
        public void SetDragCallbacks(OnItemPointCallback onDrag = null, OnItemPointCallback onInitDrag = null, OnItemPointCallback onBeginDrag = null,
            OnItemPointCallback onEndDrag = null, OnItemPointCallback onDrop = null)
        {
            this.onDrag = onDrag;
            this.onInitDrag = onInitDrag;
            this.onBeginDrag = onBeginDrag;
            this.onEndDrag = onEndDrag;
            this.onDrop = onDrop;

            // onDrop is not part of this test, so a drop-only card gets the drop listener but no
            // drag listener.
            if (onDrag != null || onInitDrag != null || onBeginDrag != null || onEndDrag != null)
            {
                // GetOrAddComponent reuses a listener added by an earlier call, so calling again
                // only swaps its delegates.
                var trigger = this.gameObject.GetOrAddComponent<EventTriggerDragListener>();
                trigger.onDrag = OnDrag;
                trigger.onInitDrag = OnInitializePotentialDrag;
                trigger.onBeginDrag = OnBeginDrag;
                trigger.onEndDrag = OnEndDrag;
            }

            if (this.onDrop != null)
            {
                var trigger2 = this.gameObject.GetOrAddComponent<EventTriggerDropListener>();
                trigger2.onDrop = OnDrop;
            }
        }

        /// <summary>
        /// Clears the callbacks but leaves any listener components in place; their delegates then
        /// reach null callbacks and do nothing.
        /// </summary>
        public void ClearAllCallbacks()
        {
            SetCallbacks(null, null, null, null, null);
            this.onDrag = null;
            this.onInitDrag = null;
            this.onBeginDrag = null;
            this.onEndDrag = null;
            this.onDrop = null;
        }
        #endregion

        #region Card
        public void SetCard(Card card)
        {
            this._card = card;
            // A null card unbinds without renaming the GameObject, so the object keeps the last
            // title.
            if (card == null)
                return;

            this.name = card.title;
        }

        public Card GetCard()
        {
            return this._card;
        }

        /// <summary>
        /// Unbinds the card and returns it.
        /// </summary>
        public Card FreeCard()
        {
            Card card = this._card;
            // After this, EnableInteractable does nothing until a card is bound again.
            this._card = null;
            return card;
        }
        #endregion

        #region Interactable
        /// <summary>
        /// Only a card item holding a card can be made interactable.
        /// </summary>
        public void EnableInteractable()
        {
            // With nothing bound, the call returns and leaves the current state as it is; it does
            // not disable the item.
            if (this._card == null)
                return;

            this.canvasGroup.EnableInteractable();
        }

        public void DisableInteractable()
        {
            // Disabling needs no card, so an emptied item can still be locked.
            this.canvasGroup.DisableInteractable();
        }

        public bool GetInteractable()
        {
            // Reads the canvas group directly, so it reports the state even when no card is bound.
            return this.canvasGroup.interactable;
        }
        #endregion

        #region Show / Hide
        public void ShowCard()
        {
            // Kills without completing first, so a running fade cannot overwrite the alpha set
            // next.
            DOTween.Kill(this.canvasGroup, false);
            this.canvasGroup.alpha = 1f;
        }

        public void HideCard()
        {
            DOTween.Kill(this.canvasGroup, false);
            this.canvasGroup.alpha = 0f;
        }

        public void ShowLightBorder()
        {
            this.lightBorder.enabled = true;
        }

        public void HideLightBorder()
        {
            this.lightBorder.enabled = false;
        }

        public void EnableKeywordBg()
        {
            this.keywordBg.SetActive(true);
        }

        public void DisableKeywordBg()
        {
            this.keywordBg.SetActive(false);
        }

        public void ShowHotkey(string text)
        {
            // The text is set before the hotkey is shown, so the old label does not appear.
            this.hotkeyText.SetHotkey(text);
            this.hotkeyText.ShowHotkey();
        }

        public void HideHotkey()
        {
            this.hotkeyText.HideHotkey();
        }
        #endregion

        #region Visual
        /// <summary>
        /// Draws what depends on the card data only: title, art, background, border and slot.
        /// </summary>
        public void SetView(CardData data)
        {
            if (data == null)
            {
                return;
            }

            // Every call resets the title, art, background and border; the slot image is switched
            // on only for equipment and trinkets.
            this.titleText.text = data.GetTitle();
            this.cardImg.sprite = data.cardImage;
            // SpriteAtlas.GetSprite returns null for a name missing from the atlas, which leaves
            // the image blank.
            this.bgImg.sprite = this.cardAtlas.GetSprite(GetBgType(data).ToString());
            this.borderImg.sprite = this.cardAtlas.GetSprite(GetBorderType(data).ToString());

            if (data.IsEquipment() || data.IsTrinket())
            {
                UICardItemSlotType slotType = UICardItemSlotType.UISlotEquip;
                if (data.IsTrinket())
                {
                    // Trinkets split into the charm slot and the other slot; plain equipment keeps
                    // UISlotEquip.
                    slotType = data.IsTrinketCharm() ? UICardItemSlotType.UISlotTrinketCharm : UICardItemSlotType.UISlotTrinketOther;
                }
                this.slotImg.sprite = this.cardAtlas.GetSprite(slotType.ToString());
                this.slotImg.enabled = true;
            }
            else
            {
                this.slotImg.enabled = false;
            }
        }

        private static UICardItemBgType GetBgType(CardData data)
        {
            // Status and Trap share one background, and any type not listed falls to
            // UICard_Action.
            switch (data.cardType)
            {
                case CardType.Equipment:
                    return UICardItemBgType.UICard_Equip;
                case CardType.Power:
                    return UICardItemBgType.UICard_Power;
                case CardType.Status:
                case CardType.Trap:
                    return UICardItemBgType.UICard_Status;
                case CardType.Item:
                    return UICardItemBgType.UICard_Item;
                case CardType.GeneralMove:
                    return UICardItemBgType.UICard_GeneralMove;
                case CardType.Trinket:
                    return data.IsTrinketCharm() ? UICardItemBgType.UICard_Trinket_Charm : UICardItemBgType.UICard_Trinket;
                default:
                    return UICardItemBgType.UICard_Action;
            }
        }

        private static UICardItemBorderType GetBorderType(CardData data)
        {
            // Equipment and Item share the item border; types not listed get the plain border.
            switch (data.cardType)
            {
                case CardType.Equipment:
                case CardType.Item:
                    return UICardItemBorderType.UICardBorder_Item;
                case CardType.Status:
                case CardType.Trap:
                    return UICardItemBorderType.UICardBorder_Status;
                case CardType.Trinket:
                    return UICardItemBorderType.UICardBorder_Trinket;
                default:
                    return UICardItemBorderType.UICardBorder;
            }
        }

        /// <summary>
        /// Draws the whole card. isDark greys out a card that cannot be played; isSecHand marks
        /// the second slot of a two-handed equipment. With an arena and a character the cost is
        /// the one they would pay.
        /// </summary>
        public void UpdateCardVisual(Card card, bool isDark = false, bool isSecHand = false, ArenaInfo arenaInfo = null, CharacterBase chara = null)
        {
            // A null card hides the item by alpha only; the previous drawing stays underneath and
            // comes back on ShowCard.
            if (card == null)
            {
                HideCard();
                return;
            }

            SetView(card.data);
            this.descText.text = card.data.GetDesc(card);
            // The tint is applied on top of the border sprite that SetView has just chosen.
            UpdateColor(card.data, card.attColor, isDark);
            // The second-hand mask is reset on every draw, so a reused item loses it unless
            // isSecHand is passed again.
            this.secHandMask.enabled = isSecHand;

            // arenaInfo and chara affect the cost only; the main number here uses the card alone,
            // and UpdateMainNumberByEnvironment redraws it with battle context.
            UpdateEnergy(card, arenaInfo, chara);
            UpdateMainNumber(card);
            UpdateEquipNumber(card);
            UpdateIncreaseNumber(card);
            UpdateFlagIcon(card);
            // Shows only the card's own increase state; UpdateIncreaseOnByEnvironment also looks
            // at the equipment in use.
            this.increaseOnObj.SetActive(card.isUsingIncrease);
        }

        /// <summary>
        /// The border takes the colour of the hand the card attacks with; isDark greys the card
        /// out (e.g. hand cards that cannot be picked).
        /// </summary>
        public void UpdateColor(CardData data, CardAttackColor attColor, bool isDark)
        {
            this.borderImg.color = GetAttackColor(attColor);
            this.darkMask.enabled = isDark;
        }

        private static Color GetAttackColor(CardAttackColor attColor)
        {
            switch (attColor)
            {
                case CardAttackColor.Left:
                    return GameColorData.instance.COLOR_CARD_LEFT;
                case CardAttackColor.Right:
                    return GameColorData.instance.COLOR_CARD_RIGHT;
                default:
                    return GameColorData.instance.COLOR_CARD_DEF;
            }
        }

        /// <summary>
        /// Shows the first of the flags that have their own icon.
        /// </summary>
        private void UpdateFlagIcon(Card card)
        {
            UICardMainIconType iconType;
            // FirstCard beats Retain, which beats NoCostActOnHit; a card with two of these flags
            // shows only the first in that order.
            if (card.HasCardFlag(CardFlagType.FirstCard))
            {
                iconType = UICardMainIconType.FirstCard;
            }
            else if (card.HasCardFlag(CardFlagType.Retain))
            {
                iconType = UICardMainIconType.Retain;
            }
            else if (card.HasCardFlag(CardFlagType.NoCostActOnHit))
            {
                iconType = UICardMainIconType.NoCostActOnHit;
            }
            else
            {
                // The image is disabled rather than cleared, so the old sprite stays attached but
                // unseen.
                this.flagIcon.enabled = false;
                return;
            }

            this.flagIcon.sprite = this.cardAtlas.GetSprite(iconType.ToString());
            this.flagIcon.enabled = true;
        }
        #endregion

        #region Energy
        /// <summary>
        /// Cost of playing the card; cards that are not played (equipment, items, trinkets)
        /// show none. A lower cost than printed shows in the "up" colour.
        /// </summary>
        public void UpdateEnergy(Card card, ArenaInfo arenaInfo, CharacterBase chara)
        {
            if (!IsShowEnergy(card))
            {
                // Hides the whole text object; SetEnergy turns it on again.
                this.energyNum.gameObject.SetActive(false);
                return;
            }

            int energy = card.GetAdjustedEnergy(arenaInfo, chara);
            // The arguments are reversed (adjusted cost first), so a cheaper cost counts as a
            // gain. A printed cost of 2 adjusted to 1 compares 2 > 1 and gives COLOR_NUMBER_UP;
            // adjusted to 3, it gives the down colour.
            SetEnergy(energy, GetNumberColor(energy, card.data.energy));
        }

        /// <summary>
        /// Cost compared with another card (the card before a level-up).
        /// </summary>
        public void UpdateEnergyByOriginCard(Card card, Card originCard)
        {
            if (!IsShowEnergy(card))
            {
                this.energyNum.gameObject.SetActive(false);
                return;
            }

            // Both costs are taken without an arena or a character, so only changes to the cards
            // themselves are compared.
            int energy = card.GetAdjustedEnergy(null, null);
            int originEnergy = originCard != null ? originCard.GetAdjustedEnergy(null, null) : energy;
            SetEnergy(energy, GetNumberColor(energy, originEnergy));
        }

        private static bool IsShowEnergy(Card card)
        {
            CardData data = card.data;
            // Equipment, items and trinkets hide the cost; every other type shows it, even when it
            // is 0.
            return !(data.IsEquipment() || data.IsItem() || data.IsTrinket());
        }

        private void SetEnergy(int energy, Color color)
        {
            this.energyNum.text = energy.ToString();
            this.energyNum.color = color;
            this.energyNum.gameObject.SetActive(true);
        }
        #endregion

        #region Main Number
        private void UpdateMainNumber(Card card)
        {
            // Hides the number and its icon together.
            if (!card.IsShowMainNumber())
            {
                this.mainNum.gameObject.SetActive(false);
                this.mainIcon.enabled = false;
                return;
            }

            int originNum = card.GetOriginNumber();
            int adjustedNum = card.GetAdjustNumber();
            Color color = GetNumberColor(card, originNum, adjustedNum);
            // No environment is known here, so the hemorrhage icon is never chosen on this path.
            ShowMainNumber(card, adjustedNum, color, card.GetMultiAttackCount(), false);
        }

        public void UpdateMainNumberByEnvironment(Card card, CardNumberEnvironment env)
        {
            if (!card.IsShowMainNumber())
            {
                this.mainNum.gameObject.SetActive(false);
                this.mainIcon.enabled = false;
                return;
            }

            int originNum = card.GetOriginNumber();
            // The environment supplies the adjusted number, the attack count and the bleeding
            // check, while the base stays the card's own origin number.
            int adjustedNum = card.GetAdjustNumberByEnvironment(env);
            Color color = GetNumberColor(env, card, originNum, adjustedNum);
            ShowMainNumber(card, adjustedNum, color, env.GetMultiAttackCount(card), IsHemorrhage(env, card));
        }

        /// <summary>
        /// Main number compared with another card (the card before a level-up).
        /// </summary>
        public void UpdateMainNumberByOriginCard(Card card, Card originCard)
        {
            if (!card.IsShowMainNumber())
            {
                this.mainNum.gameObject.SetActive(false);
                this.mainIcon.enabled = false;
                return;
            }

            int adjustedNum = card.GetAdjustNumber();
            // Without an origin card the two values are equal, so the number shows white.
            int originNum = originCard != null ? originCard.GetAdjustNumber() : adjustedNum;
            ShowMainNumber(card, adjustedNum, GetNumberColor(originNum, adjustedNum), card.GetMultiAttackCount(), false);
        }

        private void ShowMainNumber(Card card, int number, Color color, int attackCount, bool isHemorrhage)
        {
            // A card waiting to reload shows the reload text instead of a number, and the colour
            // passed in is not used for it.
            if (card.IsNeedReload())
            {
                this.mainNum.text = ConstValue.UICARDITEM_RELOAD_TEXT;
                this.mainNum.color = GameColorData.instance.COLOR_NUMBER_RELOAD;
            }
            else
            {
                SetMainNumber(this.mainNum, number, color, attackCount);
            }
            this.mainNum.gameObject.SetActive(true);

            // Any card with attack above 0 uses the attack icon, even if it also defends; bleeding
            // overrides that.
            UICardMainIconType iconType = card.data.attack > 0 ? UICardMainIconType.Attack : UICardMainIconType.Defend;
            if (isHemorrhage)
            {
                iconType = UICardMainIconType.Hemorrhage;
            }
            this.mainIcon.sprite = this.cardAtlas.GetSprite(iconType.ToString());
            // The icon hides when the card has neither attack nor defend, though the number still
            // shows.
            this.mainIcon.enabled = card.data.attack > 0 || card.data.defend > 0;
        }

        /// <summary>
        /// An attack card of a bleeding owner costs blood to play.
        /// </summary>
        private static bool IsHemorrhage(CardNumberEnvironment env, Card card)
        {
            // Needs an owner in the environment and an attack above 0, so defend-only cards are
            // never marked.
            if (env == null || env.owner == null || card.data.attack <= 0)
            {
                return false;
            }
            return env.owner.usingCharaFlags.HasFlag(CharacterFlagType.Hemorrhage);
        }

        /// <summary>
        /// Neutral when equal; the "up" colour when raised, the "down" colour when lowered.
        /// </summary>
        public static Color GetNumberColor(int originValue, int adjustedValue)
        {
            if (adjustedValue > originValue)
            {
                return GameColorData.instance.COLOR_NUMBER_UP;
            }
            if (adjustedValue < originValue)
            {
                return GameColorData.instance.COLOR_NUMBER_DOWN;
            }
            // Equal values show plain white, not a configured colour.
            return Color.white;
        }

        /// <summary>
        /// A card waiting for reload shows the reload colour.
        /// </summary>
        public static Color GetNumberColor(Card card, int originValue, int adjustedValue)
        {
            // The reload colour takes priority over the up and down colours.
            if (card != null && card.IsNeedReload())
            {
                return GameColorData.instance.COLOR_NUMBER_RELOAD;
            }
            return GetNumberColor(originValue, adjustedValue);
        }

        public static Color GetNumberColor(CardNumberEnvironment env, Card card, int originValue, int adjustedValue)
        {
            // The order of priority is hemorrhage, then reload, then up, down or white.
            if (IsHemorrhage(env, card))
            {
                return GameColorData.instance.COLOR_NUMBER_HEMORRHAGE;
            }
            return GetNumberColor(card, originValue, adjustedValue);
        }

        /// <summary>
        /// A multi-attack reads "5x3".
        /// </summary>
        public static void SetMainNumber(TextMeshProUGUI text, int number, Color color, int attackCount)
        {
            // A count of 0 or 1 shows the number alone.
            if (attackCount > 1)
            {
                text.text = string.Format("{0}x{1}", number, attackCount);
            }
            else
            {
                text.text = number.ToString();
            }
            text.color = color;
        }
        #endregion

        #region Equip / Increase Numbers
        /// <summary>
        /// The upgrades an equipment has had, as "+N"; nothing before the first upgrade.
        /// </summary>
        public static void SetEquipNumber(TextMeshProUGUI text, Card card)
        {
            int upgradeValue = card.cardInfo != null ? card.cardInfo.GetUpgradeValue() : 0;
            // Two upgrades show "+2" in the up colour; a card without cardInfo counts as 0
            // upgrades and shows empty text.
            text.text = upgradeValue > 0 ? "+" + upgradeValue.ToString() : string.Empty;
            text.color = upgradeValue > 0 ? GameColorData.instance.COLOR_NUMBER_UP : Color.white;
        }

        private void UpdateEquipNumber(Card card)
        {
            if (!card.data.IsEquipment())
            {
                this.equipNum.gameObject.SetActive(false);
                return;
            }

            // The object is switched on even at 0 upgrades; the text is then just empty.
            this.equipNum.gameObject.SetActive(true);
            SetEquipNumber(this.equipNum, card);
        }

        public void UpdateEquipNumberForLevelup(Card card, Card originCard)
        {
            UpdateEquipNumber(card);
            // UpdateEquipNumber has already set the text and the default colour; this only
            // recolours when both cards have cardInfo, so going from +1 to +2 turns the up colour.
            if (!card.data.IsEquipment() || originCard == null || originCard.cardInfo == null || card.cardInfo == null)
            {
                return;
            }

            this.equipNum.color = GetNumberColor(originCard.cardInfo.GetUpgradeValue(), card.cardInfo.GetUpgradeValue());
        }

        private void UpdateIncreaseNumber(Card card)
        {
            if (!card.data.IsShowIncrease())
            {
                this.increaseNum.gameObject.SetActive(false);
                return;
            }

            int originValue = card.GetOriginIncrease();
            int adjustedValue = card.GetAdjustedIncrease();
            // Both values come from the same card: a base of 3 raised to 5 shows 5 in the up
            // colour.
            SetIncreaseNumber(adjustedValue, GetNumberColor(originValue, adjustedValue));
        }

        public void UpdateIncreaseNumberForLevelup(Card card, Card originCard)
        {
            if (!card.data.IsShowIncrease())
            {
                this.increaseNum.gameObject.SetActive(false);
                return;
            }

            int adjustedValue = card.GetAdjustedIncrease();
            // Without an origin card the two values are equal, so the number shows white.
            int originValue = originCard != null ? originCard.GetAdjustedIncrease() : adjustedValue;
            SetIncreaseNumber(adjustedValue, GetNumberColor(originValue, adjustedValue));
        }

        private void SetIncreaseNumber(int value, Color color)
        {
            this.increaseNum.text = value.ToString();
            this.increaseNum.color = color;
            this.increaseNum.gameObject.SetActive(true);
        }

        /// <summary>
        /// Marks a card that would be played with the power (increase) of the equipment the
        /// character would use for it switched on.
        /// </summary>
        public void UpdateIncreaseOnByEnvironment(Card card, CharacterBase chara, ArenaInfo arenaInfo)
        {
            // The card's own switch wins; otherwise the equipment the character would use for this
            // card decides.
            bool isOn = card != null && card.isUsingIncrease;
            if (!isOn && card != null && chara != null)
            {
                CharacterEquipment equipment = chara.GetUsingEquipment(card);
                isOn = equipment != null && equipment.card != null && equipment.card.isUsingIncrease;
            }
            this.increaseOnObj.SetActive(isOn);
        }

        public Vector3 GetIncreasePos()
        {
            return this.increaseNum.transform.position;
        }
        #endregion

        #region Position
        public void SetRootAnchoredPos(Vector2 pos)
        {
            // Moves only the outer transform, so the selection offset of the card inside it is
            // kept.
            this.rootTrans.anchoredPosition = pos;
        }

        public void ResetAnchoredPostion()
        {
            // Kills the tweens without completing them, so neither transform moves again after
            // being zeroed.
            DOTween.Kill(this.rootTrans);
            DOTween.Kill(this.cardTrans);
            this.rootTrans.anchoredPosition = Vector2.zero;
            this.cardTrans.anchoredPosition = Vector2.zero;
        }

        public Vector3 GetEffTextPos()
        {
            return this.transform.position;
        }

        public Vector3 GetKeywordPos()
        {
            return this.keywordPos.position;
        }

        public Vector3 GetKeywordNegaPos()
        {
            return this.keywordNegaPos.position;
        }

        public Vector3 GetUseItemPos()
        {
            // The offset is added in world units.
            return this.transform.position + this.useItemPosOffset;
        }
        #endregion

        #region Tween Animation
        /// <summary>
        /// Offsets are absolute positions of the card inside its item (rest is zero).
        /// </summary>
        public void SetSelect(float addPosX = 0f, float addPosY = 10f)
        {
            // Set even when the card is already selected, so a second call just sets a new target
            // for the tween.
            this.isSelected = true;

            DOTween.Kill(this.cardTrans, false);
            // Targets an absolute anchored position, so repeated calls do not add up: SetSelect(0,
            // 10) twice ends at (0, 10).
            this.cardTrans.DOAnchorPos(new Vector2(addPosX, addPosY), 0.3f).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Only a selected card goes back; isImmediate snaps it without a tween.
        /// </summary>
        public void SetDeselect(bool isImmediate = false)
        {
            if (!this.isSelected)
                return;

            this.isSelected = false;

            DOTween.Kill(this.cardTrans, false);
            if (isImmediate)
            {
                // The kill above has already stopped any tween, so the snap is final.
                this.cardTrans.anchoredPosition = Vector2.zero;
                return;
            }
            this.cardTrans.DOAnchorPos(Vector2.zero, 0.2f).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Callers through the interface always get the tweened return.
        /// </summary>
        void IUIEquippable.SetDeselect()
        {
            SetDeselect(false);
        }

        /// <summary>
        /// Callers through the interface always get the default 0.6 s entry.
        /// </summary>
        void IUIEquippable.PlayEnterAni()
        {
            PlayEnterAni(0.6f);
        }

        /// <summary>
        /// Fades in while dropping 20 units into place.
        /// </summary>
        public void PlayEnterAni(float duration = 0.6f)
        {
            DOTween.Kill(this.canvasGroup, false);
            DOTween.Kill(this.cardTrans, false);

            // Alpha starts at 0 even if the card was showing, so the entry always fades in from
            // invisible.
            this.canvasGroup.alpha = 0f;
            this.canvasGroup.DOFade(1f, duration);

            this.cardTrans.anchoredPosition = Vector2.zero;
            // From() starts the tween at y 20 and ends it at the current position. That position
            // is the zero set on the line before; without that reset, the card would end wherever
            // it was.
            this.cardTrans.DOAnchorPosY(20f, duration).SetEase(Ease.OutQuart).From();
        }

        public void PlayFadeOutAni(float duration)
        {
            // Only the alpha is tweened; the position and the interactable state are left as they
            // are.
            DOTween.Kill(this.canvasGroup, false);
            this.canvasGroup.DOFade(0f, duration);
        }

        /// <summary>
        /// A played card rises and fades; onEndAni runs when it is gone.
        /// </summary>
        public void PlayCardAni(TweenCallback onEndAni)
        {
            float duration = 0.3f;
            DOTween.Kill(this.canvasGroup, false);
            DOTween.Kill(this.cardTrans, false);

            // The sequence starts playing on its own, as DOTween sequences do by default.
            Sequence seq = DOTween.Sequence();
            // SetRelative moves the card 60 units up from wherever it is now: a selected card at y
            // 10 ends at y 70.
            seq.Append(this.cardTrans.DOAnchorPosY(60f, duration).SetRelative(true).SetEase(Ease.OutQuad));
            // Join runs the fade alongside the rise, so both finish together after 0.3 s.
            seq.Join(this.canvasGroup.DOFade(0f, duration));
            if (onEndAni != null)
            {
                // Without a callback, the card simply stays invisible and nothing resets it.
                seq.OnComplete(onEndAni);
            }
        }

        /// <summary>
        /// The card shrinks and fades away; ResetDestroyAni restores it for reuse.
        /// </summary>
        public void PlayDestroyAni(float duration, TweenCallback onEndAni = null)
        {
            // Both targets are killed before the sequence is built, so no earlier fade or move
            // finishes during it.
            DOTween.Kill(this.canvasGroup, false);
            DOTween.Kill(this.cardTrans, false);

            Sequence seq = DOTween.Sequence();
            // Scales to 0.6 on x and y with an accelerating ease while the fade runs over the same
            // duration.
            seq.Append(this.cardTrans.DOScale(new Vector3(0.6f, 0.6f, 1f), duration).SetEase(Ease.InQuart));
            seq.Join(this.canvasGroup.DOFade(0f, duration));
            if (onEndAni != null)
            {
                seq.OnComplete(onEndAni);
            }
        }

        public void ResetDestroyAni()
        {
            // Kills a running scale tween first, so it cannot shrink the card again after the
            // reset.
            DOTween.Kill(this.cardTrans, false);
            this.cardTrans.localScale = Vector3.one;
            this.canvasGroup.alpha = 1f;
        }
        #endregion
    }
}
