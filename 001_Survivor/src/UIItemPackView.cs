/*
 * Drives a row of item-pack slots, each a UISmallItem holding a UISmallCard. Callbacks are fanned
 * out to every slot, the pack's cards are redrawn into the slots on each update, and the panel
 * slides between two positions for player and non-player rounds. The rest position is captured in
 * Awake, so both slide methods work relative to where the layout placed the panel. The update
 * methods report which slots now hold a different card than before, letting callers react only to
 * new arrivals.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

namespace Survivor {
	public class UIItemPackView : MonoBehaviour {
		[SerializeField] private UIPointEnterExitHandler pointEnterExitHandler;
		[SerializeField] private Graphic areaCollider;
		[SerializeField] public UISmallItem[] smallItems;
		private Vector2 originAnchorPos;

		/// <summary>
		/// The area collider starts disabled, with its enter and exit callbacks cleared, until
		/// EnableAreaCollider is called.
		/// </summary>
		private void Awake() {
			originAnchorPos = (this.transform as RectTransform).anchoredPosition;
			DisableAreaCollider();
		}

		/// <summary>
		/// Gives each slot its array index and starts it disabled. UpdateItemPackView later enables
		/// the slots that have a card entry.
		/// </summary>
		public void Init() {
			// カードスロット初期化
			for (int i = 0; i < smallItems.Length; i++) {
				smallItems[i].Init(i);
				smallItems[i].DisableSlot();
			}
		}

		public void FreeCards() {
			for (int i = 0; i < smallItems.Length; i++) {
				var slot = smallItems[i];
				slot.smallCard.FreeCard();
			}
		}

		public void SetBorderCallbacks(UISmallItem.OnBorderPointCallback onBorderClick, UISmallItem.OnBorderPointCallback onBorderDrop) {
			for (int i = 0; i < smallItems.Length; i++) {
				var slot = smallItems[i];
				slot.SetBorderCallbacks(onBorderClick, onBorderDrop);
			}
		}

		public void SetCallbacks(UISmallCard.OnItemPointCallback onPointEnter, UISmallCard.OnItemPointCallback onPointExit, UISmallCard.OnItemPointCallback onPointDown) {
			for (int i = 0; i < smallItems.Length; i++) {
				var slot = smallItems[i];
				// Only enter, exit and point-down are wired, and the third callback of
				// SetCallbacks stays null.
				slot.smallCard.SetCallbacks(onPointEnter, onPointExit, null, onPointDown);
			}
		}

		public void SetDragCallbacks(UISmallCard.OnItemPointCallback onDrag, UISmallCard.OnItemPointCallback onInitDrag, UISmallCard.OnItemPointCallback onBeginDrag, UISmallCard.OnItemPointCallback onEndDrag, UISmallCard.OnItemPointCallback onDrop) {
			for (int i = 0; i < smallItems.Length; i++) {
				var slot = smallItems[i];
				slot.smallCard.SetDragCallbacks(onDrag, onInitDrag, onBeginDrag, onEndDrag, onDrop);
			}
		}

		public void EnableAreaCollider(Action<GameObject> onAreaEnter, Action<GameObject> onAreaExit) {
			areaCollider.enabled = true;
			pointEnterExitHandler.SetCallbacks(onAreaEnter, onAreaExit);
		}

		public void DisableAreaCollider() {
			areaCollider.enabled = false;
			pointEnterExitHandler.SetCallbacks(null, null);
		}

		/// <summary>
		/// Clears only the border and pointer callbacks; drag callbacks set by SetDragCallbacks
		/// stay in place.
		/// </summary>
		public void CleanCallbacks() {
			for (int i = 0; i < smallItems.Length; i++) {
				var item = smallItems[i];
				item.SetBorderCallbacks(null, null);
				item.smallCard.SetCallbacks(null, null, null, null);
			}
		}

		/// <summary>
		/// Takes the card from each ItemPackInfo in order. itemPackInfos must not be null, unlike
		/// the card-list overload, which accepts null.
		/// </summary>
		public List<UISmallCard> UpdateItemPackView(List<ItemPackInfo> itemPackInfos, CharacterAction charaAct = null, CardController cardCtrl = null) {
			List<Card> cards = itemPackInfos.Select(o => o.card).ToList();
			return UpdateItemPackView(cards, charaAct, cardCtrl);
		}

		/// <summary>
		/// アイテムパック表示の更新.
		/// </summary>
		/// <param name="cards"></param>
		/// <param name="charaAct"></param>
		/// <param name="cardCtrl"></param>
		/// <returns>今まで無かったカードが追加された場合はそれ</returns>
		public List<UISmallCard> UpdateItemPackView(List<Card> cards, CharacterAction charaAct = null, CardController cardCtrl = null) {
			List<UISmallCard> newCardItems = new List<UISmallCard>();

			for (int i = 0; i < smallItems.Length; i++) {
				var slot = smallItems[i];
				var smallCard = slot.smallCard;

				// 移動中元の変更点をチェックするので、移動させるまで現在の設定値を取得する
				Card prevCard = smallCard.GetCard();

				smallCard.FreeCard();
				// Slots past the card list are disabled. A slot within range whose card is null or
				// has no data stays enabled, with its card hidden and not interactable.
				if (cards == null || i >= cards.Count) {
					// カード設定無し
					slot.DisableSlot();
				}
				else {
					slot.EnableSlot();
					slot.EnableBorderInteractable();

					smallCard.HideCard();
					smallCard.HideLightBorder();
					smallCard.DisableInteractable();
					slot.HideUnlockedPanel();

					Card card = cards[i];
					if (card != null && card.data != null) {
						smallCard.SetCard(card);
						smallCard.SetView(card, charaAct, cardCtrl);
						smallCard.EnableInteractable();

						// Cards are compared by reference, so passing the same Card object again
						// is not counted as new.
						if (prevCard != card) {
							newCardItems.Add(smallCard);
						}
					}
				}
			}

			return newCardItems;
		}

		/// <summary>
		/// Example with 8 slots, unlockLimit 6 and subLimit 2: slots 0-3 are open, slots 4-5 show
		/// the locked panel without an unlock button, and slots 6-7 show it with the button. If
		/// subLimit exceeds unlockLimit, every unlocked slot shows the button-less panel.
		/// </summary>
		public List<UISmallCard> UpdateItemPackViewForLaunchStore(List<ItemPackInfo> itemPackInfos, int unlockLimit, int subLimit) {
			List<Card> cards = itemPackInfos.Select(o => o.card).ToList();

			int unlockCount = unlockLimit;
			int subRestrict = unlockLimit - subLimit;

			List<UISmallCard> newCardItems = new List<UISmallCard>();

			for (int i = 0; i < smallItems.Length; i++) {
				var slot = smallItems[i];
				var smallCard = slot.smallCard;

				// 移動中元の変更点をチェックするので、移動させるまで現在の設定値を取得する
				Card prevCard = smallCard.GetCard();

				smallCard.FreeCard();
				if (unlockCount > 0) {
					unlockCount--;
					if (subRestrict > 0) {
						subRestrict--;
						slot.HideUnlockedPanel();
					}
					else {
						slot.ShowUnlockedPanel(isShowUnlockBtn: false);
					}
				}
				else {
					slot.ShowUnlockedPanel(isShowUnlockBtn: true);
				}

				// Unlike UpdateItemPackView, every slot stays enabled here, and a card in a locked
				// slot is still drawn, without character or controller context.
				slot.EnableSlot();
				slot.EnableBorderInteractable();

				smallCard.HideCard();
				smallCard.HideLightBorder();
				smallCard.DisableInteractable();

				// カード設定
				if (cards != null && i < cards.Count) {
					Card card = cards[i];
					if (card != null && card.data != null) {
						smallCard.SetCard(card);
						smallCard.SetView(card, null, null);
						smallCard.EnableInteractable();

						if (prevCard != card) {
							newCardItems.Add(smallCard);
						}
					}
				}
			}

			return newCardItems;
		}

		/// <summary>
		/// Both GetIndex overloads return -1 for null or when nothing matches. The Card overload
		/// compares references and returns the first slot holding that card.
		/// </summary>
		public int GetIndex(UISmallItem item) {
			if (item == null)
				return -1;

			for (int i = 0; i < smallItems.Length; i++) {
				if (smallItems[i] == item) {
					return i;
				}
			}

			return -1;
		}

		public int GetIndex(Card card) {
			if (card == null)
				return -1;

			for (int i = 0; i < smallItems.Length; i++) {
				if (smallItems[i].smallCard.GetCard() == card) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Each call starts a new tween toward the rest position stored in Awake.
		/// </summary>
		public void SetPlayerRoundStyle(float duration) {
			var rt = this.transform as RectTransform;
			var _ = rt.DOAnchorPos(originAnchorPos, duration).SetEase(Ease.OutBack);
		}

		public void SetNotPlayerRoundStyle(float duration) {
			// プレイヤー以外のラウンド時に、右に少しずらす
			var rt = this.transform as RectTransform;
			var _ = rt.DOAnchorPos(originAnchorPos + new Vector2(100, 0), duration).SetEase(Ease.InOutBack);
		}

		public void HideBorder() {
			foreach (var item in smallItems) {
				item.HideBorder();
			}
		}

		public void DisableBorderInteractable() {
			foreach (var item in smallItems) {
				item.DisableBorderInteractable();
			}
		}

		public void EnableCardItemInteractable() {
			foreach (var item in smallItems) {
				item.smallCard.EnableInteractable();
			}
		}

		public void DeselectCard() {
			foreach (var item in smallItems) {
				item.DeselectCard();
			}
		}

		public void HideLightBorder() {
			foreach (var item in smallItems) {
				item.HideLightBorder();
			}
		}

		/// <summary>
		/// Matches by reference against each slot's UISmallCard, so the result is true only for one
		/// of this pack's own cards.
		/// </summary>
		public bool Contains(IUIEquippable equippable) {
			foreach (var item in smallItems) {
				if (equippable == item.smallCard) {
					return true;
				}
			}
			return false;
		}

		public void SetUseItemPosOffset(Vector3 offset) {
			for (int i = 0; i < smallItems.Length; i++) {
				var item = smallItems[i];
				item.smallCard.useItemPosOffset = offset;
			}
		}
	}
}
