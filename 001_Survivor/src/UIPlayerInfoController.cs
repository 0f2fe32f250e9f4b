/*
 * Drives the player info panel. It creates the view once from a prefab and wires hover handlers on
 * its buttons to tooltips shown through the keyword controller. It also refreshes the coin, deck
 * count, HP bar, equipment, item pack and character flag displays when asked. Init must run before
 * any handler fires, and InitOnGamePlay supplies the gameplay controller that most handlers read.
 * The option, equip and deck buttons disable this panel, wait on another UI controller and, in
 * most outcomes, re-enable it. Between StartCheckEquipMode and StopCheckEquipMode, pressing a card
 * selects it and shows a use-item or add-increase button; add-increase spends coins to add one
 * increase count.
 */
using UnityEngine;
using DrabeVan;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

namespace Survivor {
	public class UIPlayerInfoController : MonoBehaviour {

		#region Fields

		/// <summary>
		/// Instantiated at most once, by CreateView, as a child of this transform.
		/// </summary>
		[SerializeField] private GameObject viewPrefab;
		/// <summary>
		/// Stays null until CreateView runs. Many public methods return early while it is null, but
		/// Show, Hide, the panel fades, GetHpBarPos and the check-equip methods use it directly, so
		/// they assume CreateView has run.
		/// </summary>
		private UIPlayerInfoView view;
		/// <summary>
		/// Alternate parent for the view, used by SetSiblingToDropingCard; ResumeSibling moves the
		/// view back under this transform.
		/// </summary>
		[SerializeField] private Transform inDropingCardParent;

		private AudioController audioCtrl;
		private UIRootController uiRootCtrl;
		private UIKeywordController uiKeywordCtrl;

		/// <summary>
		/// Set by InitOnGamePlay and cleared by FreeOnGamePlay. Handlers that read it without a
		/// null check assume a game is in progress.
		/// </summary>
		private GamePlayController gamePlayCtrl;
		/// <summary>
		/// The equipped card or item-pack card currently selected. It is set only by
		/// ConfirmedUsableCard, when a use-item or add-increase button is shown for it, and cleared
		/// by CancalConfirmedUsableCard.
		/// </summary>
		private IUIEquippable confirmedCard;
		/// <summary>
		/// Set by StartCheckEquipMode and cleared by StopCheckEquipMode; UpdateAddIncreaseBtns and
		/// all three add-increase click handlers read it.
		/// </summary>
		private bool enableAddIncreaseSystem;

		#endregion // Fields


		#region Init and Free

		/// <summary>
		/// Caches the audio controller from the MainController singleton and the keyword controller
		/// from the root; the tooltip handlers call uiKeywordCtrl without a null check.
		/// </summary>
		public void Init (UIRootController uiRootCtrl) {
			this.audioCtrl = MainController.instance.audioCtrl;
			this.uiRootCtrl = uiRootCtrl;
			this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
		}

		public void InitOnGamePlay (GamePlayController gamePlayCtrl) {
			this.gamePlayCtrl = gamePlayCtrl;
		}

		public void FreeOnGamePlay () {
			this.gamePlayCtrl = null;
		}

		#endregion // Init and Free	


		#region View

		// 패널 뷰 생성
		// 필요할 때 생성
		public void CreateView () {
			// Makes repeat calls harmless: the existing view and its callbacks stay as they are.
			if (view != null) {
				return;
			}

			GameObject viewObj = Instantiate (viewPrefab, this.transform);
			view = viewObj.GetComponent<UIPlayerInfoView> ();


			// for own cards
			view.ownCardBtn.SetCallback (OnOwnCardClick);
			// GetOrAddComponent reuses a handler already on the button object instead of stacking
			// a second one.
			view.ownCardBtn.gameObject.GetOrAddComponent<UIPointEnterExitHandler> ()
				.SetCallbacks (OnOwnCardEnter, OnOwnCardExit);

			// option btn
			view.optionBtn.SetCallback (OnOptionClick);
			view.optionEnterHandler.SetCallbacks (OnOptionBtnEnter, OnOptionBtnExit);
				
			// for fighting order btn
			view.actOrderBtn.SetCallbacks (OnActOrderEnter,
				OnActOrderExit);

			// Init bottom panel
			view.rootCanvasGroup.alpha = 1;

			// UIEquipGroup
			view.uiEquipGroup.Init ();

			// btn - use item / add increment
			view.useItemBtn.Hide (0);
			// Both action buttons start hidden with zero duration; they only appear when a card is
			// confirmed in check-equip mode.
			view.addIncBtn.Hide (0);

			// btn - equip
			view.equipBtn.SetCallback (OnEquipClick);
			view.equipEnterHandler.SetCallbacks (OnEquipBtnEnter, OnEquipBtnExit);
		}

		private void OnEquipBtnExit (GameObject obj) {
			if (view == null) {
				return;
			}
			uiKeywordCtrl.Hide ();
		}

