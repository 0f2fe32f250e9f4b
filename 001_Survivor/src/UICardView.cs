/*
 * Keeps the hand as card items taken from an object pool and held in usingCardItems, whose order
 * sets both the left-to-right layout and which hotkey each card shows. Pointer and drag callbacks
 * are pushed to the current items and also stored, so that GetNewUICardItem can give them to items
 * taken from the pool later. GetHandPos computes each slot and MoveItem applies it, first killing
 * any running tween on that item so that a newer sort or selection replaces the older one. Init
 * records the panel position that both round-style methods move relative to, and it empties the
 * hand.
 */
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// The hand: pooled card items laid out side by side and centred. A selected card lifts and
    /// pushes its neighbours aside.
    /// </summary>
    public class UICardView : MonoBehaviour
    {
        [SerializeField] private ObjectPool cardItemPool;
        [SerializeField] private CanvasGroup handPanelCanvasGroup;
        [SerializeField] private RectTransform handPanelTrans;

        /// <summary>
        /// Distance between card centres; the hand is squeezed to fit maxHandWidth.
        /// </summary>
        [SerializeField] private float cardSpacing = 160f;
        /// <summary>
        /// Upper bound on the distance between the first and last card centres, not counting card
        /// widths.
        /// </summary>
        [SerializeField] private float maxHandWidth = 1000f;

        /// <summary>
        /// How far the neighbours of a selected card move aside.
        /// </summary>
        [SerializeField] private float selectedSpreadX = 40f;
        /// <summary>
        /// Height passed to SetSelect for each card that ShowSelectedCards lifts.
        /// </summary>
        [SerializeField] private float selectedPosY = 40f;
        [SerializeField] private float sortDuration = 0.3f;

        /// <summary>
        /// The hand slides down by this much outside the player's round.
        /// </summary>
        [SerializeField] private float notPlayerRoundOffsetY = -120f;

        /// <summary>
        /// Each item in this list is in the hand, and its index is its slot. Recycled items are
        /// removed from it.
        /// </summary>
        public List<UICardItem> usingCardItems = new List<UICardItem>();

        /// <summary>
        /// Kept so that items taken from the pool after SetPointerCallbacks get the same handlers.
        /// </summary>
        private UICardItem.OnItemPointCallback onPointEnter;
        private UICardItem.OnItemPointCallback onPointExit;
        private UICardItem.OnItemPointCallback onPointClick;
        private UICardItem.OnItemPointCallback onPointDown;
        private UICardItem.OnItemPointCallback onPointUp;

        private UICardItem.OnItemPointCallback onDrag;
        private UICardItem.OnItemPointCallback onInitDrag;
        private UICardItem.OnItemPointCallback onBeginDrag;
        private UICardItem.OnItemPointCallback onEndDrag;
        private UICardItem.OnItemPointCallback onDrop;

        /// <summary>
        /// Both round styles tween to this position or to an offset from it, so repeated switches
        /// never add up.
        /// </summary>
        private Vector2 handPanelOriginPos;
        /// <summary>
        /// Stops a later Init from recording an origin while the panel is slid down by
        /// SetNotPlayerRoundStyle.
        /// </summary>
        private bool isInited = false;

        public void Init()
        {
            if (!this.isInited)
            {
                this.handPanelOriginPos = this.handPanelTrans.anchoredPosition;
                this.isInited = true;
            }
            // Every Init empties the hand, not only the first one.
            RecycleAllCardsImmediate();
            this.handPanelCanvasGroup.EnableInteractable();
        }

        #region Callbacks
        /// <summary>
        /// Given to every hand card, now and when it is taken from the pool.
        /// </summary>
        public void SetPointerCallbacks(UICardItem.OnItemPointCallback onPointEnter, UICardItem.OnItemPointCallback onPointExit,
            UICardItem.OnItemPointCallback onPointClick, UICardItem.OnItemPointCallback onPointDown, UICardItem.OnItemPointCallback onPointUp)
        {
            this.onPointEnter = onPointEnter;
            this.onPointExit = onPointExit;
            this.onPointClick = onPointClick;
            this.onPointDown = onPointDown;
            this.onPointUp = onPointUp;

            foreach (var item in this.usingCardItems)
            {
                item.SetCallbacks(onPointEnter, onPointExit, onPointClick, onPointDown, onPointUp);
            }
        }

        public void SetDragCallbacks(UICardItem.OnItemPointCallback onDrag, UICardItem.OnItemPointCallback onInitDrag,
            UICardItem.OnItemPointCallback onBeginDrag, UICardItem.OnItemPointCallback onEndDrag, UICardItem.OnItemPointCallback onDrop)
        {
            this.onDrag = onDrag;
            this.onInitDrag = onInitDrag;
            this.onBeginDrag = onBeginDrag;
            this.onEndDrag = onEndDrag;
            this.onDrop = onDrop;

            foreach (var item in this.usingCardItems)
            {
                item.SetDragCallbacks(onDrag, onInitDrag, onBeginDrag, onEndDrag, onDrop);
            }
        }
        #endregion

        #region Pool
        /// <summary>
        /// A fresh card item at the right end of the hand, without a card yet.
        /// </summary>
        public UICardItem GetNewUICardItem()
        {
            UICardItem item = this.cardItemPool.GetPoolObject<UICardItem>();
            // Clears position, animation, selection, border and hotkey state left over from the
            // item's last use.
            item.ResetAnchoredPostion();
            item.ResetDestroyAni();
            item.SetDeselect(true);
            item.HideLightBorder();
            item.HideHotkey();
            item.SetCallbacks(this.onPointEnter, this.onPointExit, this.onPointClick, this.onPointDown, this.onPointUp);
            item.SetDragCallbacks(this.onDrag, this.onInitDrag, this.onBeginDrag, this.onEndDrag, this.onDrop);
            // Draws above the other items. Adding it to the end of the list gives it the rightmost
            // slot at the next sort.
            item.transform.SetAsLastSibling();

            this.usingCardItems.Add(item);
            return item;
        }

        public void RecycleCardImmediate(UICardItem item)
        {
            if (item == null)
            {
                return;
            }

            // Removed before pooling so that the list never holds a pooled item. An item that is
            // not in the list is still pooled.
            this.usingCardItems.Remove(item);
            // Stops a running slide from moving the item after it has been handed out again.
            DOTween.Kill(item.transform);
            item.ResetAnchoredPostion();
            RecycleFromCardPool(item);
        }

        /// <summary>
        /// Returns an item (already out of the hand, e.g. after its play animation) to the pool.
        /// </summary>
        public void RecycleFromCardPool(UICardItem item)
        {
            if (item == null)
            {
                return;
            }

            item.FreeCard();
            item.SetDeselect(true);
            item.HideLightBorder();
            this.cardItemPool.RecyclePoolObject(item.gameObject);
        }

        public void RecycleAllCardsImmediate()
        {
            // Walks backwards because each call removes the item from the list. Walking forwards
            // would skip every other item.
            for (int i = this.usingCardItems.Count - 1; i >= 0; i--)
            {
                RecycleCardImmediate(this.usingCardItems[i]);
            }
            this.usingCardItems.Clear();
        }
        #endregion

        #region Layout
        /// <summary>
        /// Lays the hand out again. New cards are put in place at once and take input (a pooled item
        /// was made non-interactive when its last card was played); the others slide.
        /// </summary>
        public void SortHandCards(List<UICardItem> newCards = null)
        {
            for (int i = 0; i < this.usingCardItems.Count; i++)
            {
                UICardItem item = this.usingCardItems[i];
                // Setting siblings in list order makes each card draw over the card to its left.
                item.transform.SetAsLastSibling();

                Vector2 pos = GetHandPos(i, this.usingCardItems.Count);
                // New items snap to their slot, which avoids a slide from wherever the pooled item
                // was left.
                bool isNew = newCards != null && newCards.Contains(item);
                if (isNew)
                {
                    item.EnableInteractable();
                }
                MoveItem(item, pos, isNew ? 0f : this.sortDuration);
            }
        }

        /// <summary>
        /// Lifts the selected card and moves its neighbours aside; null puts the hand back in a
        /// row. Only hand cards are affected.
        /// </summary>
        public void SortHandCardsForSelected(IUIEquippable selected, float duration)
        {
            int selectedIndex = -1;
            for (int i = 0; i < this.usingCardItems.Count; i++)
            {
                // The cast to object compares references and bypasses UnityEngine.Object's
                // overloaded ==. A selection that is not in the hand leaves -1, so every card goes
                // back to its plain row slot.
                if ((object)this.usingCardItems[i] == (object)selected)
                {
                    selectedIndex = i;
                    break;
                }
            }

            for (int i = 0; i < this.usingCardItems.Count; i++)
            {
                Vector2 pos = GetHandPos(i, this.usingCardItems.Count);
                if (selectedIndex >= 0 && i != selectedIndex)
                {
                    // With 3 cards and selectedIndex 1, card 0 moves 40 left, card 2 moves 40
                    // right, and card 1 keeps its slot.
                    pos.x += i < selectedIndex ? -this.selectedSpreadX : this.selectedSpreadX;
                }
                MoveItem(this.usingCardItems[i], pos, duration);
            }
        }

        private Vector2 GetHandPos(int index, int count)
        {
            // With zero or one card the hand is centred, and the division by count - 1 below is
            // never reached.
            if (count <= 1)
            {
                return Vector2.zero;
            }

            // With 3 cards, 1000 / 2 = 500, so spacing stays 160 and the slots are -160, 0 and
            // 160. With 8 cards, 1000 / 7 ≈ 142.9, so the slots run from -500 to 500.
            float spacing = Mathf.Min(this.cardSpacing, this.maxHandWidth / (count - 1));
            float startX = -spacing * (count - 1) * 0.5f;
            return new Vector2(startX + spacing * index, 0f);
        }

        private void MoveItem(UICardItem item, Vector2 pos, float duration)
        {
            RectTransform trans = item.transform as RectTransform;
            // An item without a RectTransform is skipped.
            if (trans == null)
            {
                return;
            }

            DOTween.Kill(trans);
            // A zero or negative duration places the item at once.
            if (duration <= 0f)
            {
                trans.anchoredPosition = pos;
                return;
            }
            // OutQuart starts fast and settles into the slot.
            trans.DOAnchorPos(pos, duration).SetEase(Ease.OutQuart);
        }
        #endregion

        #region Select / Light Border
        public void DeselectAllCards()
        {
            foreach (var item in this.usingCardItems)
            {
                item.SetDeselect(false);
            }
        }

        public void HideAllLightBorderCards()
        {
            foreach (var item in this.usingCardItems)
            {
                item.HideLightBorder();
            }
        }

        /// <summary>
        /// The given cards stay lifted; the rest go back.
        /// </summary>
        public void ShowSelectedCards(UICardItem[] selectedItems)
        {
            foreach (var item in this.usingCardItems)
            {
                // selectedItems must not be null, because Array.IndexOf throws on a null array.
                if (System.Array.IndexOf(selectedItems, item) >= 0)
                {
                    item.SetSelect(0f, this.selectedPosY);
                }
                else
                {
                    item.SetDeselect(false);
                }
            }
        }

        public void ShowLightBorderCards(UICardItem[] lightItems)
        {
            foreach (var item in this.usingCardItems)
            {
                // Lit and unlit states are both set, so a border from an earlier call is cleared
                // when its item is no longer listed.
                if (System.Array.IndexOf(lightItems, item) >= 0)
                {
                    item.ShowLightBorder();
                }
                else
                {
                    item.HideLightBorder();
                }
            }
        }
        #endregion

        #region Hotkeys
        /// <summary>
        /// Hand card i shows the key of hotkey i; cards past the keys show none.
        /// </summary>
        public void UpdateHotkeyTexts(List<HotkeyData> hotkeyDatas, bool isHide)
        {
            for (int i = 0; i < this.usingCardItems.Count; i++)
            {
                UICardItem item = this.usingCardItems[i];
                // With 3 hotkeys and 5 cards, cards 3 and 4 hide their hotkey. A null entry also
                // hides it, and so does isHide for every card.
                if (isHide || hotkeyDatas == null || i >= hotkeyDatas.Count || hotkeyDatas[i] == null)
                {
                    item.HideHotkey();
                    continue;
                }
                item.ShowHotkey(hotkeyDatas[i].GetHotkeyText());
            }
        }
        #endregion

        #region Round Style
        public void SetPlayerRoundStyle(float duration)
        {
            // Killing first stops a half-finished slide from fighting the new one when styles
            // switch quickly.
            DOTween.Kill(this.handPanelTrans);
            // OutBack overshoots slightly before settling at the recorded origin.
            this.handPanelTrans.DOAnchorPos(this.handPanelOriginPos, duration).SetEase(Ease.OutBack);
        }

        public void SetNotPlayerRoundStyle(float duration)
        {
            DOTween.Kill(this.handPanelTrans);
            Vector2 pos = this.handPanelOriginPos;
            // With the default -120, the panel slides down by 120 from its origin.
            pos.y += this.notPlayerRoundOffsetY;
            this.handPanelTrans.DOAnchorPos(pos, duration).SetEase(Ease.InOutBack);
        }

        public void EnableHandPanelInteractable()
        {
            this.handPanelCanvasGroup.EnableInteractable();
        }
        #endregion
    }
}
