/*
 * Runs the battle-screen UI for a card game. It listens to hover, click and drag events on the
 * hand, on the card lying on the hero's tile, on the two equipment slots and on the item pack, and
 * turns them into selecting, playing, reloading and swapping cards through the GamePlayController.
 * Init must run before InitOnGamePlay, because the second one relies on the shared controllers
 * that Init copies from the UIRootController. StartPlayerRoundStyle and StopPlayerRoundStyle mark
 * the start and end of each hero turn, and the isInPlayerRound flag they set decides whether
 * hovers and clicks do anything. The shared state is confirmedCards (the current selection),
 * usingDragCardItem (the drag in progress) and the equippable slot lists rebuilt by
 * UpdateTotalEquippables. A coroutine-driven select-hand-cards mode sends hand clicks into a
 * separate multi-card selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using System.Linq;
using DrabeVan;

namespace Survivor
{
    public class UIGamePlayController : MonoBehaviour
    {
        /// <summary>
        /// ShowCanvasGroup and HideCanvasGroup fade this group, and EnableCanvasGroup and
        /// DisableCanvasGroup switch whether it takes input.
        /// </summary>
        [SerializeField]
        private CanvasGroup rootCanvasGroup; //所有遊戲畫面中UI關閉開啟的開關

        [Space]
        [SerializeField]
        public UIComboController uiComboCtrl;

        [Space]
        [SerializeField]
        public UICardOfThisTileController uiCardOfThisTileCtrl;

        [Space]

        [SerializeField]
        public UICardView uiCardView;

        [Space]

        [SerializeField]
        private UISelectHandCardsView uiSelectHandCardsView;

        [Space]

        [SerializeField]
        public UICardOfTileView uiCardOfTile;

        [Space]

        [SerializeField]
        public UIEndTurnView uiEndTurnView;

        [Space]

        [SerializeField]
        public UIAtmosphereView uiAtmosphereView;

        [Space]

        [SerializeField]
        private RectTransform uiBottomPanel;

        /// <summary>
        /// Starts non-interactable after Init and InitOnGamePlay. StartPlayerRoundStyle fades it to
        /// alpha 1 and enables it; StopPlayerRoundStyle fades it to 0.5 and disables it.
        /// </summary>
        [SerializeField]
        private CanvasGroup uiBottomCanvasGroup; //英雄回合開始後 會顯示的UI

        [SerializeField]
        private UIPointEnterExitHandler energyBorder;

        [SerializeField]
        private TextMeshProUGUI energyNumber;

        [SerializeField]
        private CanvasGroup energyFireCanvasGroup;

        [SerializeField]
        private UnityEngine.UI.Image energyLight;

        //deck view
        [SerializeField]
        private UIButton drawPileBtn;

        [SerializeField]
        private TextMeshProUGUI drawPileNumber;

        [SerializeField]
        private UIButton discardPileBtn;

        [SerializeField]
        private TextMeshProUGUI discardPileNumber;

        [SerializeField]
        private UIButton exhaustPileBtn;

        [SerializeField]
        private TextMeshProUGUI exhaustPileNum;

        [SerializeField]
        private UIPointEnterExitHandler handLimitIcon;

        [SerializeField]
        private TextMeshProUGUI handLimitNumber;

        [SerializeField]
        private UIPointEnterExitHandler drawHandIcon;

        [SerializeField]
        private TextMeshProUGUI drawHandNumber;

        [SerializeField]
        public RectTransform charaFlagsShowAnchor;

        //============
        public float executableMinViewpointX = 0.2f;

        /// <summary>
        /// Together with executableMinViewpointX and executableCeilingViewpointY, this sets the
        /// drop area in viewport units (0 to 1). A pointer counts as inside when 0.2 &lt;= x &lt;=
        /// 0.8 and y &gt;= 0.25, so the bottom quarter and the outer fifth on each side are
        /// excluded.
        /// </summary>
        public float executableMaxViewpointX = 0.8f;

        /// <summary>
        /// A lower bound on viewport y: IsEnterExecutableArea accepts a pointer only at or above
        /// this height. OnDrawGizmosSelected uses the same value to draw the area's bottom edge in
        /// the editor.
        /// </summary>
        public float executableCeilingViewpointY = 0.25f;

        //============

        public UIGamePlayHotkeyController hotkeyCtrl;

        private UIPlayerInfoController uiPlayerInfoCtrl;
        private UIKeywordController uiKeywordCtrl;

        private UIEffectController uiEffectCtrl;

        private UINotificationController uiNotiCtrl;

        [HideInInspector]
        public UIDragCardController uiDragCardCtrl;

        private UIRootController uiDragCardHintLineCtrl;

        private GamePlayController gamePlayCtrl;

        [HideInInspector]
        public UIEquipmentGroup uiEquipGroup;

        [HideInInspector]
        public UIItemPackView uiItemPackView;

        /// <summary>
        /// The current selection. In normal play ConfirmCard clears it before adding, so it holds
        /// at most one entry. In select-hand-cards mode it collects every toggled-on card until the
        /// confirm button copies them out.
        /// </summary>
        List<IUIEquippable> confirmedCards = new List<IUIEquippable>();

        /// <summary>
        /// Set by InitPlayerRound and cleared by FreePlayerRound. It is called with the card whose
        /// action map should be shown, or with null to clear the map.
        /// </summary>
        private System.Action<Card> onShowActionMap;

		/// <summary>
		/// A hover cooldown. FixedUpdate counts it down and EnterCard ignores hovers while it is
		/// above zero; a finished swap sets it to 0.1 seconds.
		/// </summary>
		private float enterCardCDTimer;

		/// <summary>
		/// True between StartPlayerRoundStyle and StopPlayerRoundStyle. EnterCard, ExitCard,
		/// ConfirmCard and DeconfirmCard do nothing while it is false.
		/// </summary>
		private bool isInPlayerRound;

        /// <summary>
        /// The panel's resting anchored Y, captured once in Awake. Both round-style methods tween
        /// relative to it, so repeated rounds do not drift.
        /// </summary>
        private float uiBottomPanelOriginY;

        /// <summary>
        /// The UI item the current drag started from. DoBeginDrag sets it only when the drag is
        /// accepted, and DoEndDrag returns early while it is null, so a rejected begin-drag also
        /// makes its end-drag a no-op.
        /// </summary>
        private IUIEquippable usingDragCardItem;

        /// <summary>
        /// True while the drag shows a hint line from the card to the pointer instead of a floating
        /// copy of the card. It is set for cards that cannot be played just by dropping them in the
        /// executable area.
        /// </summary>
        private bool isStartDragCardHintLine;

        //=========以下是選擇卡片模式
        private bool isSelectHandCardsMode;

        /// <summary>
        /// A negative value lets IsOkToConfirm accept any number of selected cards. Zero or more
        /// requires exactly that many.
        /// </summary>
        private int requireSelectCnt;

        /// <summary>
        /// The cards that may be toggled during select-hand-cards mode, supplied by the caller of
        /// PlaySelectHandCardsMode.
        /// </summary>
        private List<Card> _selectableCards;

        /// <summary>
        /// The caller's own list. The confirm handler appends the chosen cards to it, which is how
        /// the coroutine returns its result.
        /// </summary>
        private List<Card> _selectedCards;

        /// <summary>
        /// Used as a composite format string, with {0} for the number currently selected and {1}
        /// for the required number.
        /// </summary>
        private string selectHandCardsTitle = string.Empty;

        //==========

        private void Awake()
        {
            // Captured before any round-style tween moves the panel, so it holds the layout's
            // original height.
            uiBottomPanelOriginY = uiBottomPanel.anchoredPosition.y;
        }

        void FixedUpdate()
        {
            // Keeps falling below zero between swaps; callers only check whether it is greater
            // than zero.
            enterCardCDTimer -= Time.fixedDeltaTime;
        }

        /// <summary>
        /// Caches the shared controllers from the root UI controller. The hover handlers and
        /// InitOnGamePlay use these fields, so this call has to come first.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            this.uiPlayerInfoCtrl = uiRootCtrl.uiPlayerInfoCtrl;
            this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
            this.uiEffectCtrl = uiRootCtrl.uiEffectCtrl;
            this.uiNotiCtrl = uiRootCtrl.uiNotificationCtrl;

            this.uiDragCardCtrl = uiRootCtrl.uiDragCardCtrl;

            // The root controller itself draws the drag hint line, so it is kept under a second
            // field name.
            this.uiDragCardHintLineCtrl = uiRootCtrl;

            this.hotkeyCtrl = new UIGamePlayHotkeyController(this, MainController.instance.hotkeyDB);

            this.uiEndTurnView.Init();
            this.uiCardOfTile.Init();

            this.uiAtmosphereView.ResetUIAtmosphereView();

            // The bottom panel stays non-interactable until StartPlayerRoundStyle enables it.
            this.uiBottomCanvasGroup.DisableInteractable();

            this.uiCardOfThisTileCtrl.Init();
        }

        /// <summary>
        /// Binds this view to one game session. Callbacks are set on views that exist for the whole
        /// game; the equipment and item-pack callbacks are bound per round in StartPlayerRoundStyle
        /// instead.
        /// </summary>
        public void InitOnGamePlay(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;

            this.uiCardView.Init();

            // Hand cards get enter, exit and pointer-down handlers. The null slots leave those
            // pointer events without a handler here.
            this.uiCardView.SetPointerCallbacks(OnHandCardEnter, OnHandCardExit, null, OnHandCardDown, null);

            this.uiCardView.SetDragCallbacks(OnHandCardDrag, null, OnHandCardBeginDrag, OnHandCardEndDrag, null);

            // The select-hand-cards view only reports a confirm click; whether confirming is
            // allowed is checked in OnSelectHandCardsConfirmClick.
            this.uiSelectHandCardsView.Init(OnSelectHandCardsConfirmClick);

            this.uiCardOfTile.SetBorderCallbacks(OnCardOfTileBorderClick, null, null, OnCardOfTileBorderDrop);

            this.uiCardOfTile.SetPointerCallbacks(OnCardOfTileEnter, OnCardOfTileExit, null, OnCardOfTileDown);

            this.uiCardOfTile.SetDragCallbacks(OnCardOfTileDrag, null, OnCardOfTileBeginDrag, OnCardOfTileEndDrag, null);

            //======牌堆介面=======
            this.drawPileBtn.SetCallback(OnDrawPileClick);
            // Each pile button needs a UIPointEnterExitHandler component on the same GameObject.
            // GetComponent returns null otherwise, and the call on this line would then throw.
            this.drawPileBtn.GetComponent<UIPointEnterExitHandler>().SetCallbacks(OnDrawPileEnter, OnDrawPileExit);

            this.discardPileBtn.SetCallback(OnDiscardPileClick);
            this.discardPileBtn.GetComponent<UIPointEnterExitHandler>().SetCallbacks(OnDiscardPileEnter, OnDiscardPileExit);

            this.exhaustPileBtn.SetCallback(OnExhaustPileClick);
            this.exhaustPileBtn.GetComponent<UIPointEnterExitHandler>().SetCallbacks(OnExhaustPileEnter, OnExhaustPileExit);
            //====================
            this.uiComboCtrl.InitOnGamePlay();

            //======knight介面=======
            this.uiPlayerInfoCtrl.CreateView();
            // The player info view must be created before its equipment group and item pack view
            // can be fetched on the lines below.
            this.uiPlayerInfoCtrl.DisableInteractable();

            this.uiEquipGroup = this.uiPlayerInfoCtrl.GetEquipGroup();

            this.uiItemPackView = this.uiPlayerInfoCtrl.GetItemPackView();
            // The item pack view is initialised here, once per game session; FreeOnGamePlay frees
            // its cards.
            this.uiItemPackView.Init();

            //=================
            this.uiAtmosphereView.ResetUIAtmosphereView();

            this.uiBottomCanvasGroup.DisableInteractable();

            // Hover tooltips for the energy, hand-limit and draw-count icons; each exit handler
            // hides the tooltip with a 0.5-second fade.
            this.energyBorder.SetCallbacks(OnEnergyEnter, OnEnergyExit);
            this.handLimitIcon.SetCallbacks(OnHandLimitEnter, OnHandLimitExit);
            this.drawHandIcon.SetCallbacks(OnDrawHandEnter, OnDrawHandExit);
        }

        /// <summary>
        /// Every label is hidden first and shown again only when isShow is true, so passing false
        /// leaves all hotkey labels hidden. The hand view takes the inverted flag as its hide
        /// argument.
        /// </summary>
        public void UpdateAllHotkeys(bool isShow)
        {
            this.uiCardView.UpdateHotkeyTexts(this.hotkeyCtrl.handHotkeyDatas, !isShow);

            this.UpdateEquipmentsHotkey(isShow);
            this.UpdateItemPackHotkey(isShow);

            this.uiCardOfTile.hotkeyText.HideHotkey();
            if (isShow)
            {
                // The tile card and the end-turn button each use a single fixed hotkey entry; the
                // equipment and item-pack labels are handled by their own update methods.
                var hotkeyData = this.hotkeyCtrl.hotkeyDB.GetHotkeyData(Hotkey.UIGamePlay_CardOfTile);
                this.uiCardOfTile.hotkeyText.SetHotkey(hotkeyData.GetHotkeyText());
                this.uiCardOfTile.hotkeyText.ShowHotkey();
            }

            this.uiEndTurnView.hotkeyText.HideHotkey();
            if (isShow)
            {
                var hotkeyData = this.hotkeyCtrl.hotkeyDB.GetHotkeyData(Hotkey.UIGamePlay_EndTurnBtnUp);
                this.uiEndTurnView.hotkeyText.SetHotkey(hotkeyData.GetHotkeyText());
                this.uiEndTurnView.hotkeyText.ShowHotkey();
            }
        }

        private void OnExhaustPileExit(GameObject obj)
        {
            // All tooltip exit handlers in this class hide with the same 0.5-second fade.
            this.uiKeywordCtrl.Hide(0.5f);
        }

        private void OnExhaustPileEnter(GameObject obj)
        {
            // The tooltip is anchored at the pile button's world position with a 50-unit offset.
            // The exhaust and discard piles use the ShowNegative variant; the draw pile uses Show.
            var pos = obj.transform.position;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_ExhaustPile);
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_ExhaustPileSub);

            this.gamePlayCtrl.uiRootCtrl.uiKeywordCtrl.ShowNegative(pos, title, desc, 50, 0);
        }

        private void OnDiscardPileExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        private void OnDiscardPileEnter(GameObject obj)
        {
            var pos = obj.transform.position;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_DiscardPile);
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_DiscardPileSub);

            this.gamePlayCtrl.uiRootCtrl.uiKeywordCtrl.ShowNegative(pos, title, desc, 50, 0);
        }

        private void OnDrawPileExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        private void OnDrawPileEnter(GameObject obj)
        {
            // Same layout as the discard and exhaust tooltips, but with the plain Show call.
            Vector3 pos = obj.transform.position;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_DrawPile);
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_DrawPileSub);

            this.gamePlayCtrl.uiRootCtrl.uiKeywordCtrl.Show(pos, title, desc, 50, 0);
        }

        // Card Drag 拖曳牌出來使用
        //  刷新所有有關係的UI
        private void DoBeginDrag(IUIEquippable cardItem)
		{
			// Called when a drag starts from the hand, the tile card, an equipment slot or an item
			// slot. Starting a drag also selects the card through ConfirmCard, so a card that
			// fails the energy check, or any drag outside the player round, is stopped here and
			// nothing follows the pointer.
			if (this.isSelectHandCardsMode)
				return;

			var card = cardItem.GetCard();
			if (card == null)
				return;

			// ConfirmCard shows its own error text and sound when the card lacks energy, so this
			// method simply returns.
			if (!this.ConfirmCard(cardItem))
				return;

			var charaAct = this.gamePlayCtrl.charaAct;
			if (charaAct == null)
				return;

            //如果牌是Item 或者 可以直接使用
            if (card.data.IsItem() || charaAct.CanUseByDropInExecutableArea(card))
            {
                // Items, and cards that play just by being dropped in the executable area, get a
                // floating copy that follows the pointer. The copy's numbers are computed for the
                // current arena and hero, and the original item is hidden while the drag lasts.
                this.uiDragCardCtrl.ShowDragingCard(card);

                ArenaInfo arenaInfo = charaAct.arenaInfo;
                CharacterBase charBase = charaAct.charaBase;
                this.uiDragCardCtrl.UpdateDragingCardNumberByEnvironment(card, arenaInfo, charBase, gamePlayCtrl.cardCtrl);

                this.usingDragCardItem = cardItem;
                this.usingDragCardItem.HideCard();

                this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UICard_BeginDrag);
                return;
            }

            //這裡是 不可以直接可以直接使用而可以拖曳回手牌的牌
            this.isStartDragCardHintLine = true; //等進入區域判斷
            // Other cards stay where they are and switch to hint-line mode at once. Recording
            // usingDragCardItem lets DoEndDrag clean up afterwards.
            this.usingDragCardItem = cardItem;
        }

        // Card EndDrag 丟牌結束＝＞使用牌
        private void DoEndDrag(PointerEventData eventData)
		{
			// A null usingDragCardItem means DoBeginDrag rejected this drag, so there is nothing
			// to execute or restore.
			if (this.usingDragCardItem == null)
				return;

			var dragingCardItem = this.uiDragCardCtrl.dragItem.cardItem;
			bool isExecuteSuccess = false;

			// An action is attempted only when the pointer is released inside the executable area.
			// A release anywhere else counts as a failure and the card goes back to its place.
			if (IsEnterExecutableArea(eventData))
			{
				isExecuteSuccess = this.gamePlayCtrl.DoActionOnDrapToExecuteArea(dragingCardItem);
			}

			DoAfterExecuteOnDrag(dragingCardItem, isExecuteSuccess);
		}

        private void DoAfterExecuteOnDrag(UICardItem dragingCardItem, bool isExecuteSuccess)
        {
            // Shared by the executable-area drop and the reload drop. It ends the drag visuals,
            // then either plays the card's exit animation or restores the original item.
            if (dragingCardItem == null)
                return;

            var card = dragingCardItem.GetCard();

            // On success, a separate effect item is taken from the drag controller so that the
            // animation and its recycle callback do not hold on to the drag item.
            if (isExecuteSuccess
                && card != null)
            {
                PlayedCardToType playedTo = this.gamePlayCtrl.cardCtrl.GetPlayHandCardTo(card);

                //創一個新的DragCardItem去執行播動畫 避免影響了新的動作

                ArenaInfo arenaInfo = null;
                CharacterBase heroChar = null;
                if (this.gamePlayCtrl.charaAct != null)
                {
                    arenaInfo = this.gamePlayCtrl.charaAct.arenaInfo;
                    heroChar = this.gamePlayCtrl.charaAct.charaBase;
                }

                UICardItem playEffCardItem = this.uiDragCardCtrl.GetPlayEffectCardItem(dragingCardItem, arenaInfo, heroChar, this.gamePlayCtrl.cardCtrl);

                if (playEffCardItem != null)
                {
                    this.PlayCardEffect(playEffCardItem, playedTo, () =>
                    {
                        //==
                        this.uiDragCardCtrl.RecyclePlayEffectCardItem(playEffCardItem);
                    });
                }

                this.uiDragCardCtrl.StopDragingCard();
                this.uiDragCardCtrl.HideDragingCard(false);

            }
            else
            {
                this.uiDragCardCtrl.StopDragingCard();
                this.uiDragCardCtrl.HideDragingCard(true);
            }

            // The hint-line flag is read before it is reset, so the end-drag sound below can be
            // skipped for hint-line drags.
            var tmpIsStartDragHintLine = this.isStartDragCardHintLine;
            this.isStartDragCardHintLine = false;

            this.uiDragCardHintLineCtrl.HideDragCardHintLine();

            //====
            if (this.isSelectHandCardsMode)
                return;

            //====
            if (usingDragCardItem == null)
                return;

            // Only a failed drag re-shows the original item; after a successful play it stays
            // hidden. The end-drag sound plays only when the card was a floating copy and not a
            // hint line.
            if (!isExecuteSuccess
                && usingDragCardItem.GetCard() != null)
            {
                usingDragCardItem.ShowCard();
                if (!tmpIsStartDragHintLine)
                {
                    this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UICard_EndDrag);
                }
            }

            this.usingDragCardItem = null;
        }

        private bool IsEnterExecutableArea(PointerEventData eventData)
        {
            // The release point is converted to main-camera viewport units and compared with the
            // fixed rectangle. For example, on a 1920x1080 screen a release at (960, 540) maps to
            // (0.5, 0.5), which is inside; a release at (100, 540) maps to x of about 0.05, which
            // is below 0.2 and so outside.
            Vector3 eventPos = this.gamePlayCtrl.cameraCtrl.mainCam.ScreenToViewportPoint(eventData.position);
            if (eventPos.y >= this.executableCeilingViewpointY
                && eventPos.x >= this.executableMinViewpointX
                && eventPos.x <= this.executableMaxViewpointX)
                return true;
            else
                return false;
        }

        private void DoDragCardFromEquippable(IUIEquippable cardItem, PointerEventData eventData)
        {
            // Runs on every drag frame for tile, equipment and item cards. It only acts on cards
            // that can be used actively but not simply by dropping them; drop-usable cards keep
            // following the pointer as the floating copy.
            if (cardItem == null)
                return;

            var card = cardItem.GetCard();
            if (card == null)
                return;

            if (!card.data.CanUseActive())
                return;

            var charaAct = this.gamePlayCtrl.charaAct;
            if (charaAct == null)
                return;

            if (charaAct.CanUseByDropInExecutableArea(card))
                return;

            //========以上牌可以從手牌區點杵出來===順利拖曳出來
            //接下來 進出 executableArea會 開關的提示線

            if (isStartDragCardHintLine)
            {
                // Once hint-line mode is on, each frame only redraws the line to the pointer.
                ShowDragCardHintLine();
                return;
            }

            // A card whose drag began with a floating copy switches to hint-line mode the first
            // time the pointer enters the executable area. The floating copy is removed, and the
            // original is shown again with its light border. Leaving the area afterwards does not
            // switch it back.
            if (this.IsEnterExecutableArea(eventData))
            {
                this.isStartDragCardHintLine = true;

                this.usingDragCardItem = cardItem;
                this.uiDragCardCtrl.StopDragingCard();
                this.uiDragCardCtrl.HideDragingCard(true);

                this.usingDragCardItem.ShowCard();
                this.usingDragCardItem.ShowLightBorder();

                ShowDragCardHintLine();
            }
        }

        private void ShowDragCardHintLine()
        {
            // The line runs from the dragged item's effect-text position to the pointer projected
            // onto the UI camera. Nothing is drawn unless hint-line mode is on and a drag item
            // exists.
            if (!this.isStartDragCardHintLine)
                return;

            if (this.usingDragCardItem == null) return;

            Vector3 lineStartPos = this.usingDragCardItem.GetEffTextPos();
            Vector3 lineEndPos = this.gamePlayCtrl.cameraCtrl.GetMousePointOnUICam();
            this.uiDragCardHintLineCtrl.ShowDragCardHintLine(lineStartPos, lineEndPos);
        }

        //====Hand Cards

        private void OnHandCardDrag(UICardItem cardItem, PointerEventData eventData)
        {
            // Hand drags only redraw the hint line; unlike tile, equipment and item drags, they
            // never switch to hint-line mode halfway through.
            ShowDragCardHintLine();
        }

        private void OnHandCardBeginDrag(UICardItem cardItem, PointerEventData eventData)
        {
            DoBeginDrag(cardItem);
        }

        private void OnHandCardEndDrag(UICardItem cardItem, PointerEventData eventData)
        {
            DoEndDrag(eventData);
        }

        //===CardOfTile==========
        private void OnCardOfTileDrag(UICardItem cardItem, PointerEventData eventData)
        {
            DoDragCardFromEquippable(cardItem, eventData);
        }

        private void OnCardOfTileBeginDrag(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoBeginDrag(cardItem);
        }

        private void OnCardOfTileEndDrag(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoEndDrag(eventData);
        }

        //=====================================================
        //====Equip Card Left==========
        private void OnEquipCardLeftDrag(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoDragCardFromEquippable(cardItem, eventData);
        }

        private void OnEquipCardLeftBeginDrag(UICardItem cardItem, PointerEventData eventData)
        {
            // A slot already used this round, or locked against unequipping, shows the matching
            // message and does not start the drag. Because usingDragCardItem stays null, the
            // end-drag handler then returns at once.
            EquippableCantSwapType cantSwapType;
            if ( this.equippableCharaEquipLeft.IsUsedInRound( out cantSwapType ) )
            {
                this.PlayTextEff_ForCantSwapEquipemnt(cantSwapType, this.uiEquipGroup.leftEquip);
                return;
            }

            this.DoBeginDrag(cardItem);
        }

        private void OnEquipCardLeftEndDrag(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoEndDrag(eventData);
        }

        //====Equip Card Right=========
        private void OnEquipCardRightDrag(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoDragCardFromEquippable(cardItem, eventData);
        }

        private void OnEquipCardRightBeginDrag(UICardItem cardItem, PointerEventData eventData)
        {
            EquippableCantSwapType cantSwapType;
            if (this.equippableCharaEquipRight.IsUsedInRound(out cantSwapType))
            {
                this.PlayTextEff_ForCantSwapEquipemnt(cantSwapType, this.uiEquipGroup.rightEquip);
                return;
            }

            this.DoBeginDrag(cardItem);
        }

        private void OnEquipCardRightEndDrag(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoEndDrag(eventData);
        }

        //=====================================================

        //====Small Item=========
        private void OnSmallDrag(UISmallCard smallItem, PointerEventData eventData)
        {
            this.DoDragCardFromEquippable(smallItem, eventData);
        }

        private void OnSmallBeginDrag(UISmallCard smallItem, PointerEventData eventData)
        {
            this.DoBeginDrag(smallItem);

            // The floating copy is switched to the small-card look, because the drag started from
            // the item pack.
            this.uiDragCardCtrl.ChangeToSmallCard();
        }

        private void OnSmallEndDrag(UISmallCard smallItem, PointerEventData eventData)
        {
            this.DoEndDrag(eventData);
        }

        //====Area Drag========================
        private void OnItemPackAreaEnter(GameObject obj)
        {
            // Only reacts while a drag is in progress: over the item pack area the floating copy
            // is shown as a small card, and leaving the area restores the full card look.
            if (this.usingDragCardItem == null)
                return;

            this.uiDragCardCtrl.ChangeToSmallCard();
        }

        private void OnItemPackAreaExit(GameObject obj)
        {
            if (this.usingDragCardItem == null)
                return;

            this.uiDragCardCtrl.ResumeGeneralCardItem();
        }

        //=============================
        // Card Swap ＆ Card Reload Effect

        public bool DoCardItemSwap(IEquippableSlot dstSlot)
        {
            // The card to move is the first confirmed card, not the drag item. That lets a plain
            // click on a highlighted slot border swap the selected card, just as a drop does.
            if (dstSlot == null)
                return false;

            var srcCardItem = this.GetFirstConfirmedCardItem();
            var srcSlot = GetEquippableSlot(srcCardItem);

            //=========
            if (!this.CanSwapEquip(srcCardItem, srcSlot, dstSlot))
            {
                // Any refusal shows the hand-slot warnings, and these appear only if a hand slot
                // was used this round; other refusals give no message.
                this.ShowWarningTextOnTwoHandIsUsedInRound();
                return false;
            }

            //=========

            this.TryDoWarningPushOutItems(dstSlot, srcCardItem, () =>
            {
                // The move may wait behind a confirmation dialog, so true means the swap was
                // started or queued, not that it has already happened.
                this.UpdateChangeCardToOtherPlaces(dstSlot, srcCardItem);
            });

            return true;
        }

        private bool DoReloadEquipmentOnDrop(IEquippableSlot dstSlot)
        {
            // Dropping onto an equipment slot first tries to reload the card in that slot. This
            // applies only when the slot's card needs reloading and the floating copy shows the
            // same card the drag started from. A false result, including a failed reload, makes
            // the caller try a swap instead.
            if (usingDragCardItem == null)
                return false;

            if (dstSlot == null)
                return false;

            Card dstCard = dstSlot.GetCard();
            if (dstCard == null)
                return false;

            if (!dstCard.IsNeedReload())
                return false;

            // == 以下是能拖曳裝備到裝備處 重新Reload
            var dragingCardItem = this.uiDragCardCtrl.dragItem.cardItem;

            if (dragingCardItem == null)
                return false;

            if (this.usingDragCardItem.GetCard() != dragingCardItem.GetCard())
                return false;

            bool isExecuteSuccess = this.gamePlayCtrl.DoActionOnDropEquipment(dragingCardItem);
            this.DoAfterExecuteOnDrag(dragingCardItem, isExecuteSuccess);

            return isExecuteSuccess;
        }

        private void OnCardOfTileBorderDrop(GameObject go, PointerEventData eventData)
        {
            // Dropping on the tile card's border moves the selected card onto the tile slot.
            this.DoCardItemSwap(this.equippableCardOfTile);
        }

        private void OnEquipBorderLeftDrop(UICardItem cardItem, PointerEventData eventData)
        {
            //doreload 如果有牌需要 reload 會開始執行 reload
            if (this.DoReloadEquipmentOnDrop(this.equippableCharaEquipLeft)) return;

            this.DoCardItemSwap(this.equippableCharaEquipLeft);
        }

        private void OnEquipBorderRightDrop(UICardItem cardItem, PointerEventData eventData)
        {
            //doreload 如果有牌需要 reload 會開始執行 reload
            if (this.DoReloadEquipmentOnDrop(this.equippableCharaEquipRight)) return;

            this.DoCardItemSwap(this.equippableCharaEquipRight);
        }

        private void OnSmallItemBorderDrop(UISmallItem smallItem, PointerEventData eventData)
        {
            // Dropping on an item slot's border swaps the selected card into that slot.
            this.DoSmallItemSwap(smallItem);
        }

        //==

        public void FreeOnGamePlay()
        {
            // Unbinds the session. Callers must not trigger any handler that reads gamePlayCtrl
            // after this.
            this.gamePlayCtrl = null;

            this.uiItemPackView.FreeCards();
        }

        public void EnableCanvasGroup()
        {
            rootCanvasGroup.EnableInteractable();
        }

        public void DisableCanvasGroup()
        {
            rootCanvasGroup.DisableInteractable();
        }

        public void ShowCanvasGroup(float duration)
        {
            // Running tweens on the group are killed first, so a hide still in progress cannot
            // fight the new fade; the fade then always starts from fully transparent.
            DOTween.Kill(this.rootCanvasGroup);
            this.rootCanvasGroup.alpha = 0.0f;
            this.rootCanvasGroup.DOFade(1.0f, duration);
        }

        public void HideCanvasGroup(float duration = 0.5f)
        {
            // Fades from whatever alpha the group has now, with a default of half a second.
            rootCanvasGroup.DOFade(0.0f, duration);
        }

        //=============手牌區
        public void SortHandCards(List<UICardItem> newCards = null)
        {
            // After the hand is laid out again, the hotkey labels are reapplied, hidden when the
            // player's options turn hotkeys off.
            this.uiCardView.SortHandCards(newCards);

            var isHide = !MainController.instance.optionInfo.isShowHotkey;
            this.uiCardView.UpdateHotkeyTexts(this.hotkeyCtrl.handHotkeyDatas, isHide);
        }

        public UICardItem AddCardToHand(Card card)
        {
            // The item comes from the hand view's pool and starts hidden; showing and placing it
            // is left to the caller.
            var cardItem = this.uiCardView.GetNewUICardItem();

            cardItem.SetCard(card);

            cardItem.HideCard();

            return cardItem;
        }

        public void ResetUsingCardItemsFromHand(List<Card> handCards)
        {
            // Recycles every pooled hand item whose card is no longer in handCards. The match uses
            // List.Contains on the Card objects.
            for (int i  =this.uiCardView.usingCardItems.Count-1; i >= 0; i--)
            {
                var item = this.uiCardView.usingCardItems[i];

                var card = item.GetCard();
                if (!handCards.Contains(card))
                {
                    this.uiCardView.RecycleCardImmediate(item);
                }
            }
        }

        public void ForceRecycleUICardItem(UICardItem cardItem)
        {
            // Removes the item from the live hand list when it is there, then recycles it either
            // way.
            if (this.uiCardView.usingCardItems.Contains(cardItem))
            {
                this.uiCardView.usingCardItems.Remove(cardItem);
            }

            this.uiCardView.RecycleCardImmediate(cardItem);
        }

        //===
        public UICardItem PlayAndRecycleCardFromHand(Card card, PlayedCardToType playedTo)
        {
            // Looks up the hand item by card reference. A null result is only logged, because the
            // card may have been played from somewhere other than the hand.
            var removeCardItem = this.uiCardView.usingCardItems.Find(obj => obj.GetCard()==card);
            if (removeCardItem == null)
            {
                //找不到 可能是沒手牌的Item在用
                Debug.Log("PlayAndRecycleCardFromHand cardItem is null: " + card.title);
                return null;
            }

            // The item leaves the live hand list at once, so later sorts and refreshes skip it
            // during its animation. It is made non-interactable and only goes back to the pool in
            // the animation's end callback.
            this.uiCardView.usingCardItems.Remove(removeCardItem);

            removeCardItem.DisableInteractable();
            removeCardItem.FreeCard();

            this.PlayCardEffect(removeCardItem, playedTo, () =>
            {
                this.uiCardView.RecycleFromCardPool(removeCardItem);
            });

            return removeCardItem;
        }

        public void PlayCardEffect(UICardItem uiCardItem, PlayedCardToType playedTo, TweenCallback onEndAni)
        {
            // Cards sent to Recycle play the 0.8-second destroy animation; every other destination
            // plays the normal play animation. Both paths run onEndAni and hide the hotkey label.
            if (playedTo == PlayedCardToType.Recycle)
            {
                uiCardItem.PlayDestroyAni(0.8f, onEndAni);
            }
            else
            {
                uiCardItem.PlayCardAni(onEndAni);
            }

            uiCardItem.HideHotkey();
        }

        private void UpdateHandCardView(UICardItem item, ArenaInfo arenaInfo, CharacterBase srcChara)
        {
            if (item == null)
                return;

            var card = item.GetCard();
            if (card == null)
                return;

            // The card is dimmed when the hero cannot pay its energy cost in the current arena.
            bool isDisable = !card.HasEnoughEnergyToPlay(arenaInfo, srcChara);
            item.UpdateCardVisual(card, isDisable);
        }

        public void UpdateSelectedHandCardViews(CharacterAction charaAct, TileUnit dstTile)
        {
            if (charaAct == null)
                return;

            if (dstTile == null)
                return;

            var dstChar = dstTile.charaBase;

            // Confirmed entries that are not UICardItem, such as item-pack small cards, become
            // null through the cast and are skipped by the null check in
            // UpdateCardItemNumbersByEnvironment.
            foreach (var cardItem in this.confirmedCards)
            {
                var item = cardItem as UICardItem;
                this.UpdateCardItemNumbersByEnvironment(item, charaAct, dstChar);
            }
        }

        /// <summary>
        /// Recomputes the selected cards' numbers without a target, undoing the values
        /// UpdateSelectedHandCardViews showed for a hovered tile.
        /// </summary>
        public void ResumeSelectedHandCardViews(CharacterAction charaAct)
        {
            if (charaAct == null)
                return;

            foreach (var cardItem in this.confirmedCards)
            {
                var item = cardItem as UICardItem;
                this.UpdateCardItemNumbersByEnvironment(item, charaAct);
            }
        }

        private void UpdateCardItemNumbersByEnvironment(UICardItem item, CharacterAction charaAct, CharacterBase dstChar=null)
        {
            if (item == null) return;

            var card = item.GetCard();
            if (card == null)
                return;

            ArenaInfo arenaInfo = null;
            CharacterBase heroChar = null;
            if (charaAct != null)
            {
                arenaInfo = charaAct.arenaInfo;
                heroChar = charaAct.charaBase;
            }

            // Targeting the hero itself is treated as having no target, so a card aimed at the
            // hero shows the same numbers as one with no target.
            if (dstChar != null && dstChar == heroChar)
                dstChar = null;

            item.UpdateEnergy(card, arenaInfo, heroChar);

            // Numbers are computed from the hero, the optional target, the arena and the card
            // controller. With a null charaAct, the hero and arena are null as well.
            CardNumberEnvironment env = new CardNumberEnvironment(heroChar, dstChar, arenaInfo, this.gamePlayCtrl.cardCtrl);
            item.UpdateMainNumberByEnvironment(card, env);
        }

        private void UpdateCardItemIncreaseOnByEnvironment(UICardItem item, CharacterAction charaAct)
        {
            if (item == null) return;

            var card = item.GetCard();
            if (card == null)
                return;

            if (charaAct == null)
                return;

            var arenaInfo = charaAct.arenaInfo;
            var heroChar = charaAct.charaBase;

            item.UpdateIncreaseOnByEnvironment(card, heroChar, arenaInfo);
        }

        /// <summary>
        /// 刷新細節 ex. 如果卡需要的能量值大於可使用值 以暗色光顯示
        /// </summary>
        public void UpdateHandCardViews(CharacterAction charaAct)
		{
			if (charaAct == null)
				return;

			// Each live hand item gets three passes: dimming by energy, main numbers and energy,
			// then the increase markers.
			foreach (var item in this.uiCardView.usingCardItems)
			{
                this.UpdateHandCardView(item, charaAct.arenaInfo, charaAct.charaBase);
                this.UpdateCardItemNumbersByEnvironment(item, charaAct);
                this.UpdateCardItemIncreaseOnByEnvironment(item, charaAct);
            }
		}

        public void UpdateHandCardMainNumbersByEnvironment(ArenaInfo arenaInfo, CharacterBase heroChar, CardController cardCtrl)
        {
            // Refreshes energy and main numbers with no target, using the caller's arena and hero
            // instead of a CharacterAction.
            var env = new CardNumberEnvironment(heroChar, null, arenaInfo, cardCtrl);

            foreach (var item in this.uiCardView.usingCardItems)
            {
                var card = item.GetCard();
                if(card != null)
                {
                    item.UpdateEnergy(card, arenaInfo, heroChar);
                    item.UpdateMainNumberByEnvironment(card, env);
                }
            }
        }

        public void SetHandCardViewsUnselectable()
        {
            foreach (var item in this.uiCardView.usingCardItems)
            {
                var card = item.GetCard();
                if (card != null && card.data != null)
                {
                    // Recolours every hand card with the unselectable flag set; cards without data
                    // are skipped.
                    item.UpdateColor(card.data, card.attColor, true);
                }
            }
        }

        /// <summary>
        /// Example: 2 of 4 energy gives the text "2/4", white digits and the light fading to alpha
        /// 0.5 (InverseLerp of 2 between 0 and 4). At 0 energy the digits turn red and the fire
        /// fades out. A maximum of 0 or less keeps the light at 0, and because InverseLerp clamps,
        /// values above the maximum give 1.
        /// </summary>
        public void UpdateEnergyNumber(int currentEnergy, int maxEnergyCnt)
        {
            //====update text
            if (currentEnergy <= 0)
            {
                this.energyNumber.color = Color.red;

                // The fire only fades when it is not already at the target alpha, which avoids
                // restarting the same tween on every update.
                if (this.energyFireCanvasGroup.alpha > 0f)
                {
                    this.energyFireCanvasGroup.DOFade(0.0f, 0.5f).SetEase(Ease.InOutSine);
                }
            }
            else
            {
                this.energyNumber.color = Color.white;

                if (this.energyFireCanvasGroup.alpha < 1f)
                {
                    this.energyFireCanvasGroup.DOFade(1.0f, 0.5f).SetEase(Ease.InOutSine);
                }
            }

            //update light
            var t = 0.0f;
            if (maxEnergyCnt > 0)
            {
                t = Mathf.InverseLerp(0, maxEnergyCnt, currentEnergy);
            }

            this.energyLight.DOFade(t, 0.5f).SetEase(Ease.InOutSine);
            //=================

            this.energyNumber.text = string.Format("{0}/{1}", currentEnergy, maxEnergyCnt);
        }

        public Vector3 GetEnergyNumberPos()
        {
            return this.energyNumber.transform.position;
        }

         public void OnCancelConfirmCards()
         {
            this.CancelAllConfirmedCards();

            // The null call clears the action map after the selection is dropped.
            this.onShowActionMap?.Invoke(null);
         }

         public void UpdateCoineAmount(int coinAmount)
         {
            uiPlayerInfoCtrl.UpdateCoinNumber(coinAmount);
         }

        public void UpdateHandLimitNumber(int currentHandCardCnt, int limitNum)
        {
            this.handLimitNumber.text = string.Format("{0}/{1}", currentHandCardCnt, limitNum);
        }

        public void UpdateDrawCardCntNumber(int drawCardCnt)
        {
            this.drawHandNumber.text = (drawCardCnt).ToString();
        }

        public GameObject GetDrawPileObj()
        {
            return drawPileBtn.gameObject;
        }

        public GameObject GetDiscardPileObj()
        {
            return discardPileBtn.gameObject;
        }

        public GameObject GetExhaustPileObj()
        {
            return exhaustPileBtn.gameObject;
        }

        /// <summary>
        /// Sets up a hero turn: select mode is reset and the action-map callback is stored.
        /// Matching FreePlayerRound drops the callback and the selection.
        /// </summary>
        public void InitPlayerRound(System.Action<Card> onShowActionMap, UnityAction onEndTurnDone, UnityAction onEndTurnDown)
        {
            this.isSelectHandCardsMode = false;
            this.onShowActionMap = onShowActionMap;

            this.uiEndTurnView.InitPlayerRound(onEndTurnDone, onEndTurnDown);
        }

        public void FreePlayerRound()
        {
            this.onShowActionMap = null;

            this.uiEndTurnView.FreePlayerRound();

            CancelAllConfirmedCards();
        }

        /// <summary>
        /// Slides the bottom panel back to its resting height and makes it interactable. The
        /// equipment and item-pack callbacks are bound again here because StopPlayerRoundStyle
        /// cleans them.
        /// </summary>
        public void StartPlayerRoundStyle(CharacterBase theHero, float duration)
        {
            this.isInPlayerRound = true;

            // Example: with a resting Y of 0, the panel eases from -65 back to 0 over the given
            // duration with an overshoot.
            this.uiBottomPanel.DOAnchorPosY(this.uiBottomPanelOriginY, duration).SetEase(Ease.OutBack);

            this.uiBottomCanvasGroup.EnableInteractable();

            this.uiBottomCanvasGroup.DOFade(1f, duration).SetEase(Ease.InOutSine);
            //====uiBottomPanel
            this.uiCardView.SetPlayerRoundStyle(duration);
            this.uiCardOfTile.SetPlayerRoundStyle(duration);
            this.uiEquipGroup.SetPlayerRoundStyle(duration);
            this.uiEquipGroup.leftEquip.SetBorderCallbacks(OnEquipBorderLeftClick, null, null, OnEquipBorderLeftDrop);
            this.uiEquipGroup.leftEquip.SetCallbacks(OnEquipCardLeftEnter, OnEquipCardExit, null, OnEquipCardLeftDown, OnIncreaseLeftClick, OnIncreaseLeftEnter, OnIncreaseLeftExit);
            this.uiEquipGroup.leftEquip.SetDragCallbacks(OnEquipCardLeftDrag, null, OnEquipCardLeftBeginDrag, OnEquipCardLeftEndDrag, null);
            this.uiEquipGroup.rightEquip.SetBorderCallbacks(OnEquipBorderRightClick, null, null, OnEquipBorderRightDrop);
            this.uiEquipGroup.rightEquip.SetCallbacks(OnEquipCardRightEnter, OnEquipCardExit, null, OnEquipCardRightDown, OnIncreaseRightClick, OnIncreaseRightEnter, OnIncreaseRightExit);
            this.uiEquipGroup.rightEquip.SetDragCallbacks(OnEquipCardRightDrag, null, OnEquipCardRightBeginDrag, OnEquipCardRightEndDrag, null);
            this.uiItemPackView.SetPlayerRoundStyle(duration);
            this.uiItemPackView.SetBorderCallbacks(this.OnSmallItemBorderClick, this.OnSmallItemBorderDrop);
            this.uiItemPackView.SetCallbacks(this.OnSmallItemEnter, this.OnSmallItemExit, this.OnSmallItemDown);
            this.uiItemPackView.SetDragCallbacks(this.OnSmallDrag, null, this.OnSmallBeginDrag, this.OnSmallEndDrag, null);
            this.uiItemPackView.EnableAreaCollider(this.OnItemPackAreaEnter, this.OnItemPackAreaExit);
        }

        /// <summary>
        /// Clears selections and slot borders, then moves the panel 65 units below its resting Y
        /// and half-fades it. With the default duration of 0 these tweens finish at once. Cleaning
        /// the callbacks and disabling the area collider leave the equipment and item pack without
        /// input outside the player's turn.
        /// </summary>
        public void StopPlayerRoundStyle(float duration = 0f)
        {
            this.isInPlayerRound = false;

            this.DeselectAndHideLightBorderAllCards();
            this.ResumeAllEquippableBorder();

            this.uiBottomPanel.DOAnchorPosY(this.uiBottomPanelOriginY - 65f, duration).SetEase(Ease.InOutBack);

            this.uiBottomCanvasGroup.DisableInteractable();

            this.uiBottomCanvasGroup.DOFade(0.5f, duration).SetEase(Ease.OutQuart);
            //====uiBottomPanel
            this.uiCardView.SetNotPlayerRoundStyle(duration);
            this.uiCardOfTile.SetNotPlayerRoundStyle(new Vector2(100, 0), duration);
            this.uiEquipGroup.SetNotPlayerRoundStyle(duration);
            this.uiEquipGroup.leftEquip.CleanCallbacks();
            this.uiEquipGroup.rightEquip.CleanCallbacks();
            this.uiItemPackView.SetNotPlayerRoundStyle(duration);
            this.uiItemPackView.CleanCallbacks();
            this.uiItemPackView.DisableAreaCollider();
        }

        /// <summary>
        /// Set false on entry to select mode and true by the confirm handler; the coroutine below
        /// polls it.
        /// </summary>
        public bool isSelectHandCardModeDone { get; private set; }

        /// <summary>
        /// A coroutine that waits one frame at a time until a valid confirm, then leaves select
        /// mode with a 0.5-second fade. The chosen cards are appended to the selectedCards list
        /// passed in.
        /// </summary>
        public IEnumerator PlaySelectHandCardsMode(string title, int requireCnt, List<Card> selectableCards, List<Card> selectedCards)
        {
            this.InitSelectHandCardsMode(title, requireCnt, selectableCards, selectedCards);

            while (!this.isSelectHandCardModeDone)
            {
                yield return null;
            }

            this.FreeSelectHandCardsMode(0.5f);
        }

        private void InitSelectHandCardsMode(string title, int requireCnt, List<Card> selectableCards, List<Card> selectedCards)
        {
            // This flag sends hand hovers and clicks to the select-mode handlers and blocks tile,
            // equipment and item-pack input.
            this.isSelectHandCardsMode = true;

            this.selectHandCardsTitle = title;

            this.isSelectHandCardModeDone = false;
            this.requireSelectCnt = requireCnt;

            this._selectableCards = selectableCards;
            this._selectedCards = selectedCards;

            this.uiPlayerInfoCtrl.DisableInteractable();
            this.uiPlayerInfoCtrl.SetSiblingToDropingCard();

            // Any normal-mode selection is dropped, so confirmedCards starts empty and the first
            // description reads 0 selected.
            CancelAllConfirmedCards();

            //========
            this.UpdateSelectHandCardsDesc(this.confirmedCards.Count, requireCnt);

            // The selection panel takes input at once and fades in over 0.8 seconds.
            this.uiSelectHandCardsView.rootCanvasGroup.EnableInteractable();

            this.uiSelectHandCardsView.rootCanvasGroup.DOFade(1.0f, 0.8f);

            //====

            //update view
            var arenaInfo = this.gamePlayCtrl.arenaInfo;
            var heroChar = this.gamePlayCtrl.charaCtrl.GetHero();
            var cardCtrl = this.gamePlayCtrl.cardCtrl;
            var env = new CardNumberEnvironment(heroChar, null, arenaInfo, cardCtrl);

            // Hand cards outside selectableCards are drawn disabled, and every card's main number
            // is recomputed with the hero and no target.
            foreach (var item in this.uiCardView.usingCardItems)
            {
                var card = item.GetCard();
                if (card != null && card.data != null)
                {
                    var isDisable = !selectableCards.Contains(card);
                    item.UpdateCardVisual(card, isDisable, false, arenaInfo, heroChar);

                    item.UpdateMainNumberByEnvironment(card, env);
                }
            }
        }

        private void FreeSelectHandCardsMode(float duration)
        {
            // The selectable and selected lists are dropped, so the caller's selectedCards is no
            // longer touched after this.
            this.isSelectHandCardsMode = false;

            this._selectableCards = null;
            this._selectedCards = null;

            //==
            this.uiPlayerInfoCtrl.EnableInteractableOnlyRoot();
            this.uiPlayerInfoCtrl.ResumeSibling();

            // The selection highlights are cleared only here, after the results have been copied
            // out.
            this.uiCardView.DeselectAllCards();
            this.uiCardView.HideAllLightBorderCards();

            this.uiSelectHandCardsView.hintObj.SetActive(false);

            this.uiSelectHandCardsView.rootCanvasGroup.DisableInteractable();

            this.uiSelectHandCardsView.rootCanvasGroup.DOFade(0.0f, duration);
        }

        private bool IsOkToConfirm()
        {
            // Example with requireSelectCnt 2: 1 selected gives false, 2 gives true, and 3 gives
            // false again, because toggling has no upper limit. With -1, any count, including
            // zero, is accepted.
            if (this.requireSelectCnt < 0)
                return true;

            return this.confirmedCards.Count == this.requireSelectCnt;
        }

        public void UpdateSelectHandCardsDesc(int selectCnt, int requireCnt)
        {
            // The readiness hint and the title's colour-tag override follow IsOkToConfirm, which
            // reads the fields and not the parameters.
            if (this.IsOkToConfirm())
            {
                this.uiSelectHandCardsView.hintObj.SetActive(true);
                this.uiSelectHandCardsView.title.overrideColorTags = true;
            }
            else
            {
                this.uiSelectHandCardsView.hintObj.SetActive(false);
                this.uiSelectHandCardsView.title.overrideColorTags = false;
            }

            // string.Format throws a FormatException if the title uses a placeholder index above
            // {1}.
            var desc = string.Format(this.selectHandCardsTitle, selectCnt, requireCnt);

            // keyword replace for -c特性
            if (KeywordDatabase.instance != null)
            {
                // The CARD keyword in the text is expanded using the required count, but only when
                // the keyword database instance exists.
                desc = KeywordDatabase.instance.ReplaceKeyword(desc, KeywordDB_Keys.CARD, requireCnt);
            }

            this.uiSelectHandCardsView.title.text = desc;
        }

        private void OnSelectHandCardsConfirmClick()
        {
            // Does nothing until the selected count is valid, so early clicks are ignored.
            if (!this.IsOkToConfirm())
                return;

            foreach (var item in confirmedCards)
            {
                _selectedCards.Add(item.GetCard());
            }

            // Clearing the list before setting the done flag keeps the confirmed items out of the
            // next normal-mode selection.
            this.confirmedCards.Clear();

            this.isSelectHandCardModeDone = true;
        }

        //====================================================================================
        private void EnterCardForSelectHandCards(UICardItem cardItem)
        {
            // The hovered card is raised by 40 and the hand is re-sorted around it; select mode
            // does not check energy or the player round.
            cardItem.ShowCard();

            cardItem.SetSelect(0f, 40f);

            this.ShowCardKeyword(cardItem);

            this.uiCardView.SortHandCardsForSelected(cardItem, 0.5f);

            this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UICard_Enter);
        }

        private void ExitCardForSelectHandCards(UICardItem cardItem)
        {
            // When the pointer leaves, the confirmed cards' selected pose and light borders are
            // applied again, because the hover changed the layout.
            var confirmedCardItems = GetUICardItemsFormConfirmedCards();
            this.uiCardView.ShowSelectedCards(confirmedCardItems);
            this.uiCardView.ShowLightBorderCards(confirmedCardItems);

            this.HideCardKeyword();

            this.uiCardView.SortHandCardsForSelected(null, 0.5f);
        }

        private void ConfirmCardForSelectHandCards(UICardItem cardItem)
        {
            //====
            if (_selectableCards != null)
            {
                // Cards outside _selectableCards are ignored. When no list was given, every card
                // can be toggled.
                var card = cardItem.GetCard();
                if (!this._selectableCards.Contains(card))
                    return;
            }
            //==========

            if (this.confirmedCards.Contains(cardItem))
            {
                // Clicking toggles the card: a confirmed card is removed, any other is added.
                this.confirmedCards.Remove(cardItem);
            }
            else
            {
                this.confirmedCards.Add(cardItem);
            }
            //=========

            this.UpdateSelectHandCardsDesc(this.confirmedCards.Count, this.requireSelectCnt);

            var confirmedCardItems = GetUICardItemsFormConfirmedCards();
            this.uiCardView.ShowSelectedCards(confirmedCardItems);
            this.uiCardView.ShowLightBorderCards(confirmedCardItems);
        }

        //============ EQUIPPABLE CARDS
        bool IsItemCard(IUIEquippable cardItem)
        {
            if (cardItem == null)
                return false;

            var card = cardItem.GetCard();
            if (card == null || !card.data.IsItem())
                return false;

            return true;
        }

        /// <summary>
        /// Highlights the swap targets for a selected item card: a slot's border is shown when
        /// CanSwapEquip allows a move there. Only the slot that already holds the card stays
        /// interactable; the others are dimmed.
        /// </summary>
        private void ShowEquippableBorder(IUIEquippable srcCardItem)
        {
            if (srcCardItem == null)
                return;

            var srcCard = srcCardItem.GetCard();
            if (srcCard == null || !srcCard.data.IsItem())
                return;

            var srcEquip = GetEquippableSlot(srcCardItem);
            if (srcEquip == null)
                return;

            //set itemPack border
            for (int i = 0; i < uiItemPackView.smallItems.Length; i++)
            {
                var uiSmallItem = uiItemPackView.smallItems[i];

                // Item views beyond the current pack slots are emptied and disabled. For example,
                // with 4 small-item views and 3 pack slots, view index 3 is freed.
                if (i >= this.equippableItemPack.Count)
                {
                    uiSmallItem.smallCard.FreeCard();
                    uiSmallItem.DisableSlot();
                    continue;
                }

                var dstEquip = this.equippableItemPack[i];

                uiSmallItem.HideBorder();
                uiSmallItem.EnableBorderInteractable();
                if (CanSwapEquip(srcCardItem, srcEquip, dstEquip))
                {
                    uiSmallItem.ShowBorder();
                }

                //show darkLight if not contain
                if (dstEquip != null && dstEquip.ContainsCard(srcCard))
                {
                    uiSmallItem.smallCard.EnableInteractable();
                }
                else
                {
                    uiSmallItem.smallCard.DisableInteractable();
                }
            }

            //set cardoftile
            this.uiCardOfTile.HideBorder();
            this.uiCardOfTile.EnableBorderInteractable();
            if (CanSwapEquip(srcCardItem, srcEquip, this.equippableCardOfTile))
            {
                this.uiCardOfTile.ShowBorder();
            }
            if (this.equippableCardOfTile != null && this.equippableCardOfTile.ContainsCard(srcCard))
            {
                this.uiCardOfTile.EnableCardItemInteractable();
            }
            else
            {
                this.uiCardOfTile.DisableCardItemInteractable();
            }

            //set CharaEquipLeft
            this.uiEquipGroup.leftEquip.HideBorder();
            this.uiEquipGroup.leftEquip.EnableBorderInteractable();
            if (CanSwapEquip(srcCardItem, srcEquip, this.equippableCharaEquipLeft))
            {
                this.uiEquipGroup.leftEquip.ShowBorder();
            }
            if (this.equippableCharaEquipLeft != null && this.equippableCharaEquipLeft.ContainsCard(srcCard))
            {
                this.uiEquipGroup.leftEquip.EnableCardItemInteractable();
            }
            else
            {
                this.uiEquipGroup.leftEquip.DisableCardItemInteractable();
            }

            //set CharaEquipRight
            this.uiEquipGroup.rightEquip.HideBorder();
            this.uiEquipGroup.rightEquip.EnableBorderInteractable();
            if (CanSwapEquip(srcCardItem, srcEquip, this.equippableCharaEquipRight))
            {
                this.uiEquipGroup.rightEquip.ShowBorder();
            }
            if (this.equippableCharaEquipRight != null && this.equippableCharaEquipRight.ContainsCard(srcCard))
            {
                this.uiEquipGroup.rightEquip.EnableCardItemInteractable();
            }
            else
            {
                this.uiEquipGroup.rightEquip.DisableCardItemInteractable();
            }


        }

        /// <summary>
        /// The normal idle state: no swap borders, border clicks turned off, and every card item
        /// clickable again.
        /// </summary>
        private void ResumeAllEquippableBorder()
        {
            this.uiCardView.EnableHandPanelInteractable();

            this.uiCardOfTile.HideBorder();
            this.uiCardOfTile.DisableBorderInteractable();
            this.uiCardOfTile.EnableCardItemInteractable();

            this.uiItemPackView.HideBorder();
            this.uiItemPackView.DisableBorderInteractable();
            this.uiItemPackView.EnableCardItemInteractable();

            this.uiEquipGroup.leftEquip.HideBorder();
            this.uiEquipGroup.leftEquip.DisableBorderInteractable();
            this.uiEquipGroup.leftEquip.EnableCardItemInteractable();

            this.uiEquipGroup.rightEquip.HideBorder();
            this.uiEquipGroup.rightEquip.DisableBorderInteractable();
            this.uiEquipGroup.rightEquip.EnableCardItemInteractable();
        }

        private void DeselectAllCards()
        {
            // Clears the lift and slot highlights but keeps the light borders that mark the
            // confirmed card.
            this.uiCardOfTile.DeselectCard();
            this.uiItemPackView.DeselectCard();
            this.uiEquipGroup.leftEquip.DeselectCard();
            this.uiEquipGroup.rightEquip.DeselectCard();

            this.uiEquipGroup.leftEquip.HideSlotHighlight();
            this.uiEquipGroup.rightEquip.HideSlotHighlight();

            this.uiCardView.DeselectAllCards();
        }

        private void DeselectAndHideLightBorderAllCards()
        {
            // Like DeselectAllCards, but also removes every light border, which is used when the
            // selection itself is dropped.
            this.uiCardOfTile.DeselectCard();
            this.uiCardOfTile.HideLightBorder();

            this.uiItemPackView.DeselectCard();
            this.uiItemPackView.HideLightBorder();

            this.uiEquipGroup.leftEquip.DeselectCard();
            this.uiEquipGroup.rightEquip.DeselectCard();
            this.uiEquipGroup.leftEquip.HideLightBorder();
            this.uiEquipGroup.rightEquip.HideLightBorder();
            
            this.uiEquipGroup.leftEquip.HideSlotHighlight();
            this.uiEquipGroup.rightEquip.HideSlotHighlight();

            this.uiCardView.DeselectAllCards();
            this.uiCardView.HideAllLightBorderCards();
        }

        private void PlaySelectCard(IUIEquippable cardItem)
        {
            // Item-pack cards lift 10 on hover but 0 once confirmed. All other cards lift 40 on
            // hover and 15 once confirmed.
            if (this.uiItemPackView.Contains(cardItem))
            {
                var selectSzY = 10f;
                if (this.confirmedCards.Contains(cardItem))
                {
                    selectSzY = 0.0f;
                }
                cardItem.SetSelect(0f, selectSzY);
                return;
            }

            //==
            {
                var selectSzY = 40f;

                if (this.confirmedCards.Contains(cardItem))
                {
                    selectSzY = 15f;
                }

                cardItem.SetSelect(0f, selectSzY);

                var card = cardItem.GetCard();
                if (card != null)
                {
                    // The equipment slot whose side matches the card's attack colour is
                    // highlighted; other colours highlight neither slot.
                    switch (card.attColor)
                    {
                        case CardAttackColor.Left:
                            this.uiEquipGroup.leftEquip.ShowSlotHightlight();
                            break;
                        case CardAttackColor.Right:
                            this.uiEquipGroup.rightEquip.ShowSlotHightlight();
                            break;
                    }
                }
            }
        }

        //===========
        //used to handle hintLine Keyword
        private void ShowCardKeyword(IUIEquippable cardItem)
        {
            if (cardItem == null)
                return;

            // The tile card's tooltip uses the offset (20, 0); every other card uses (0, 60).
            var posOffX = 60;

            if (this.uiCardOfTile.IsCardItem(cardItem))
            {
                this.uiKeywordCtrl.ShowCard(cardItem, 20, 0);
            }
            else
            {
                this.uiKeywordCtrl.ShowCard(cardItem, 0, posOffX);
            }
        }

        private void HideCardKeyword()
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        //===========
        public void CancelAllConfirmedCards()
        {
            this.DeselectAndHideLightBorderAllCards();
            this.ResumeAllEquippableBorder();

            // The visual reset above runs even when nothing was confirmed.
            if (this.confirmedCards.Count <= 0)
                return;

            this.confirmedCards.Clear();
        }

        private void DoShowActionMap(Card selectedCard)
        {
            // With no callback stored, that is outside a player round, the action-map request is
            // dropped.
            if (this.onShowActionMap == null)
                return;

            this.onShowActionMap(selectedCard);
        }

        private void EnterCard(IUIEquippable cardItem, bool isForceHideEquippableBorder=false)
        {
            // Hovers are ignored during a drag, during the short cooldown after a swap, and
            // outside the player's turn.
            if (usingDragCardItem != null)
                return;

            if (this.enterCardCDTimer > 0)
                return;

            if (!this.isInPlayerRound)
                return;

            IUIEquippable srcCardItem = cardItem;

            // Item-pack hovers pass true here, so hovering a small item clears the swap borders
            // instead of showing them.
            if (IsItemCard(srcCardItem) && !isForceHideEquippableBorder)
                ShowEquippableBorder(srcCardItem);
            else
                ResumeAllEquippableBorder();

            this.DeselectAllCards();
            this.PlaySelectCard(srcCardItem);

            this.uiCardView.SortHandCardsForSelected(srcCardItem, 0.5f);

            this.DoShowActionMap(srcCardItem.GetCard());

            this.ShowCardKeyword(srcCardItem);

            // The hover sound is skipped for a card that is already confirmed.
            if (!confirmedCards.Contains(srcCardItem))
                this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UICard_Enter);
        }

        /// <summary>
        /// Once the pointer leaves, the view falls back to the confirmed card if there is one: its
        /// borders, lift, hand sort and action map are restored. Without a confirmed card
        /// everything resets and the action map is cleared.
        /// </summary>
        private void ExitCard(IUIEquippable cardItem)
        {
            if (!this.isInPlayerRound)
                return;

            this.HideCardKeyword();

            if (!confirmedCards.Contains(cardItem))
            {
                // A confirmed card keeps its raised pose and slot highlight when the pointer
                // leaves it.
                cardItem.SetDeselect();

                this.uiEquipGroup.leftEquip.HideSlotHighlight();
                this.uiEquipGroup.rightEquip.HideSlotHighlight();
            }

            var srcCardItem = this.GetFirstConfirmedCardItem();
            if (srcCardItem == null)
            {
                this.ResumeAllEquippableBorder();
                this.uiCardView.SortHandCardsForSelected(null, 0.5f);
                DoShowActionMap(null);
                return; //====
            }

            if (IsItemCard(srcCardItem))
                ShowEquippableBorder(srcCardItem);
            else
                ResumeAllEquippableBorder();

            this.PlaySelectCard(srcCardItem);

            this.uiCardView.SortHandCardsForSelected(srcCardItem, 0.5f);

            this.DoShowActionMap(srcCardItem.GetCard());
        }

        private bool ConfirmCard(IUIEquippable cardItem)
        {
            if (!this.isInPlayerRound)
                return false; //================

            // Only non-item cards are checked for energy. An Unplayable flag gets its own message
            // instead of the not-enough-energy one, and both show an error sound.
            var card = cardItem.GetCard();
            if (card != null
                && !card.data.IsItem())
            {
                if (!card.HasEnoughEnergyToPlay(this.gamePlayCtrl.arenaInfo, this.gamePlayCtrl.charaCtrl.GetHero()))
                {
                    string text = string.Empty;

                    if (card.HasCardFlag(CardFlagType.Unplayable))
                    {
                        text = StringDB_General.instance.GetLocString(StringDB_General_Keys.MGS_Unplayable);
                    }
                    else
                    {
                        text = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_NoEnoughEnergy);
                    }

                    this.uiEffectCtrl.ShowTextEffect(cardItem.GetEffTextPos(), text);

                    this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);

                    return false; //=====================
                }
            }

            // An already confirmed card returns true unchanged. A second click on a hand card
            // therefore does not deselect it, since hand clicks go only through ConfirmCard.
            if (this.confirmedCards.Contains(cardItem))
            {
                return true;
            }

            //====NEW===============
            confirmedCards.Clear();
            // A new confirmation replaces the previous one: the list and all highlights are
            // cleared before this card is added.
            DeselectAndHideLightBorderAllCards();
            ResumeAllEquippableBorder();
            //--------
            //====COMMON==
            if (IsItemCard(cardItem))
                ShowEquippableBorder(cardItem);

            confirmedCards.Add(cardItem);

            cardItem.ShowLightBorder();

            this.PlaySelectCard(cardItem);

            this.uiCardView.SortHandCardsForSelected(cardItem, 0.5f);

            this.DoShowActionMap(cardItem.GetCard());

            this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UICard_Selected);

            return true;
        }

        private void DeconfirmCard(IUIEquippable cardItem)
        {
            if (!this.isInPlayerRound)
                return; //================

            // Cards that are not confirmed are ignored. Otherwise the card is dropped, borders and
            // hand order reset, and the action map cleared.
            if (!confirmedCards.Contains(cardItem))
            {
                return;
            }

            this.ResumeAllEquippableBorder();

            confirmedCards.Remove(cardItem);

            cardItem.SetDeselect();
            cardItem.HideLightBorder();

            this.uiCardView.SortHandCardsForSelected(null, 0.5f);

            this.DoShowActionMap(null);
        }

        private void OnHandCardEnter(UICardItem cardItem, PointerEventData eventData)
        {
            if (!this.isSelectHandCardsMode)
            {
                this.EnterCard(cardItem);
            }
            else
            {
                this.EnterCardForSelectHandCards(cardItem);
            }
        }

        private void OnHandCardExit(UICardItem cardItem, PointerEventData eventData)
        {
            if (!this.isSelectHandCardsMode)
            {
                this.ExitCard(cardItem);
            }
            else
            {
                this.ExitCardForSelectHandCards(cardItem);
            }
        }

        private void OnHandCardDown(UICardItem cardItem, PointerEventData eventData)
        {
            DoHandCardDown(cardItem);
        }

        /// <summary>
        /// Public so that keyboard hotkeys can trigger the same click path as the pointer.
        /// </summary>
        public void DoHandCardDown(UICardItem cardItem)
        {
            if (!this.isSelectHandCardsMode)
            {
                this.ConfirmCard(cardItem);
            }
            else
            {
                this.ConfirmCardForSelectHandCards(cardItem);
            }
        }

        //===
        private UICardItem[] GetUICardItemsFormConfirmedCards()
        {
           // Keeps only the full-size UICardItem entries; item-pack small cards are left out.
           return this.confirmedCards.Select(o => o as UICardItem).Where(o => o != null).ToArray();
        }

        //======================
        /// <summary>
        /// 只回傳第一個或null
        /// </summary>
        /// <returns></returns>
        private IUIEquippable GetFirstConfirmedCardItem()
        {
            // Returns null for an empty selection, which ExitCard and DoCardItemSwap treat as
            // nothing selected.
            if (this.confirmedCards.Count <= 0) return null;

            return this.confirmedCards[0];
        }

        /// <summary>
        /// update card of tile use info from fightingGround
        /// </summary>
        /// <param name="charAct"></param>
        /// <returns>回傳true代表更新成地塊有牌 回傳false代表原地沒牌</returns>
        public bool UpdateCardOfTileView(CharacterAction charAct)
        {
            // The tile card is hidden and freed when there is no CharacterAction, or when the
            // hero's tile has no item carrying a card.
            if (charAct == null)
            {
                this.uiCardOfTile.FreeCard();
                this.uiCardOfTile.Hide();
                return false;
            }

            var charTile = charAct.charaBase.locationTile;
            if (charTile == null || charTile.itemBase == null || charTile.itemBase.card == null)
            {
                this.uiCardOfTile.FreeCard();
                this.uiCardOfTile.Hide();
                return false;
            }

            var card = charTile.itemBase.card;
            // The comparison is taken before SetCard, so the enter animation plays only when the
            // tile shows a different card.
            var isSameCard = this.uiCardOfTile.IsSameCard(card);

            this.uiCardOfTile.SetCard(card);

            this.uiCardOfTile.Show();

            //== play eff
            if (!isSameCard)
            {
                this.uiCardOfTile.PlayCardEnter();
            }

            UpdateCardItemNumbersByEnvironment(this.uiCardOfTile.cardItem, charAct);
            return true;
        }

        /// <summary>
        /// Clicking the tile card's border moves the selected card onto the tile slot.
        /// </summary>
        private void OnCardOfTileBorderClick(GameObject go, PointerEventData eventData)
        {
            this.DoCardItemSwap(this.equippableCardOfTile);
        }

        private void OnCardOfTileEnter(UICardItem cardItem, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            this.EnterCard(cardItem);
        }

        private void OnCardOfTileExit(UICardItem cardItem, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            this.ExitCard(cardItem);
        }

        private void OnCardOfTileDown(UICardItem cardItem, PointerEventData eventData)
        {
            DoCardOfTileDown(cardItem);
        }

        /// <summary>
        /// Clicking the tile card toggles its confirmation, unlike hand clicks, which only confirm.
        /// </summary>
        public void DoCardOfTileDown(UICardItem cardItem)
        {
            if (this.isSelectHandCardsMode)
                return;

            if (confirmedCards.Contains(cardItem))
            {
                this.DeconfirmCard(cardItem);
            }
            else
            {
                this.ConfirmCard(cardItem);
            }
        }

        //===============

        public void UpdateItemPackHotkey(bool isShow)
        {
            // Item-view index i uses item-pack hotkey i. Views without a label are skipped, and a
            // missing hotkey entry leaves that label hidden.
            for (int i = 0; i < this.uiItemPackView.smallItems.Length; i++)
            {
                var item = this.uiItemPackView.smallItems[i];
                if (item.hotkeyText == null) continue;

                item.hotkeyText.HideHotkey();
                if (isShow)
                {
                    var hotkeyData = this.hotkeyCtrl.GetItemPackHotkeyData(i);
                    if (hotkeyData == null) continue;

                    item.hotkeyText.SetHotkey(hotkeyData.GetHotkeyText());
                    item.hotkeyText.ShowHotkey();
                }
            }
        }

        public void UpdateItemPackView(List<ItemPackInfo> itemPackInfos, CharacterAction charaAct = null)
        {
            // Every small card the view returns plays its enter animation over 0.6 seconds.
            var smallCards = this.uiItemPackView.UpdateItemPackView(itemPackInfos, charaAct, this.gamePlayCtrl.cardCtrl);

            foreach (var cardItem in smallCards)
            {
                cardItem.PlayEnterAni(0.6f);
            }
        }

        private void OnSmallItemBorderClick(UISmallItem smallItem, PointerEventData eventData)
        {
            DoSmallItemSwap(smallItem);
        }

        public bool DoSmallItemSwap(UISmallItem uiSmallItem)
        {
            if (uiSmallItem == null)
                return false;

            // The view's index selects the pack slot; an index outside the current slot list
            // cancels the swap.
            var index = uiSmallItem.index;
            if (index < 0 || index >= this.equippableItemPack.Count)
                return false;

            var dstEquip = this.equippableItemPack[index];

            return this.DoCardItemSwap(dstEquip);
        }

        private void OnSmallItemEnter(UISmallCard smallCard, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            // Passing true keeps the swap borders off while an item-pack card is hovered.
            this.EnterCard(smallCard, true);
        }

        private void OnSmallItemExit(UISmallCard smallCard, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            this.ExitCard(smallCard);
        }

        private void OnSmallItemDown(UISmallCard smallCard, PointerEventData eventData)
        {
            DoSmallItemDown(smallCard);
        }

        /// <summary>
        /// Clicking a small item toggles its confirmation, unlike hand clicks.
        /// </summary>
        public void DoSmallItemDown(UISmallCard smallCard)
        {

            if (this.isSelectHandCardsMode)
                return;

            if (confirmedCards.Contains(smallCard))
            {
                this.DeconfirmCard(smallCard);
            }
            else
            {
                this.ConfirmCard(smallCard);
            }
        }

        //===equipments
        public void UpdateEquipmentsHotkey(bool isShow)
        {
            // All four equipment labels (slot and increase, left and right) are hidden first and
            // filled again only when isShow is true.
            this.uiEquipGroup.leftEquip.hotkeyText.HideHotkey();
            this.uiEquipGroup.leftEquip.inchotkeyText.HideHotkey();
            this.uiEquipGroup.rightEquip.hotkeyText.HideHotkey();
            this.uiEquipGroup.rightEquip.inchotkeyText.HideHotkey();

            if (isShow)
            {
                var leftHotkeyData = this.hotkeyCtrl.hotkeyDB.GetHotkeyData(Hotkey.UIGamePlay_EquipmentSlotLeft);
                this.uiEquipGroup.leftEquip.hotkeyText.SetHotkey(leftHotkeyData.GetHotkeyText());
                this.uiEquipGroup.leftEquip.hotkeyText.ShowHotkey();

                var leftIncHotkeyData = this.hotkeyCtrl.hotkeyDB.GetHotkeyData(Hotkey.UIGamePlay_EquipmentIncreaseLeft);
                this.uiEquipGroup.leftEquip.inchotkeyText.SetHotkey(leftIncHotkeyData.GetHotkeyText());
                this.uiEquipGroup.leftEquip.inchotkeyText.ShowHotkey();

                var rightHotkeyData = this.hotkeyCtrl.hotkeyDB.GetHotkeyData(Hotkey.UIGamePlay_EquipmentSlotRight);
                this.uiEquipGroup.rightEquip.hotkeyText.SetHotkey(rightHotkeyData.GetHotkeyText());
                this.uiEquipGroup.rightEquip.hotkeyText.ShowHotkey();

                var rightIncHotkeyData = this.hotkeyCtrl.hotkeyDB.GetHotkeyData(Hotkey.UIGamePlay_EquipmentIncreaseRight);
                this.uiEquipGroup.rightEquip.inchotkeyText.SetHotkey(rightIncHotkeyData.GetHotkeyText());
                this.uiEquipGroup.rightEquip.inchotkeyText.ShowHotkey();
            }
        }

        /// <summary>
        /// Refreshes both equipment slots from the hero. When either hand holds a two-hand weapon
        /// and either hand is locked this round, both slots are drawn disabled.
        /// </summary>
        public void UpdateEquipmentViews(CharacterBase characterBase, CharacterAction charaAct = null)
        {
            if (characterBase == null)
                return;

            var leftEquip = characterBase.GetEquipment(Survivor.CardAttackColor.Left);
            var rightEquip = characterBase.GetEquipment(Survivor.CardAttackColor.Right);

            bool isForceDisableInteractable = false;
            if (leftEquip.IsEquippingTwoHand() || rightEquip.IsEquippingTwoHand())
            {
                if (leftEquip.IsCantSwapInRound() || rightEquip.IsCantSwapInRound())
                {
                    isForceDisableInteractable = true;
                }
            }

            this.UpdateEquipmentView(this.uiEquipGroup.leftEquip, leftEquip, isForceDisableInteractable);
            // When both hands hold the same card object, the right slot is drawn as the second
            // hand of that card.
            this.UpdateEquipmentView(this.uiEquipGroup.rightEquip, rightEquip, isForceDisableInteractable, rightEquip.card == leftEquip.card);

            UpdateCardItemNumbersByEnvironment(this.uiEquipGroup.leftEquip.cardItem, charaAct);
            UpdateCardItemNumbersByEnvironment(this.uiEquipGroup.rightEquip.cardItem, charaAct);
        }

        private void UpdateEquipmentView(UIEquipmentItem equipItem, CharacterEquipment usedEquip, bool forceDisableInteractable, bool isSecHand=false)
        {
            // The slot looks disabled when its own equipment cannot be swapped this round, when
            // the two-hand lock applies, or when it is the second hand.
            var isDisableInteractable = usedEquip.IsCantSwapInRound();
            if (forceDisableInteractable)
                isDisableInteractable = true;

            //== 沒裝備
            var card = usedEquip.card;
            // An empty slot hides and frees its card but still refreshes the increase button.
            if (card == null)
            {
                equipItem.HideCard();
                equipItem.FreeCard();
                equipItem.UpdateIncreaseBtn(usedEquip);
                return;
            }

            var enisableVisual = isSecHand || isDisableInteractable;
            var isSameCard = equipItem.IsSameCard(card);

            equipItem.SetCardAndUpdateVisual(card, enisableVisual, isSecHand);
            equipItem.ShowCard();

            //== play eff
            if (!isSameCard)
            {
                equipItem.PlayCardEnter();
            }

            // The power-move hint plays only when the increase button is active and the slot has
            // just received a different card.
            if (equipItem.UpdateIncreaseBtn(usedEquip))
            {
                if (!isSameCard)
                    this.uiEffectCtrl.ShowHintPowerMoveEffect(equipItem.GetIncreaseBtnPos());
            }
        }

        /// <summary>
        /// Clicking the left equipment border moves the selected card into the left hand.
        /// </summary>
        private void OnEquipBorderLeftClick(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoCardItemSwap(this.equippableCharaEquipLeft);
        }

        private void OnEquipBorderRightClick(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoCardItemSwap(this.equippableCharaEquipRight);
        }

        private void OnEquipCardLeftEnter(UICardItem cardItem, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            EquippableCantSwapType cantSwapType;
            // A left slot that is locked this round only shows its tooltip on hover; it does not
            // select anything.
            if (this.equippableCharaEquipLeft.IsUsedInRound(out cantSwapType))
            {

                this.ShowCardKeyword(cardItem);
                return;
            }

            this.EnterCard(cardItem);
        }

        private void OnEquipCardRightEnter(UICardItem cardItem, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            EquippableCantSwapType cantSwapType;
            if (this.equippableCharaEquipRight.IsUsedInRound(out cantSwapType))
            {

                this.ShowCardKeyword(cardItem);
                return;
            }

            this.EnterCard(cardItem);
        }

        private void OnEquipCardExit(UICardItem cardItem, PointerEventData eventData)
        {
            if (this.isSelectHandCardsMode)
                return;

            this.ExitCard(cardItem);
        }

        private void OnEquipCardLeftDown(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoEquipCardLeftDown(cardItem);
        }

        /// <summary>
        /// A locked slot shows why it cannot be used; otherwise a click toggles the card's
        /// confirmation.
        /// </summary>
        public void DoEquipCardLeftDown(UICardItem cardItem)
        {
            if (this.isSelectHandCardsMode)
                return;

            EquippableCantSwapType cantSwapType;
            if (this.equippableCharaEquipLeft.IsUsedInRound(out cantSwapType))
            {
                this.PlayTextEff_ForCantSwapEquipemnt(cantSwapType, this.uiEquipGroup.leftEquip);
                return;
            }

            if (confirmedCards.Contains(cardItem))
            {
                this.DeconfirmCard(cardItem);
            }
            else
            {
                this.ConfirmCard(cardItem);
            }
        }

        private void OnEquipCardRightDown(UICardItem cardItem, PointerEventData eventData)
        {
            this.DoEquipCardRightDown(cardItem);
        }

        public void DoEquipCardRightDown(UICardItem cardItem)
        {
            if (this.isSelectHandCardsMode)
                return;

            EquippableCantSwapType cantSwapType;
            if (this.equippableCharaEquipRight.IsUsedInRound(out cantSwapType))
            {
                this.PlayTextEff_ForCantSwapEquipemnt(cantSwapType, this.uiEquipGroup.rightEquip);
                return;
            }

            if (confirmedCards.Contains(cardItem))
            {
                this.DeconfirmCard(cardItem);
            }
            else
            {
                this.ConfirmCard(cardItem);
            }
        }

        private void OnIncreaseLeftClick()
        {
            this.DoIncreaseBtnClick(CardAttackColor.Left);
        }

        private void OnIncreaseRightClick()
        {
            this.DoIncreaseBtnClick(CardAttackColor.Right);
        }

        /// <summary>
        /// Toggles the increase power on the equipped card of the given side; the click sound plays
        /// only when the switch succeeds. The hand, equipment and item views are then refreshed,
        /// because costs and numbers may have changed. The selected card's action map is forced to
        /// update so that energy limits are checked again.
        /// </summary>
        public void DoIncreaseBtnClick(CardAttackColor equipAttColor)
        {
            if (this.isSelectHandCardsMode)
                return;

            var charaAct = gamePlayCtrl.charaAct;
            if (charaAct == null)
                return;

            // Nothing happens when the slot is empty or its card does not allow increase.
            var equipCard = charaAct.charaBase.GetEquipment(equipAttColor).card;
            if (equipCard == null) return;

            if (!equipCard.CanUseIncreasePower()) return;

            if (equipCard.SwitchIncrease())
            {
                this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UIIncrease_Click);
            }

            this.UpdateHandCardViews(charaAct);
            this.UpdateEquipmentViews(charaAct.charaBase, charaAct);
            this.UpdateItemPackView(this.gamePlayCtrl.cardCtrl.itemPack, charaAct);

            //強制 刷新看過能量是否足夠
            var selectedCard = GetFirstConfirmedCardItem();
            if (selectedCard != null)
            {
                this.gamePlayCtrl.ForceUpdateActionMap(selectedCard.GetCard());
            }
        }

        private void OnIncreaseLeftEnter()
        {
            var effPos = this.uiEquipGroup.leftEquip.GetIncreaseBtnPos();
            this.DoIncreaseBtnEnter(effPos, CardAttackColor.Left);
        }

        private void OnIncreaseLeftExit()
        {
            this.DoIncreaseBtnExit();
        }

        private void OnIncreaseRightEnter()
        {
            var effPos = this.uiEquipGroup.rightEquip.GetIncreaseBtnPos();
            this.DoIncreaseBtnEnter(effPos, CardAttackColor.Right);
        }

        private void OnIncreaseRightExit()
        {
            this.DoIncreaseBtnExit();
        }

        private void DoIncreaseBtnEnter(Vector3 pos, CardAttackColor equipAttColor)
        {
            // Shows the increase info for the equipped card on that side, placed at the button's
            // position.
            var charaAct = this.gamePlayCtrl.charaAct;
            if (charaAct == null)
                return;

            var equipCard = charaAct.charaBase.GetEquipment(equipAttColor).card;
            if (equipCard == null) return;

            this.uiKeywordCtrl.ShowIncreaseInfo(equipCard, pos);
        }

        private void DoIncreaseBtnExit()
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        //=========

        private void ShowWarningTextOnTwoHandIsUsedInRound()
        {
            // Each hand is checked on its own, so both warnings can appear together.
            EquippableCantSwapType cantSwapType;
            if (this.equippableCharaEquipLeft.IsUsedInRound(out cantSwapType))
            {
                this.PlayTextEff_ForCantSwapEquipemnt(cantSwapType, this.uiEquipGroup.leftEquip);
            }
            if (this.equippableCharaEquipRight.IsUsedInRound(out cantSwapType))
            {
                this.PlayTextEff_ForCantSwapEquipemnt(cantSwapType, this.uiEquipGroup.rightEquip);
            }
        }

        private void PlayTextEff_ForCantSwapEquipemnt(EquippableCantSwapType type, UIEquipmentItem equipItem)
        {
            string text;
            // Only Used and DisableUnequip show a message and error sound; any other reason shows
            // nothing.
            switch (type)
            {
                case EquippableCantSwapType.Used:
                    text = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_CantSwapUsedEquipment);

                    var eqEffPos = equipItem.cardItem.transform.position;
                    this.uiEffectCtrl.ShowTextEffect(eqEffPos, text);

                    this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                    break;
                case EquippableCantSwapType.DisableUnequip:
                    var lText = StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_DisableUnequip);

                    var lEffPos = equipItem.cardItem.transform.position;
                    this.uiEffectCtrl.ShowTextEffect(lEffPos, lText);
                    this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);

                    break;
            }
        }


        //=======
        //=======
        public IEquippableSlot equippableCardOfTile;

        /// <summary>
        /// The hero's hand slots, taken from its equipment in UpdateTotalEquippables. A two-hand
        /// card is set into both.
        /// </summary>
        public IEquippableSlot equippableCharaEquipLeft;

        public IEquippableSlot equippableCharaEquipRight;

        /// <summary>
        /// The pack slots in order; a UISmallItem's index selects from this list.
        /// </summary>
        private List<IEquippableSlot> equippableItemPack = new List<IEquippableSlot>();

        /// <summary>
        /// The search order is item pack, then tile, then left hand, then right hand.
        /// GetEquippableSlot returns the first slot that holds the card, so for a two-hand card in
        /// both hands it returns the left slot.
        /// </summary>
        private List<IEquippableSlot> totalEquippables = new List<IEquippableSlot>();

        private IEquippableSlot GetEquippableSlot(IUIEquippable cardItem)
        {
            // Finds the slot that currently holds the item's card; null slots are skipped, and
            // null is returned when no slot matches.
            if (cardItem == null)
                return null;

            var card = cardItem.GetCard();
            if (card == null) return null;

            foreach (var item in this.totalEquippables)
            {
                if (item == null) continue;
                if (item.ContainsCard(card))
                {
                    return item;
                }
            }

            return null;
        }

        public void UpdateTotalEquippables(CharacterBase characterBase, List<ItemPackInfo> itemPackInfos)
        {
            // Rebuilds every slot reference from scratch. The tile slot is added only when the
            // hero has a location tile.
            this.totalEquippables.Clear();
            this.equippableItemPack.Clear();

            this.equippableCardOfTile = null;
            this.equippableCharaEquipLeft = null;
            this.equippableCharaEquipRight = null;

            //=== item pack
            foreach (var info in itemPackInfos)
            {
                this.equippableItemPack.Add(info);
                this.totalEquippables.Add(info);
            }

            //=== cardOfTile
            if (characterBase.locationTile != null)
            {
                this.equippableCardOfTile = characterBase.locationTile;
                this.totalEquippables.Add(this.equippableCardOfTile);
            }

            //=== CharaEquipLeft
            this.equippableCharaEquipLeft = characterBase.GetEquipment(Survivor.CardAttackColor.Left);
            this.totalEquippables.Add(this.equippableCharaEquipLeft);

            //=== CharaEquipRight
            this.equippableCharaEquipRight = characterBase.GetEquipment(Survivor.CardAttackColor.Right);
            this.totalEquippables.Add(this.equippableCharaEquipRight);
        }

        /// <summary>
        /// Source：UI先載入目前手上選取的卡 選取時 需要想功能模式一樣使用ＵＩ記錄CardID
        /// 到執行換牌時 從UIChange選取的ＣａｒｄＩＤ強制換上其他人的牌 避免有其他意外換牌發生 如此對應ＵＩ遇到ＩＤ不對 抓取對應演算法
        /// </summary>
        /// <param name="dstSlot"></param>
        /// <param name="selectedCardItem"></param>
        private void UpdateChangeCardToOtherPlaces(IEquippableSlot dstSlot, IUIEquippable selectedCardItem)
        {
            // Naming: dstCard is the selected card moving into dstSlot, and srcCard is the card
            // dstSlot held before, which moves back into srcSlot. Both cards are first removed
            // from every slot, then placed with SetCardToEquippable. Any hand cards pushed out by
            // a two-hand card go to an empty pack slot, or are put down on the hero's tile.
            var charaAct = this.gamePlayCtrl.charaAct;
            if (charaAct == null)
            {
                Debug.LogWarning("[UIGamePlayCtrl] UpdateChangeCardToOtherPlaces fail, charaAct is null");
                return;
            }

            if (selectedCardItem == null)
            {
                Debug.Log("[UIGamePlayCtrl] UpdateChangeCardToOtherPlaces fail, selectedCardItem is null");
                return;
            }

            //===DstCard====
            var dstCard = selectedCardItem.GetCard();

            // Nothing happens when the selected card is already in the target slot or the target
            // cannot take it.
            if (dstSlot.ContainsCard(dstCard))
            {
                Debug.Log("[UIGamePlayCtrl] UpdateChangeCardToOtherPlaces fail, selectedCardItem is the same card as dst");
                return;
            }

            if (!dstSlot.CanEquippable(dstCard))
            {
                Debug.Log("[UIGamePlayCtrl] UpdateChangeCardToOtherPlaces dstEquip can't equip");
                return;
            }

            //===SrcCard====
            var srcSlot = this.GetEquippableSlot(selectedCardItem);

            //== 先清空所有ＵＩ位置
            foreach (var item in this.totalEquippables)
            {
                if (item.ContainsCard(dstCard))
                    item.RemoveCard(dstCard);
            }

            //=== 先紀錄要換上的牌 因為 上個迴圈以把牌從其他地方移除了!
            var srcCard = dstSlot.GetCard();

            if (srcCard != null)
            {
                foreach (var item in this.totalEquippables)
                {
                    if (item.ContainsCard(srcCard))
                        item.RemoveCard(srcCard);
                }
            }
            //==========

            var charBase = charaAct.charaBase;

            // Example: sword in the left hand, shield in the right, two-hand bow selected in pack
            // slot 0 and dropped on the left hand. The bow leaves pack slot 0 and the sword leaves
            // the left hand. Placing the bow pushes the shield into putdownCards and fills both
            // hands, and the sword then goes to pack slot 0.
            List<Card> putdownCards = new List<Card>();

            // Order matters: the selected card is placed first, so a two-hand card collects the
            // displaced hand cards before the old card returns to the source slot.
            this.SetCardToEquippable(dstSlot, dstCard, ref putdownCards);
            this.SetCardToEquippable(srcSlot, srcCard, ref putdownCards);

            for (int i = 0; i < putdownCards.Count; i++)
            {
                var item = putdownCards[i];
                // Each displaced card first loses its increase power. It then goes into the first
                // empty pack slot that accepts it, or, failing that, is put down on the hero's
                // tile; when no place is found, a warning is logged.
                putdownCards[i].DisableIncrease();

                bool isContainedInItemPack = false;
                foreach (var eqSlot in this.equippableItemPack)
                {
                    if (eqSlot.IsEmptySlot() && eqSlot.CanEquippable(item))
                    {
                        eqSlot.SetCard(putdownCards[i]);
                        isContainedInItemPack = true;
                        break;
                    }
                }

                //put down if no space, add to tile
                if (!isContainedInItemPack)
                {
                    var newItem = this.gamePlayCtrl.itemCtrl.PutDownItem(charBase.locationTile, putdownCards[i], 6);
                    if (newItem == null)
                    {
                        Debug.LogWarning("[UIGamePlayCtrl] SwapEquip, but no place to PutDownItem");
                    }
                    else
                    {
                        if (newItem.locationTile != null)
                        {
                            newItem.locationTile.UpdateItemView();
                        }
                    }
                }
            }
            //==========

            this.gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.UICard_PlayEnterAni);

            // After the model changes, every view is rebuilt: borders, the hero's equipment, the
            // tile, the hand, the equipment and item views, and the owned-card count.
            this.ResumeAllEquippableBorder();

            charBase.UpdateEquipmentsViews();

            if (charBase.locationTile != null)
            {
                charBase.locationTile.UpdateItemView();
            }

            this.UpdateHandCardViews(charaAct);

            this.UpdateCardOfTileView(charaAct);
            this.UpdateEquipmentViews(charaAct.charaBase, charaAct);
            this.UpdateItemPackView(this.gamePlayCtrl.cardCtrl.itemPack, charaAct);

            this.UpdateOwnCardNumber(this.gamePlayCtrl.cardCtrl.GetTotalFightingCards().Count);

            // The selection is cleared and hovers are blocked for 0.1 seconds once the swap
            // completes.
            this.CancelAllConfirmedCards();
            this.DoShowActionMap(null);

            this.enterCardCDTimer = 0.1f;
        }

        private void SetCardToEquippable(IEquippableSlot dstEquip, Card card, ref List<Card> putdownCards)
        {
            // A null card is a no-op, and a card being placed always loses its increase power. A
            // two-hand card aimed at either hand fills both hands, and whatever each hand held is
            // added to putdownCards. Anywhere else, it is a plain SetCard on the target.
            if (card == null) return;

            card.DisableIncrease();

            if (card.isRequireTwoHands)
            {
                //如果是兩格 就兩格都該換 兩格裡兩格的 equip 都須被清除 put item
                if (dstEquip == this.equippableCharaEquipLeft || dstEquip == this.equippableCharaEquipRight)
                {
                    var dstCard = this.equippableCharaEquipLeft.GetCard();
                    if (dstCard != null)
                    {
                        putdownCards.Add(dstCard);
                    }
                    this.equippableCharaEquipLeft.SetCard(card);

                    var srcCard = this.equippableCharaEquipRight.GetCard();
                    if (srcCard != null)
                    {
                        putdownCards.Add(srcCard);
                    }
                    this.equippableCharaEquipRight.SetCard(card);

                    return;
                }
            }

            dstEquip.SetCard(card);
        }

        public void InitEquippables(CharacterBase character, List<ItemPackInfo> itemPackInfos)
        {
            // Slot references are rebuilt, then each hand's card and each pack slot's card are set
            // again through SetCardToEquippable, so a two-hand card held in a hand ends up in both
            // hands.
            this.UpdateTotalEquippables(character, itemPackInfos);

            List<Card> putdownCards = new List<Card>();

            if (this.equippableCharaEquipLeft != null && this.equippableCharaEquipLeft.GetCard() != null)
            {
                this.SetCardToEquippable(this.equippableCharaEquipLeft, this.equippableCharaEquipLeft.GetCard(), ref putdownCards);
            }

            if (this.equippableCharaEquipRight != null && this.equippableCharaEquipRight.GetCard() != null)
            {
                this.SetCardToEquippable(this.equippableCharaEquipRight, this.equippableCharaEquipRight.GetCard(), ref putdownCards);
            }

            for (int i = 0; i < this.equippableItemPack.Count; i++)
            {
                var slot = this.equippableItemPack[i];
                this.SetCardToEquippable(slot, slot.GetCard(), ref putdownCards);
            }
        }

        private bool CanSwapEquip(IUIEquippable srcCardItem, IEquippableSlot srcSlot, IEquippableSlot dstSlot)
		{
			// Moving into the same slot is refused, as is any move touching a slot used this
			// round.
			if (srcCardItem == null || srcSlot == null)
				return false;

			var srcCard = srcCardItem.GetCard();
			if (srcCard == null)
				return false;

			if (dstSlot == null)
                return false;

			//===
			if (srcSlot == dstSlot)
				return false;

            EquippableCantSwapType reason;
            if (srcSlot.IsUsedInRound(out reason) || dstSlot.IsUsedInRound(out reason))
				return false;

			//====
			var dstCard = dstSlot.GetCard();
			// Two-hand checks apply only when a two-hand card and a two-hand slot are both
			// involved. Both directions must then pass, and a two-hand card headed for a two-hand
			// slot needs both hands to accept it. Example: a bow from the pack onto a left hand
			// holding a sword needs both hands to accept the bow and the pack slot to accept the
			// sword.
			if (srcCard.isRequireTwoHands || (dstCard != null && dstCard.isRequireTwoHands))
			{
				if (srcSlot.IsTwoHandSlot() || dstSlot.IsTwoHandSlot())
				{
					//====pre check if srcCard and dstCard is reset to dstEquip
                    bool srcToDstCheck = false;
                    if (srcCard.isRequireTwoHands && dstSlot.IsTwoHandSlot())
                    {
                        srcToDstCheck = this.equippableCharaEquipLeft.CanEquippable(srcCard) && this.equippableCharaEquipRight.CanEquippable(srcCard);
                    }
                    else
                    {
                        srcToDstCheck = dstSlot.CanEquippable(srcCard);
                    }

                    bool dstToSrcCheck = false;
                    if (dstCard == null)
                    {
                        dstToSrcCheck = true; //因為不需要替換卡
                    }
                    else if (dstCard.isRequireTwoHands && srcSlot.IsTwoHandSlot())
                    {
                        dstToSrcCheck = this.equippableCharaEquipLeft.CanEquippable(dstCard) && this.equippableCharaEquipRight.CanEquippable(dstCard);
                    }
                    else
                    {
                        dstToSrcCheck = srcSlot.CanEquippable(dstCard);
                    }

                    return srcToDstCheck && dstToSrcCheck;
                }
			}

            // Otherwise only the target slot has to accept the source card; the card coming back
            // is not checked.
            return dstSlot.CanEquippable(srcCard);
		}

		private void TryDoWarningPushOutItems(IEquippableSlot dstSlot, IUIEquippable srcCardItem, System.Action callback)
        {
            // With no warning needed, the swap runs at once; otherwise it waits for the dialog.
            // Answering no drops the selection and shows the dragged item again.
            if (callback == null)
                return;

            if (!this.IsWarningPushOutItems(dstSlot, srcCardItem))
            {
                callback();
                return; //============
            }

           

            // The dragged item is captured now, because usingDragCardItem may have changed by the
            // time the dialog answer arrives.
            var catchOriginDrag = this.usingDragCardItem;

            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_WarningPushOutItems);
            this.uiNotiCtrl.ShowPreferYes(title, (isYes) =>
            {
                if (!isYes)
                {
                    this.CancelAllConfirmedCards();
                    if (catchOriginDrag != null)
                        catchOriginDrag.ShowCard();
                }
                else
                {
                    callback();
                }
            });
        }


		private bool IsWarningPushOutItems(IEquippableSlot dstSlot, IUIEquippable srcCardItem)
        {
            // Warns only when a two-hand card and a two-hand slot are involved, both hands hold
            // one-hand cards, and neither the tile nor any pack slot is an empty slot that accepts
            // the source card.
            if (dstSlot == null)
                return false;

			//================
			if (srcCardItem == null)
                return false;

            var srcSlot = GetEquippableSlot(srcCardItem);
			if (srcSlot == null)
                return false;

            var srcCard = srcCardItem.GetCard();
            if (srcCard == null)
                return false;

            //========
            var dstCard = dstSlot.GetCard();
            if (dstCard == null)
                return false;

            if (!srcCard.isRequireTwoHands && !dstCard.isRequireTwoHands)
                return false;

            if (!srcSlot.IsTwoHandSlot() && !dstSlot.IsTwoHandSlot())
                return false;

            //================

            //先ＣＨＫＣＡＲＤ裡面是沒牌或ＣＡＦＯＴ裡面是空的
            var leftCard = this.equippableCharaEquipLeft.GetCard();
            if (leftCard == null)
                return false;
            if (leftCard.isRequireTwoHands)
                return false;

            var rightCard = this.equippableCharaEquipRight.GetCard();
            if (rightCard == null)
                return false;
            if (rightCard.isRequireTwoHands)
                return false;

            if(this.equippableCardOfTile.IsEmptySlot() && this.equippableCardOfTile.CanEquippable(srcCard))
                return false;

            foreach (var item in this.equippableItemPack)
            {
                if (item.IsEmptySlot() && item.CanEquippable(srcCard))
                    return false;
            }

            return true;
        }

        public void UpdateOwnCardNumber(int number)
        {
            this.uiPlayerInfoCtrl.UpdateOwnCardNumber(number);
        }

        //==========================
        public void UpdateDrawPileNumber(int number)
        {
            this.drawPileNumber.text = number.ToString();
        }

        private void OnDrawPileClick()
        {
            // The deck viewer opens only when the player-control gate allows it. All access is
            // paused while it is open, and the saved state is restored when the viewer reports
            // back.
            if (!this.gamePlayCtrl.playerCtrlAcc.CanPassAccess("[UIGamePlayCtrl] OnDrawPileClick"))
            {
                return;
            }
            this.uiKeywordCtrl.Hide(0.5f);

            // The token returned here is what ResumeAllAccess restores when the viewer closes.
            var lastAcc = this.gamePlayCtrl.PauseAllAccesss();
            this.gamePlayCtrl.uiRootCtrl.uiDeckCtrl.ShowDrawPile(selectedCard =>
            {
                this.gamePlayCtrl.ResumeAllAccess(lastAcc);
            });
        }

        public void UpdateDiscardPileNumber(int number)
        {
            this.discardPileNumber.text = number.ToString();
        }

        private void OnDiscardPileClick()
        {
            if (!this.gamePlayCtrl.playerCtrlAcc.CanPassAccess("[UIGamePlayCtrl] OnDiscardPileClick"))
            {
                return;
            }

            this.uiKeywordCtrl.Hide(0.5f);

            var lastAcc = this.gamePlayCtrl.PauseAllAccesss();
            this.gamePlayCtrl.uiRootCtrl.uiDeckCtrl.ShowDiscardPile(selectedCard =>
            {
                this.gamePlayCtrl.ResumeAllAccess(lastAcc);
            });
        }

        public void UpdateExhaustPileNumber(int number)
        {
            this.exhaustPileNum.text = number.ToString();
        }

        private void OnExhaustPileClick()
        {

            if (!this.gamePlayCtrl.playerCtrlAcc.CanPassAccess("[UIGamePlayCtrl] OnExhaustPileClick"))
            {
                return;
            }

            this.uiKeywordCtrl.Hide(0.5f);

            var lastAcc = this.gamePlayCtrl.PauseAllAccesss();
            this.gamePlayCtrl.uiRootCtrl.uiDeckCtrl.ShowExhaustPile(selectedCard =>
            {
                this.gamePlayCtrl.ResumeAllAccess(lastAcc);
            });
        }

        public void UpdateCharacterFlags(CharacterBase characterBase)
        {
            this.uiPlayerInfoCtrl.UpdateCharacterFlags(characterBase);
        }

        //===
        private void OnEnergyEnter(GameObject obj)
        {
            var pos = obj.transform.position;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIKeyword_EnergyTitle);
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIKeyword_EnergyDesc);

            // The energy tooltip uses the larger (80, 50) offset, while the other icon tooltips
            // use (50, 0).
            this.gamePlayCtrl.uiRootCtrl.uiKeywordCtrl.Show(pos, title, desc, 80, 50);
        }

        private void OnEnergyExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        //===
        private void OnDrawHandEnter(GameObject obj)
        {
            Vector3 pos = obj.transform.position;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIKeyword_DrawHandTitle);
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIKeyword_DrawHandDesc);

            this.gamePlayCtrl.uiRootCtrl.uiKeywordCtrl.Show(pos, title, desc, 50, 0);
        }

        private void OnDrawHandExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        //===
        private void OnHandLimitEnter(GameObject obj)
        {
            var pos = obj.transform.position;
            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIKeyword_HandLimitTitle);
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIKeyword_HandLimitDesc);

            this.gamePlayCtrl.uiRootCtrl.uiKeywordCtrl.Show(pos, title, desc, 50, 0);
        }

        private void OnHandLimitExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide(0.5f);
        }

        //================ DEBUG

        void OnDrawGizmosSelected()
        {
            // Draws the executable area in the editor as a top edge and two side edges, assuming
            // an orthographic main camera. Example: size 5, camera at the origin, 16:9 screen: the
            // lower line sits at -5 + 10 x 0.25 = -2.5, the sides at plus and minus 5.33, and the
            // sides reach up to y = 5.
            float camHalfHeight = Camera.main.orthographicSize;
            float camHeight = Camera.main.orthographicSize * 2.0f;
            float topOnY = Camera.main.transform.position.y - camHalfHeight + camHeight * this.executableCeilingViewpointY;
            float bottomOnY = Camera.main.transform.position.y + camHalfHeight;

            float camWorldWidth = ((float)Screen.width / (float)Screen.height) * camHeight;
            float camHalfWorldWidth = camWorldWidth * 0.5f;
            float minOnX = Camera.main.transform.position.x - camHalfWorldWidth + camWorldWidth * this.executableMinViewpointX;
            float maxOnX = Camera.main.transform.position.x - camHalfWorldWidth + camWorldWidth * this.executableMaxViewpointX;

            Gizmos.DrawLine(new Vector3(minOnX, topOnY), new Vector3(maxOnX, topOnY));
            Gizmos.DrawLine(new Vector3(minOnX, topOnY), new Vector3(minOnX, bottomOnY));
            Gizmos.DrawLine(new Vector3(maxOnX, topOnY), new Vector3(maxOnX, bottomOnY));
        }
    }
}
