/*
 * Fills a save-history panel from one GameProgress record with header texts, a status line and
 * three card lists, shown through fixed slot arrays or an object pool. Init must run first so the
 * buttons and the fixed trinket and equipment slots carry their callbacks and indices. SetView
 * then writes the texts. Each Update*Items method refreshes one list on its own, hiding or
 * recycling the old entries before showing new ones. Every label comes from StringDB_UI localized
 * strings.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Survivor {
	public class UIHistoryView : UIViewBase {
		[SerializeField] public RectTransform contentRectTrans;
		[SerializeField] public Button btnClose;
		[SerializeField] public Button btnOpenFolder;
		[SerializeField] public TextMeshProUGUI title;
		[SerializeField] public Button btnArrowLeft;
		[SerializeField] public Button btnArrowRight;
		[SerializeField] public TextMeshProUGUI textName;
		[SerializeField] public TextMeshProUGUI textStatus;
		[SerializeField] public TextMeshProUGUI textPlaytime;
		[SerializeField] public TextMeshProUGUI eventTitle;
		[SerializeField] public ObjectPool eventItemPoolFirst;
		[SerializeField] public ObjectPool eventItemPoolSecond;
		[SerializeField] public ObjectPool eventItemPoolThird;
		[SerializeField] public TextMeshProUGUI trinketTitle;
		[SerializeField] public UIHistoryCardItem[] trinketItems;
		[SerializeField] public TextMeshProUGUI equipmentTitle;
		[SerializeField] public UIHistoryCardItem[] equipmentItems;
		[SerializeField] public TextMeshProUGUI deckTitle;
		[SerializeField] public ObjectPool deckItemPool;

		/// <summary>
		/// Each fixed trinket and equipment slot gets its array position as its index. The
		/// Update*Items methods fill slots by that same position, so the item passed to a hover
		/// callback maps back to the card it shows.
		/// </summary>
		public void Init(UnityAction onExitClick, UnityAction onOpenFolderClick,
			Action<UIHistoryCardItem> onEquipmentItemEnter, Action<UIHistoryCardItem> onEquipmentItemExit,
			Action<UIHistoryCardItem> onTrinketItemEnter, Action<UIHistoryCardItem> onTrinketItemExit,
			UnityAction onArrowLeftClick, UnityAction onArrowRightClick) {
			btnClose.onClick.AddListener(onExitClick);
			btnOpenFolder.onClick.AddListener(onOpenFolderClick);
			btnArrowLeft.onClick.AddListener(onArrowLeftClick);
			btnArrowRight.onClick.AddListener(onArrowRightClick);

			// trinket
			for (int i = 0; i < trinketItems.Length; i++) {
				trinketItems[i].Init(i, onTrinketItemEnter, onTrinketItemExit);
			}

			// equipment
			for (int i = 0; i < equipmentItems.Length; i++) {
				equipmentItems[i].Init(i, onEquipmentItemEnter, onEquipmentItemExit);
			}
		}

		public void SetView(int fileIndex, GameProgress gp) {
			// The file index is shown 1-based, so index 0 reads as "... - 1".
			title.text = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_Title)} - {fileIndex + 1}";
			textName.text = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_FileName)} {gp.fileName}";

			string status = string.Empty;
			// Win and DemoEnd both show the orange win text and Lose shows red. Any other status
			// value falls to the plain in-progress text.
			switch (gp.status) {
				case GameProgressStatus.Win:
					status = $"<color=orange>{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_StatusWin)}</color>";
					break;
				case GameProgressStatus.Lose:
					status = $"<color=red>{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_StatusLose)}</color>";
					break;
				default:
					status = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_StatusPlaying);
					break;
				case GameProgressStatus.DemoEnd:
					status = $"<color=orange>{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_StatusWin)}</color>";
					break;
			}

			string exitText = string.Empty;
			// The count suffix is added only when it is positive, so a record with zero exits gets
			// no parenthesised number.
			if (gp.exitGameInFightingCnt > 0) {
				// 終了ボタンを押した回数(戦闘中のみカウント)
				exitText = $"<size=24>({gp.exitGameInFightingCnt})</size>";
			}
			textStatus.text = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_Status)} {status} <color=yellow>({GameDifficulty.GetDifficultyStr(gp.arenaKeepInfo.difficultyLevel)})</color> {exitText}";
			textPlaytime.text = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_Playtime)} {gp.totalPlayTime}";
			eventTitle.text = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_EventTitle)}({gp.levelOfTotal})";
			trinketTitle.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_TrinketTitle);
			equipmentTitle.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_EquipmentTitle);
			deckTitle.text = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIHistory_DeckTitle)}({gp.deck.Count})";
		}

		/// <summary>
		/// Rare returns light purple (0.8, 0.6, 1), SuperRare returns yellow, and every other
		/// rarity returns white. card.data must be non-null, and both callers check this first.
		/// </summary>
		private Color GetColorByCardRare(Card card) {
			switch (card.data.cardRare) {
				case CardRare.Rare:
					return new Color(0.8f, 0.6f, 1f);
				case CardRare.SuperRare:
					return new Color(1, 1, 0);
			}
			return Color.white;
		}

		/// <summary>
		/// Slot i shows cards[i]. Every slot is hidden first, so slots past the list end, null
		/// cards and cards without data stay hidden. Cards beyond the slot count are not shown, and
		/// a null list hides every slot.
		/// </summary>
		public void UpdateTrinketItems(List<Card> cards) {
			for (int i = 0; i < trinketItems.Length; i++) {
				UIHistoryCardItem slot = trinketItems[i];
				slot.gameObject.SetActive(false);

				if (cards != null) {
					if (i >= 0 && i < cards.Count) {
						Card card = cards[i];
						if (card != null && card.data != null) {
							Color col = GetColorByCardRare(card);
							slot.SetView(card.title, col);
							slot.HideNum();
							slot.gameObject.SetActive(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Slots are filled from equipmentCards and then continue into itemPackCards, so with 8
		/// equipment cards slot 10 shows itemPackCards[2]. A null equipmentCards hides every slot.
		/// </summary>
		public void UpdateEquipmentItems(Card[] equipmentCards, Card[] itemPackCards) {
			for (int i = 0; i < equipmentItems.Length; i++) {
				UIHistoryCardItem slot = equipmentItems[i];
				slot.gameObject.SetActive(false);

				// 装備品とアイテム袋をミックスして表示する(装備品、アイテム袋のスロット数は8で構成されていることを前提とする)
				Card card = null;

				if (equipmentCards != null) {
					if (i >= 0) {
						// 装備品エリアか?
						if (i < equipmentCards.Length) {
							card = equipmentCards[i];
						}
						else {
							// アイテム袋エリアか?
							int idx = i - equipmentCards.Length;
							if (idx < itemPackCards.Length) {
								card = itemPackCards[idx];
							}
						}
					}
				}

				if (card != null && card.data != null) {
					Color col = GetColorByCardRare(card);
					slot.SetView(card.title, col);
					slot.HideNum();

					// Unlike trinket and deck entries, equipment slots also show the card's
					// upgrade maximum and current value.
					int max = card.cardInfo.GetUpgradeIncreaseMax();
					int value = card.cardInfo.GetUpgradeValue();
					slot.SetNum(max, value);
					slot.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// デッキ全体の表示更新.
		/// </summary>
		/// <param name="deckCards"></param>
		public void UpdateDeckItems(List<Card> deckCards, Action<UIHistoryCardItem> onDeckItemEnter, Action<UIHistoryCardItem> onDeckItemExit) {
			// Every pooled deck item is returned before rebuilding, so no stale entries remain,
			// and then one item is taken per valid card.
			deckItemPool.RecycleAllPoolObjects();
			for (int i = 0; i < deckCards.Count; i++) {
				Card card = deckCards[i];
				// Null or data-less cards are skipped, but the index i passed to Init stays the
				// deck position. Item indices can therefore skip numbers yet still point into
				// deckCards.
				if (card != null && card.data != null) {
					// カードの色を更新
					Color col = Color.white;
					// UseEquip cards take the left or right attack colour, or white for any other
					// attack colour, and level-up cards are then brightened.
					if (card.data.cardType == CardType.UseEquip) {
						switch (card.cardInfo.attColor) {
							case CardAttackColor.Left:
								col = GameColorData.instance.COLOR_CARD_LEFT;
								break;
							case CardAttackColor.Right:
								col = GameColorData.instance.COLOR_CARD_RIGHT;
								break;
						}

						if (card.data.isLevelupCard) {
							// Multiplying scales alpha too: (0.5, 0.4, 0.3, 1) becomes (0.7, 0.56,
							// 0.42, 1.4), so alpha is set back to 1.
							col *= 1.4f;
							col.a = 1;
						}
					}
					else {
						// Non-equip cards stay white unless they are level-up cards.
						if (card.data.isLevelupCard) {
							col = GameColorData.instance.COLOR_NUMBER_UP;
						}
					}

					UIHistoryCardItem item = deckItemPool.GetPoolObject<UIHistoryCardItem>();
					item.Init(i, onDeckItemEnter, onDeckItemExit);
					item.SetView(card.title, col);
					item.HideNum();
				}
			}
		}
	}
}