		/// <summary>
		/// The tooltip is anchored at the world position of the hovered object.
		/// </summary>
		private void OnEquipBtnEnter (GameObject obj) {
			if (view == null) {
				return;
			}

			Vector3 pos = obj.transform.position;
			string title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIDeck_EquipTitle);
			string desc = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIDeck_EquipSubTitle);
			uiKeywordCtrl.Show (pos, title, desc);
		}

		private void OnOptionBtnExit (GameObject obj) {
			if (view == null) {
				return;
			}

			uiKeywordCtrl.Hide ();
		}

		/// <summary>
		/// Walks gamePlayCtrl, gameProgressCtrl and currentGameProgress in turn and shows nothing
		/// if any of them is null. The description joins the localized difficulty label and the
		/// difficulty string with one space.
		/// </summary>
		private void OnOptionBtnEnter (GameObject obj) {
			if (view == null) {
				return;
			}

			if (gamePlayCtrl == null) {
				return;
			}
			if (gamePlayCtrl.gameProgressCtrl == null) {
				return;
			}

			if (gamePlayCtrl.gameProgressCtrl.currentGameProgress == null) {
				return;
			}

			int difficultyLevel = gamePlayCtrl.gameProgressCtrl.currentGameProgress.arenaKeepInfo.difficultyLevel;

			Vector3 pos = obj.transform.position;
			string title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIOption_Title);
			string desc = string.Format ("{0} {1}",
				              StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UITotal_Difficulty),
				              GameDifficulty.GetDifficultyStr (difficultyLevel));
			uiKeywordCtrl.Show (pos, title, desc);
		}

		private void OnOwnCardExit (GameObject obj) {
			if (view == null) {
				return;
			}
			
			uiKeywordCtrl.Hide ();
		}

		/// <summary>
		/// The text depends on gamePlayCtrl.isInFighting. gamePlayCtrl is not null-checked here, so
		/// this hover assumes InitOnGamePlay has run.
		/// </summary>
		private void OnOwnCardEnter (GameObject obj) {
			if (view == null) {
				return;
			}

			Vector3 pos = obj.transform.position;
			string title = string.Empty;
			string desc = string.Empty;
			if (gamePlayCtrl.isInFighting) {
				title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIDeck_DeckInFighting);
				desc = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIDeck_DeckInFightingSub);
			} else {
				title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIDeck_Deck);
				desc = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIDeck_DeckSub);
			}

			uiKeywordCtrl.Show (pos, title, desc);
		}
		
		/// <summary>
		/// Passing false to SetParent keeps the view's local position, rotation and scale rather
		/// than its world placement; ResumeSibling does the same in reverse.
		/// </summary>
		public void SetSiblingToDropingCard () {
			this.view.transform.SetParent (this.inDropingCardParent, false);
		}

		public void ResumeSibling () {
			this.view.transform.SetParent (this.transform, false);
		}

		private List<UICharacterFlagItem> usingCharFlagItems = new List<UICharacterFlagItem> ();
		/// <summary>
		/// First frees the tracked items and recycles every pooled flag, so a null character leaves
		/// the flag row empty. It then takes one pooled item for each non-null flag that has a
		/// sprite. For example, three flags where one has no sprite produce two items.
		/// </summary>
		public void UpdateCharacterFlags (CharacterBase characterBase) {
			// Free
			foreach (var item in usingCharFlagItems) {
				item.Free ();
			}
			usingCharFlagItems.Clear ();
			view.charaFlagPool.RecycleAllPoolObjects ();
			
			if (characterBase == null) {
				return;
			}

			foreach (var flagInfo in characterBase.usingCharaFlags) {
				if (flagInfo == null) {
					continue;
				}

				Sprite sprite = flagInfo.data.sprite;
				if (sprite == null) {
					continue;
				}

				var item = view.charaFlagPool.GetPoolObject<UICharacterFlagItem> ();
				item.SetCallbacks (OnCharacterFlagItemEnter, OnCharacterFlagItemExit);
				item.Show (sprite, flagInfo);
				item.gameObject.SetActive (true);
			}
		}
		
		/// <summary>
		/// Ignores a null item or an item without flag info, so only populated items show a flag
		/// tooltip.
		/// </summary>
		private void OnCharacterFlagItemEnter (UICharacterFlagItem item) {
			if (item == null) {
				return;
			}

			if (item.info == null) {
				return;
			}

			uiKeywordCtrl.ShowCharacterFlag (item.info, item.GetKeywordPos ());
		}

		private void OnCharacterFlagItemExit () {
			uiKeywordCtrl.Hide ();
		}

		#endregion // View

		#region Extra Btn Panel

		/// <summary>
		/// Both Show variants enable interaction and fade the extra button group to full over 0.5
		/// seconds. The fight variant shows only the action order button; ShowExtraBtnPanelForGPE
		/// shows only the equip button.
		/// </summary>
		public void ShowExtraBtnPanelForFight () {
			view.extraBtnCanvasGroup.EnableInteractable ();
			view.extraBtnCanvasGroup.DOFade (1.0f, 0.5f);
			view.actOrderBtn.gameObject.SetActive (true);
			view.equipBtn.gameObject.SetActive (false);
		}

		public void ShowExtraBtnPanelForGPE () {
			view.extraBtnCanvasGroup.EnableInteractable ();
			view.extraBtnCanvasGroup.DOFade (1.0f, 0.5f);
			view.actOrderBtn.gameObject.SetActive (false);
			view.equipBtn.gameObject.SetActive (true);
		}

		public void HideExtraBtnPanel () {
			// Interaction is turned off before the 0.5 second fade-out starts, so the buttons stop
			// taking clicks while still visible.
			view.extraBtnCanvasGroup.DisableInteractable ();
			view.extraBtnCanvasGroup.DOFade (0.0f, 0.5f);
		}

		#endregion // Extra Btn Panel


		#region Acion Order UI
		/// <summary>
		/// Hides the AI action order preview together with the tooltip, undoing what
		/// OnActOrderEnter showed.
		/// </summary>
		private void OnActOrderExit (GameObject obj) {
			gamePlayCtrl.HideAIActionOrder ();
			uiKeywordCtrl.Hide ();
		}

		private void OnActOrderEnter (GameObject obj) {
			gamePlayCtrl.ShowAIActionOrder ();

			// Anchors the tooltip at the action order button itself rather than at the object
			// passed in.
			Vector3 pos = view.actOrderBtn.transform.position;
			string title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIPlayerInfo_OrderTitle);
			string desc = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIPlayerInfo_OrderDesc);

			uiKeywordCtrl.Show (pos, title, desc);
		}
		#endregion // Acion Order UI


		#region Option UI

		private void OnOptionClick () {
			// Runs as a coroutine on this component so it can wait for the option UI to finish.
			StartCoroutine (PlayUIOption ());
		}

		/// <summary>
		/// During a fight it proceeds only when the player access check passes; outside a fight
		/// there is no check. It then disables the game progress UI and this view, pauses all
		/// accesses while keeping the previous access group, and waits for the option process.
		/// </summary>
		IEnumerator PlayUIOption () {
			if (gamePlayCtrl.isInFighting) {
				if (!gamePlayCtrl.playerCtrlAcc.CanPassAccess ("[UIPlayerInfoCtrl] OnOptionClick")) {
					yield break;
				}
			}

			UIOptionEnterStatus enterStatus = UIOptionEnterStatus.GameProgressEvent;
			if (gamePlayCtrl.isInFighting) {
				enterStatus = UIOptionEnterStatus.Fighting;
			}

			this.uiRootCtrl.uiGameProgressCtrl.DisableInteractableForUIPlayerInfo ();
			this.view.DisableInteractable ();
			var lastAccGroup = gamePlayCtrl.PauseAllAccesss ();
			
			var optionCtrl = this.uiRootCtrl.uiOptionCtrl;
			yield return optionCtrl.PlayProcess (enterStatus);
			switch (optionCtrl.returnStatus) {
				// Leaving for the main menu skips restoring interaction and accesses, because the
				// scene is replaced.
				case UIOptionReturnStatus.BackMainMenu: {
					yield return gamePlayCtrl.BackToMainMenuScene (1.0f);
					yield break;
				}
					
				// Saves the progress as a loss before the game-over screen plays with that
				// progress. Only after the screen finishes does it update and save statistics,
				// send analytics, delete the progress file and return to the main menu.
				case UIOptionReturnStatus.GiveupGame: {
					// 게임오버
					// 승패기록
					// 통계작성
					SaveGameController saveGameCtrl = MainController.instance.saveGameCtrl;
					GameProgressController gpCtrl = gamePlayCtrl.gameProgressCtrl;

					GameProgress gp = gpCtrl.currentGameProgress;

					gamePlayCtrl.SaveGameProgress (GameProgressStatus.Lose);

					string title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UITotal_TitleLose);
					StatisticInfo statisticInfo = MainController.instance.statisticInfo;
					UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
					yield return this.uiRootCtrl.uiTotalCtrl.PlayGameOverProgress (title, gp, 
						statisticInfo, unlockedInfo, false);

					// save statistic
					statisticInfo.UpdateOnGameOver (gp);
					saveGameCtrl.SaveStatisticInfo (statisticInfo);
					
					AnalyticsController.instance.SendGameOver (gp);

					// delete file
					saveGameCtrl.DeleteGameProgressFile ();

					yield return gamePlayCtrl.BackToMainMenuScene (1.0f);
					break;
				}

				// Records the exit during a fight on the current progress and writes the progress
				// to file before the scene change.
				case UIOptionReturnStatus.BackMainMenuInFighting: {
					SaveGameController saveGameCtrl = MainController.instance.saveGameCtrl;
					GameProgress gp = gamePlayCtrl.gameProgressCtrl.currentGameProgress;
					gp.AddExitGameInFighting ();
					saveGameCtrl.WriteGameProgress (gp);
					yield return gamePlayCtrl.BackToMainMenuScene (1.0f);
					yield break;
				}

				case UIOptionReturnStatus.ExitGame:
				case UIOptionReturnStatus.ResetGame:
				// Covers ExitGame, ResetGame and any other status. It resumes the access group
				// captured before the option UI opened and re-enables this view. Outside a fight
				// it re-enables the game progress UI; in a fight it rebinds the fight hotkeys,
				// shows or hides them per the option setting and refreshes the end-turn button.
				default: {
					gamePlayCtrl.ResumeAllAccess (lastAccGroup);
					this.view.EnableInteractable ();


					if (!gamePlayCtrl.isInFighting) {
						this.uiRootCtrl.uiGameProgressCtrl.EnableInteractableForUIPlayreInfo ();
					} else {
						uiRootCtrl.uiGamePlayCtrl.hotkeyCtrl.ResetHotkeyReceiverForFight (MainController.instance.hotkeyInvoker);
						uiRootCtrl.uiGamePlayCtrl.UpdateAllHotkeys (MainController.instance.optionInfo.isShowHotkey);

						// update end turn btn
						gamePlayCtrl.UpdateEndTurnStatus ();
					}

					yield break;
				}
			}
		}
		#endregion // Option UI


		#region Equip UI
		private void OnEquipClick () {
			StartCoroutine (PlayUIChangeEquip ());
		}

		/// <summary>
		/// Refused during a fight, with only a warning. After the equip screen returns, it
		/// refreshes coins, equipment, item pack, add-increase buttons and the HP bar from the
		/// current game state, then re-enables this view and the game progress UI.
		/// </summary>
		IEnumerator PlayUIChangeEquip () {
			if (gamePlayCtrl.isInFighting) {
				Debug.LogWarning ("PlayUIChangeEquip, cant play in Fighting");
				yield break;
			}

			// disable interactable
			this.uiRootCtrl.uiGameProgressCtrl.DisableInteractableForUIPlayerInfo ();
			this.view.DisableInteractable ();

			
			UIDeckEquipController ctrl = this.uiRootCtrl.uiDeckEquipCtrl;
			yield return ctrl.PlayEquipMode ();

			// update arengKeepInfo coin
			UpdateCoinNumber (gamePlayCtrl.arenaInfo.coinAmount);

			// update character
			CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero ();
			UpdateEquipments (hero);
			UpdateItemPack (gamePlayCtrl.cardCtrl.itemPack);

			// update additional increase
			UpdateAddIncreaseBtns ();

			// update hp bar
			UpdateHpBar (hero);

			// enable interactable
			this.view.EnableInteractable ();
			this.uiRootCtrl.uiGameProgressCtrl.EnableInteractableForUIPlayreInfo ();
		}
		
		#endregion // Equip UI


		#region Owner Cards
		/// <summary>
		/// Has three branches, and each restores what it disabled in the deck window's close
		/// callback. In a fight it needs the access check, pauses accesses and resumes them. In the
		/// end-fight state only this view is disabled. Otherwise both the game progress UI and this
		/// view are disabled. The selected cards passed back are ignored.
		/// </summary>
		private void OnOwnCardClick () {
			uiKeywordCtrl.Hide ();
			
			UIDeckController uiDeckCtrl = this.uiRootCtrl.uiDeckCtrl;
			// if on Battle
			if (gamePlayCtrl.isInFighting) {
				if (!gamePlayCtrl.playerCtrlAcc.CanPassAccess ("[UIPlayerInfoCtrl] OnOwnCardClick")) {
					return;
				}
				var lastAccGroup = gamePlayCtrl.PauseAllAccesss ();

				uiDeckCtrl.ShowFightingCards ((List<Card> selectedCard)=> {
					gamePlayCtrl.ResumeAllAccess (lastAccGroup);
				});

			} else if (gamePlayCtrl.isInEndFighting) {
				// for calculating earned credit value
				this.view.DisableInteractable ();

				uiDeckCtrl.ShowOwnCards ((List<Card> selectedCard) => {
					this.view.EnableInteractable ();
				});
			} else {
				// if on Game Progress Event
				this.uiRootCtrl.uiGameProgressCtrl.DisableInteractableForUIPlayerInfo ();
				this.view.DisableInteractable ();

				uiDeckCtrl.ShowOwnCards ((List<Card> selectedCard) => {
					this.uiRootCtrl.uiGameProgressCtrl.EnableInteractableForUIPlayreInfo ();
					this.view.EnableInteractable ();
				});
			}
		}
		#endregion // Owner Cards


		#region Equip

		public UIEquipmentGroup GetEquipGroup () {
			if (view == null) {
				return null;
			}
			return this.view.uiEquipGroup;
		}

		public UIItemPackView GetItemPackView () {
			if (view == null) {
				return null;
			}
			return this.view.itemPackView;
		}
		
		/// <summary>
		/// Maps Left and Right to the two equip slots; any other color logs an error and returns
		/// null.
		/// </summary>
		public UICardItem GetEquipCardItem (CardAttackColor attColor) {
			if (view == null) {
				return null;
			}
			switch (attColor) {
				case CardAttackColor.Left: {
					return this.view.uiEquipGroup.leftEquip.cardItem;
				}
				case CardAttackColor.Right: {
					return this.view.uiEquipGroup.rightEquip.cardItem;
				}
			}
			Debug.LogError ("GetEquipCardItem error attColor: " + attColor);
			
			return null;
		}

		#endregion // Equip

		#region Btns Visuals

		/// <summary>
		/// Always enables the root view. The two flags then set card item and border interactivity
		/// on both slots independently; for example, (false, true) keeps the borders hoverable
		/// while the card items are not.
		/// </summary>
		public void EnableInteractable (bool enableCardItem, bool enableBorder = true) {
			view.EnableInteractable ();

			if (enableCardItem) {
				this.view.uiEquipGroup.leftEquip.EnableCardItemInteractable ();
				this.view.uiEquipGroup.rightEquip.EnableCardItemInteractable ();
			} else {
				this.view.uiEquipGroup.leftEquip.DisableCardItemInteractable ();
				this.view.uiEquipGroup.rightEquip.DisableCardItemInteractable ();
			}

			if (enableBorder) {
				this.view.uiEquipGroup.leftEquip.EnableBorderInteractable ();
				this.view.uiEquipGroup.rightEquip.EnableBorderInteractable ();
			} else {
				this.view.uiEquipGroup.leftEquip.DisableBorderInteractable ();
				this.view.uiEquipGroup.rightEquip.DisableBorderInteractable ();
			}
		}

		public void EnableInteractableOnlyRoot () {
			view.EnableInteractable ();
		}

		public void DisableInteractable () {
			view.DisableInteractable ();
		}

		public void Show (float duration) {
			view.Show (duration);
		}

		public void Hide (float duration) {
			view.Hide (duration);
		}

		#endregion // Btns Visuals

		
		#region Bottom Panel Visuals

		public void ShowBottomPanel (float duration) {
			// Interactivity changes at once, while the opacity tweens over the given duration;
			// HideBottomPanel mirrors this.
			view.bottomCanvasGroup.EnableInteractable ();
			view.bottomCanvasGroup.DOFade (1.0f, duration);
		}

		public void HideBottomPanel (float duration) {
			view.bottomCanvasGroup.DisableInteractable ();
			view.bottomCanvasGroup.DOFade (0.0f, duration);
		}
		
		public void UpdateCoinNumber (int coin) {
			if (view == null) {
				return;
			}

			view.coinView.SetCoinNumber (coin);
		}


		public void UpdateOwnCardNumber (int count) {
			if (view == null) {
				return;
			}

			view.ownCardBtn.SetText (count.ToString ());
		}

		public void UpdateHpBar (CharacterBase character) {
			if (view == null) {
				return;
			}

			// Delegates to the root controller with this view's HP bar, so the bar drawing is
			// shared with the root controller.
			uiRootCtrl.UpdateHpBar (view.hpBarView, character);
		}

		public void PlayAddNumEffToHpBar (int value) {
			uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect (
				view.hpBarView.GetTextEffectPos(),
				value);
		}

		/// <summary>
		/// Same as the overload above, but shifts the effect by offset from the HP bar text
		/// position.
		/// </summary>
		public void PlayAddNumEffToHpBar (int value, Vector3 offset) {
			uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect (
				view.hpBarView.GetTextEffectPos() + offset,
				value);
		}

		public void PlaySubNumEffToHpBar (int value) {
			uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect (
				view.hpBarView.GetTextEffectPos(),
				value);
		}

		/// <summary>
		/// A null character or an empty slot clears that slot's card. The right slot also gets
		/// whether its card is the same reference as the left one; two empty slots count as equal.
		/// </summary>
		public void UpdateEquipments (CharacterBase character) {
			if (view == null) {
				return;
			}

			Card leftCard = null;
			Card rightCard = null;

			if (character != null) {
				CharacterEquipment leftEquip = character.GetEquipment (CardAttackColor.Left);
				CharacterEquipment rightEquip = character.GetEquipment (CardAttackColor.Right);

				leftCard = leftEquip?.card;
				rightCard = rightEquip?.card;
			}

			view.uiEquipGroup.leftEquip.SetCardAndUpdateVisual (leftCard, false);
			view.uiEquipGroup.rightEquip.SetCardAndUpdateVisual (rightCard, false, leftCard == rightCard);
		}

		public void UpdateItemPack (List<ItemPackInfo> itemPeckInfos) {
			if (view == null) {
				return;
			}

			view.itemPackView.UpdateItemPackView (itemPeckInfos);
		}

		#endregion // Bottom Panel Visuals


		#region GamePlay Visual Calls

		/// <summary>
		/// Returns the zero vector when the view has not been created.
		/// </summary>
		public Vector3 GetCoinAmountPos () {
			if (view == null) {
				return Vector3.zero;
			}

			return view.coinView.GetCoinAmountPos ();
		}

		// GameObject for arrow
		public GameObject GetOwnCardsBtnObj () {
			return view.ownCardBtn.icon.gameObject;
		}

		public Vector3 GetHpBarPos () {
			return view.hpBarView.GetLineToPos ();
		}
		
		#endregion // GamePlay Visual Calls



		#region Price System

		public void StartCheckEquipMode (bool enableAddIncreaseSystem) {
			// The enableAddIncreaseSystem field takes the argument. It also decides whether the
			// equip group's add-increase buttons get callbacks, and UpdateAddIncreaseBtns plus the
			// three click handlers stop or return early when it is false.
			this.enableAddIncreaseSystem = enableAddIncreaseSystem;
			confirmedCard = null;

			// Turns on both card items and borders for both slots before the callbacks are
			// attached.
			EnableInteractable (true, true);
			
			// callback - card item
			var equipGroup = view.uiEquipGroup;
			
			var leftEquip = equipGroup.leftEquip;
			// Of the card item callbacks, only OnEquipDown is passed; the border callbacks carry
			// the tooltip enter and exit.
			leftEquip.SetCallbacks (null, null, null, OnEquipDown, null, null, null);
			leftEquip.SetBorderCallbacks (null, OnEquipEnter, OnEquipExit, null);
			leftEquip.HideIncreaseBtn ();
			
			var rightEquip = equipGroup.rightEquip;
			rightEquip.SetCallbacks (null, null, null, OnEquipDown, null, null, null);
			rightEquip.SetBorderCallbacks (null, OnEquipEnter, OnEquipExit, null);
			rightEquip.HideIncreaseBtn ();
			
			// Hovering an item-pack card shows its tooltip, and pressing it goes through the same
			// selection logic as an equipped card.
			view.itemPackView.SetCallbacks (OnItemPackEnter, OnItemPackExit, OnItemPackDown);
			
			// Entering and leaving the whole item area switches the round style; leaving also
			// cancels the selection.
			view.StartItemsEnterExitCallback (OnItemPackAreaEnter, OnItemPackAreaExit);
			
			// Both action buttons are bound here but stay hidden until ConfirmedUsableCard shows
			// one.
			view.useItemBtn.Init (OnUseItemBtnClick);
			view.useItemBtn.Hide (0);
			view.addIncBtn.Init (OnItemPackAddIncreaseBtnClick, 
				OnAddIncreaseBtnEnterNega, OnAddIncreaseBtnExit);
			view.addIncBtn.Hide (0);

			// The left slot button uses the normal tooltip; the right slot button and the
			// item-pack button use the negative one.
			if (enableAddIncreaseSystem) {
				equipGroup.InitLeftAddIncreaseBtn (
					OnLeftAddIncreaseBtnClick, OnAddIncreaseBtnEnter, OnAddIncreaseBtnExit);
					
				equipGroup.InitRightAddIncreaseBtn (
					OnRightAddIncreaseBtnClick, OnAddIncreaseBtnEnterNega, OnAddIncreaseBtnExit);
			} else {
				equipGroup.FreeLeftAddIncreaseBtn ();
				equipGroup.FreeRightAddIncreaseBtn ();
			}

			// Brings the slot buttons and price display in line with the current coins and cards
			// right away.
			UpdateAddIncreaseBtns ();
		}

		/// <summary>
		/// Clears the flag and cancels the selection first, because cancelling stops the two action
		/// buttons; the buttons and callbacks are released only after that.
		/// </summary>
		public void StopCheckEquipMode () {
			enableAddIncreaseSystem = false;
			CancalConfirmedUsableCard ();
			DisableInteractable ();
			var equipGroup = view.uiEquipGroup;
			
			equipGroup.leftEquip.CleanCallbacks ();

			equipGroup.rightEquip.CleanCallbacks ();

			equipGroup.FreeLeftAddIncreaseBtn ();
			equipGroup.FreeRightAddIncreaseBtn ();

			view.itemPackView.CleanCallbacks ();

			view.StopItemsEnterExitCallback ();

			view.useItemBtn.Free ();
			view.addIncBtn.Free ();
		}
		
		private void OnAddIncreaseBtnExit (GameObject obj) {
			if (view == null) {
				return;
			}
			uiKeywordCtrl.Hide ();
		}

		private void OnAddIncreaseBtnEnter (GameObject obj) {
			if (view == null) {
				return;
			}

			Vector3 pos = obj.transform.position;
			string title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIPlayerInfo_AddIncreaseTitle);
			string desc = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIPlayerInfo_AddIncreaseDesc);
			uiKeywordCtrl.Show (pos, title, desc, 100, 0);
		}

		private void OnAddIncreaseBtnEnterNega (GameObject obj) {
			if (view == null) {
				return;
			}

			Vector3 pos = obj.transform.position;
			string title = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIPlayerInfo_AddIncreaseTitle);
			string desc = StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UIPlayerInfo_AddIncreaseDesc);
			uiKeywordCtrl.ShowNegative (pos, title, desc, 100, 0);
		}




		/// <summary>
		/// With the system off, it stops both slot buttons. Without arena info, it leaves them as
		/// they are. Otherwise each slot button plays only when CanUseAddIncreaseBtn passes for
		/// that slot's card, and the price display is then refreshed.
		/// </summary>
		public void UpdateAddIncreaseBtns () {
			var equipGroup = view.uiEquipGroup;
			
			if (!enableAddIncreaseSystem) {
				equipGroup.leftAddIncBtn.Stop ();
				equipGroup.rightAddIncBtn.Stop ();
				return;
			}

			if (gamePlayCtrl == null || gamePlayCtrl.arenaInfo == null) {
				return;
			}


			var leftEquip = equipGroup.leftEquip;
			if (CanUseAddIncreaseBtn (leftEquip)) {
				equipGroup.leftAddIncBtn.Play ();
			} else {
				equipGroup.leftAddIncBtn.Stop ();
			}

			var rightEquip = equipGroup.rightEquip;
			if (CanUseAddIncreaseBtn (rightEquip)) {
				equipGroup.rightAddIncBtn.Play ();
			} else {
				equipGroup.rightAddIncBtn.Stop ();
			}

			UpdateAddIncBtnPrice (gamePlayCtrl.arenaInfo.coinAmount,
				gamePlayCtrl.arenaInfo.arenaData.priceOfRestoreInc);
		}

		/// <summary>
		/// The price turns red when coins fall short: with 30 coins and a price of 50 it is red,
		/// and at exactly 50 it is white, matching the &gt;= test in CanPayForAddIncrease. The
		/// equip group's price is read from arenaInfo directly; UpdateAddIncreaseBtns passes those
		/// same values here.
		/// </summary>
		private void UpdateAddIncBtnPrice (int coinAmount, int price) {
			Color color = Color.white;
			if (coinAmount < price) {
				color = Color.red;
			}

			view.uiEquipGroup.UpdateAddIncBtnPrice (gamePlayCtrl.arenaInfo.coinAmount,
				gamePlayCtrl.arenaInfo.arenaData.priceOfRestoreInc);

			view.addIncBtn.SetPrice (price, color);
		}

		private void OnItemPackAreaEnter (GameObject obj) {
			if (view == null) {
				return;
			}

			// Both the equip group and the item pack switch style over 0.5 seconds.
			view.uiEquipGroup.SetPlayerRoundStyle (0.5f);
			view.itemPackView.SetPlayerRoundStyle (0.5f);
		}

		private void OnItemPackAreaExit (GameObject obj) {
			if (view == null) {
				return;
			}

			view.uiEquipGroup.SetNotPlayerRoundStyle (0.5f);
			view.itemPackView.SetNotPlayerRoundStyle (0.5f);
			// Leaving the area cancels any selection, so a use or add-increase button does not
			// stay up after the pointer leaves.
			CancalConfirmedUsableCard ();
		}



		// Enter & Exit
		// 장착 카드

		private void OnEquipEnter (UICardItem cardItem, PointerEventData eventData) {
			// Shows a card tooltip only for a non-null card item.
			if (view == null) {
				return;
			}

			if (cardItem == null) {
				return;
			}

			uiKeywordCtrl.ShowCard (cardItem, 100, 100);
		}

		private void OnEquipExit (UICardItem cardItem, PointerEventData eventData) {
			if (view == null) {
				return;
			}

			uiKeywordCtrl.Hide ();
		}

		private void OnItemPackEnter (UISmallCard smallItem, PointerEventData eventData) {
			if (view == null) {
				return;
			}

			uiKeywordCtrl.ShowCard (smallItem, 100, 100);
		}

		private void OnItemPackExit (UISmallCard smallItem, PointerEventData eventData) {
			if (view == null) {
				return;
			}
			uiKeywordCtrl.Hide ();
		}


		// Down
		private void OnEquipDown (UICardItem cardItem, PointerEventData eventData) {
			ConfirmedUsableCard (cardItem);
		}

		private void OnItemPackDown (UISmallCard smallItem, PointerEventData eventData) {
			ConfirmedUsableCard (smallItem);
		}

		// 선택한 값은 IUIEquippable
		private void ConfirmedUsableCard (IUIEquippable equippable) {
			IUIEquippable lastConfirmedCard = this.confirmedCard;
			CancalConfirmedUsableCard ();

			if (lastConfirmedCard != null) {
				if (lastConfirmedCard == equippable) {
					return;
				}
			}

			if (equippable == null) {
				return;
			}
			Card card = equippable.GetCard ();
			if (card == null) {
				return;
			}
			
			bool anyConfirmed = false;

			if (UsingCardFlags.CanUseItemInNotFighting (card)) {
				// use item
				anyConfirmed = true;
				view.useItemBtn.Play (equippable.GetUseItemPos ());
			} else if (CanUseAddIncreaseBtn (card) && !IsEquipCard (card)) {
				// add Inc
				anyConfirmed = true;
				view.addIncBtn.SetPos (equippable.GetUseItemPos ());
				view.addIncBtn.Play ();
			}

			// Only a card that got an action button becomes the selection and is highlighted.
			if (anyConfirmed) {
				this.confirmedCard = equippable;
				confirmedCard.SetSelect ();
				confirmedCard.ShowLightBorder ();
			}
		}


		// 장착한 카드
		private bool IsEquipCard (Card card) {
			if (card == null) {
				return false;
			}

			Card leftCard = view.uiEquipGroup.leftEquip.cardItem.GetCard ();
			if (leftCard != null) {
				if (leftCard == card) {
					return true;
				}
			}

			Card rightCard = view.uiEquipGroup.rightEquip.cardItem.GetCard ();
			if (rightCard != null) {
				if (rightCard == card) {
					return true;
				}
			}

			return false;
		}


		// 선택한 것 취소
		private void CancalConfirmedUsableCard () {
			view.useItemBtn.Stop ();
			view.addIncBtn.Stop ();

			if (confirmedCard == null) {
				return;
			}

			confirmedCard.HideLightBorder ();
			confirmedCard.SetDeselect ();
			confirmedCard = null;
		}


		/// <summary>
		/// Needs a game in progress, a selection and a hero. On success it refreshes equipment,
		/// item pack and HP bar, and plays the heal effect with the count from the out parameter
		/// before clearing the selection. On failure the selection stays.
		/// </summary>
		private void OnUseItemBtnClick () {
			if (gamePlayCtrl == null) {
				return;
			}

			CardController cardCtrl = gamePlayCtrl.cardCtrl;
			if (confirmedCard == null) {
				return;
			}

			CharacterBase hero = gamePlayCtrl.charaCtrl.GetHero ();
			if (hero == null) {
				return;
			}
			Card card = confirmedCard.GetCard ();
			
			int increaseCount = 0;
			if (UsingCardFlags.UseHealItemOnNotFighting (card, hero, cardCtrl, out increaseCount)) {
				this.UpdateEquipments (hero);
				this.UpdateItemPack (cardCtrl.itemPack);
				UpdateHpBar (hero);

				uiRootCtrl.PlayHealEffByUsePotion (view.hpBarView.GetTextEffectPos(), increaseCount);
				// status does not change. so we do not need accesses

				CancalConfirmedUsableCard ();
			}
		}

		// btn enable condition: also check if equip item can add increase count
		private bool CanUseAddIncreaseBtn (UIEquipmentItem equipItem) {
			if (equipItem == null) {
				return false;
			}

			Card card = equipItem.cardItem.GetCard ();
			return CanUseAddIncreaseBtn (card);
		}

		// btn enable condition: also check if equip item can add increase count
		private bool CanUseAddIncreaseBtn (Card card) {
			// 1. show
			if (card == null || card.data == null) {
				return false;
			}
			if (!card.data.IsShowIncrease ()) {
				return false;
			}

			// 2. increcount limit
			if (!card.IsUsedAnyIncrease ()) {
				return false;
			}

			return true;
		}

		

		/// <summary>
		/// Holding exactly the price counts as enough.
		/// </summary>
		private bool CanPayForAddIncrease () {
			if (gamePlayCtrl == null || gamePlayCtrl.arenaInfo == null) {
				return false;
			}

			return gamePlayCtrl.arenaInfo.coinAmount >= gamePlayCtrl.arenaInfo.arenaData.priceOfRestoreInc;
		}

		/// <summary>
		/// Reads the slot's card at click time and places any message at the slot button. The
		/// buttons are refreshed afterwards whether or not the purchase succeeded.
		/// </summary>
		private void OnLeftAddIncreaseBtnClick () {
			if (view == null) {
				return;
			}
			if (!this.enableAddIncreaseSystem) {
				return;
			}
			Card card = view.uiEquipGroup.leftEquip.cardItem.GetCard ();
			DoAddIncrease (card, view.uiEquipGroup.leftAddIncBtn.transform.position);
			UpdateAddIncreaseBtns ();
		}

		private void OnRightAddIncreaseBtnClick () {
			if (view == null) {
				return;
			}
			if (!this.enableAddIncreaseSystem) {
				return;
			}
			Card card = view.uiEquipGroup.rightEquip.cardItem.GetCard ();
			DoAddIncrease (card, view.uiEquipGroup.rightAddIncBtn.transform.position);
			UpdateAddIncreaseBtns ();
		}

		/// <summary>
		/// Clears the selection only when the purchase succeeds; after a failed payment the button
		/// stays up for another try.
		/// </summary>
		private void OnItemPackAddIncreaseBtnClick () {
			if (this.confirmedCard == null) {
				return;
			}

			if (view == null) {
				return;
			}
			if (!this.enableAddIncreaseSystem) {
				return;
			}
			Card card = this.confirmedCard.GetCard ();
			if (card == null) {
				return;
			}
			if (!CanUseAddIncreaseBtn (card)) {
				return;
			}

			Vector3 msgPos = view.addIncBtn.transform.position;
			
			if (DoAddIncrease (card, msgPos)) {
				CancalConfirmedUsableCard ();
			}
			UpdateAddIncreaseBtns ();
		}
		
		/// <summary>
		/// Checks the card first. When coins are short it shows the not-enough-money text and the
		/// error sound at msgPos and stops. Otherwise it pays priceOfRestoreInc, updates the coin
		/// display, adds exactly one increase count, refreshes equipment and item pack, and flies a
		/// +1 from msgPos. For example, 120 coins at a price of 50 leaves 70.
		/// </summary>
		private bool DoAddIncrease (Card card, Vector3 msgPos) {
			if (card == null || card.data == null) {
				return false;
			}

			if (!CanUseAddIncreaseBtn (card)) {
				return false;
			}

			if (!this.CanPayForAddIncrease ()) {
				this.uiRootCtrl.uiEffectCtrl
					.ShowTextEffect (msgPos, StringDB_UI.instance.GetLocString (StringDB_UI_Keys.UI_NotEnoughMoney));
				audioCtrl.PlaySFX (GameSFX.UIGeneral_Error, 1.0f);
				return false;
			}

			if (gamePlayCtrl == null) {
				return false;
			}

			CharacterBase hero = gamePlayCtrl.charaCtrl.GetHero ();
			if (hero == null) {
				return false;
			}

			var arenaInfo = this.gamePlayCtrl.arenaInfo;
			if (arenaInfo == null) {
				return false;
			}
			// pay the coin
			audioCtrl.PlaySFX (GameSFX.CoinUse, 1.0f);
			arenaInfo.CostCoin (arenaInfo.arenaData.priceOfRestoreInc);
			UpdateCoinNumber (arenaInfo.coinAmount);
			// add increase
			int increaseCount = 1;
			card.AddIncreaseCount (increaseCount);
			
			// view visual
			this.UpdateEquipments (hero);
			this.UpdateItemPack (gamePlayCtrl.cardCtrl.itemPack);

			// show number flying up
			uiRootCtrl.uiEffectCtrl
				.ShowAddNumberEffect (msgPos, increaseCount);
			return true;
		}
		

		#endregion // Price System

	}
}
