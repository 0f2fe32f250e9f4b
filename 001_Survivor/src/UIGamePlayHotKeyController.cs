/*
 * Builds a "GamePlay" hotkey receiver that maps the keys stored in HotkeyDatabase to
 * UIGamePlayController actions: the end-turn hold button, the tile card, the left and right
 * equipment slots and their increase buttons, the item-pack slots and up to nine hand cards. If
 * the database has no entry for a key, a warning is logged and that key is skipped.
 * ResetHotkeyReceiverForFight builds the receiver and hands it to a HotkeyInvoker, and
 * FreeHotkeyReceiverForFight pops it again. The stored hotkeyReceiver field is what links those
 * two calls. Each callback reads UI state when its key fires, not when it is bound.
 */
using UnityEngine;
using System.Collections.Generic;
using DrabeVan;

namespace Survivor
{
    public class UIGamePlayHotkeyController
    {
        private UIGamePlayController uiGamePlayCtrl;
        /// <summary>
        /// The receiver last given to an invoker, or null when none is held. Reset replaces it and
        /// Free clears it.
        /// </summary>
        private HotkeyReceiver hotkeyReceiver = null;

        public HotkeyDatabase hotkeyDB;
        /// <summary>
        /// Holds the hand entries found for slots 1 to 9, in slot order, and is refilled on every
        /// reset. A missing entry is skipped, so a list position need not equal the hand index.
        /// </summary>
        public List<HotkeyData> handHotkeyDatas = new List<HotkeyData>();

        public UIGamePlayHotkeyController(UIGamePlayController uiGamePlayCtrl, HotkeyDatabase hotkeyDB)
        {
            this.uiGamePlayCtrl = uiGamePlayCtrl;
            this.hotkeyDB = hotkeyDB;
        }

        // ReceiverInputStack에서 핫키를 제거
        public void FreeHotkeyReceiverForFight(HotkeyInvoker hotkeyInvoker)
        {
            // Calling Free twice, or before any reset, does nothing because of this check.
            if (hotkeyReceiver == null)
                return;
            hotkeyInvoker.PopReceiver(hotkeyReceiver);
            hotkeyReceiver = null;
        }

        // ReceiverInputStack에 핫키 추가
        public void ResetHotkeyReceiverForFight(HotkeyInvoker hotkeyInvoker)
        {
            // The old receiver is kept so that it can be passed to UpdateReceiver with the new one
            // at the end.
            HotkeyReceiver prevReceiver = null;
            if (hotkeyReceiver != null)
            {
                prevReceiver = hotkeyReceiver;
            }

            // SetHotkeyCallback writes into this field, so the field must be assigned before any
            // of the calls below.
            hotkeyReceiver = new HotkeyReceiver("GamePlay");
            SetHotkeyCallback(Hotkey.UIGamePlay_EndTurnBtnDown, OnHotkeyEndTurnDown);
            SetHotkeyCallback(Hotkey.UIGamePlay_EndTurnBtnUp, OnHotkeyEndTurnUp);

            SetHotkeyCallback(Hotkey.UIGamePlay_CardOfTile, OnHotkeyCardOfTile);
            SetHotkeyCallback(Hotkey.UIGamePlay_EquipmentSlotLeft, OnHotkeyEquipmentLeft);
            SetHotkeyCallback(Hotkey.UIGamePlay_EquipmentSlotRight, OnHotkeyEquipmentRight);
            SetHotkeyCallback(Hotkey.UIGamePlay_EquipmentIncreaseLeft, OnHotkeyEquipmentIncLeft);
            SetHotkeyCallback(Hotkey.UIGamePlay_EquipmentIncreaseRight, OnHotkeyEquipmentIncRight);

            var itemPackView = uiGamePlayCtrl.uiItemPackView;
            // A slot gets a key only if it is below ITEMPACK_MAX, inside smallItems and mapped by
            // GetItemPackHotkeyData. That method maps only indices 0 to 2, so index 3 would log a
            // warning.
            for (int i = 0; i < ConstValue.ITEMPACK_MAX; i++)
            {
                if (i >= itemPackView.smallItems.Length)
                    continue;

                var itemHotkeyData = GetItemPackHotkeyData(i);
                if (itemHotkeyData == null)
                {
                    Debug.LogWarning($"[SetHotkeyCallback] ItemPack fail: {i}");
                    continue;
                }
                // The slot is captured per iteration, so each closure acts on its own item.
                UISmallItem smallItem = itemPackView.smallItems[i];
                hotkeyReceiver.SetHotkeyCommand(itemHotkeyData.name, itemHotkeyData.keyCode, itemHotkeyData.cmdType, () =>
                {
                    if (smallItem.smallCard.GetInteractable())
                    {
                        // 사용가능한 아이템이면 아이템을 사용합니다.
                        uiGamePlayCtrl.DoSmallItemDown(smallItem.smallCard);
                    }
                    else if (smallItem.GetBorderInteractable())
                    {
                        // A swap is tried only when the card itself is not usable but its border
                        // is. After a successful swap, the dragged card is stopped and hidden.
                        if (uiGamePlayCtrl.DoSmallItemSwap(smallItem))
                        {
                            uiGamePlayCtrl.uiDragCardCtrl.StopDragingCard();
                            uiGamePlayCtrl.uiDragCardCtrl.HideDragingCard(true);
                        }
                    }

                });
            }

            handHotkeyDatas.Clear();

            // There are nine fixed slots, matching the nine cases in GetHandHotkeyData.
            for (int index = 0; index < 9; index++)
            {
                // The copy is needed because a C# for variable is shared by all closures. Without
                // it, every key would see 9 and hit the range check.
                var idx = index;

                var handHotkeyData = GetHandHotkeyData(idx);
                if (handHotkeyData == null)
                {
                    Debug.LogWarning($"[SetHotkeyCallback] Hand fail: {idx}");
                    continue;
                }

                handHotkeyDatas.Add(handHotkeyData); // 이건 핸드 손패용임.

                hotkeyReceiver.SetHotkeyCommand(handHotkeyData.name, handHotkeyData.keyCode, handHotkeyData.cmdType, () =>
                {
                    Debug.Log("HandCards down: " + idx);
                    // The hand is read when the key fires. If a hand slot's key is pressed while
                    // only three cards (indices 0 to 2) are held, it returns without acting.
                    var handCardItems = uiGamePlayCtrl.uiCardView.usingCardItems;
                    if (idx < 0 || idx >= handCardItems.Count)
                        return;
                    uiGamePlayCtrl.DoHandCardDown(handCardItems[idx]);
                });
            }


            // Only the first reset pushes. Later resets pass the old and new receivers to
            // UpdateReceiver.
            if (prevReceiver != null)
            {
                hotkeyInvoker.UpdateReceiver(prevReceiver, hotkeyReceiver);
            }
            else
            {
                hotkeyInvoker.PushReceiver(hotkeyReceiver);
            }
        }

        // 패의 핫키 받아옴
        private HotkeyData GetHandHotkeyData(int index)
        {
            // Maps index 0 to 8 onto Hand_1 to Hand_9 through index + 1, so index 2 gives Hand_3.
            // Any other index returns null.
            Hotkey eKey = Hotkey.UIGamePlay_Hand_1;
            switch (index + 1)
            {
                case 1: eKey = Hotkey.UIGamePlay_Hand_1; break;
                case 2: eKey = Hotkey.UIGamePlay_Hand_2; break;
                case 3: eKey = Hotkey.UIGamePlay_Hand_3; break;
                case 4: eKey = Hotkey.UIGamePlay_Hand_4; break;
                case 5: eKey = Hotkey.UIGamePlay_Hand_5; break;
                case 6: eKey = Hotkey.UIGamePlay_Hand_6; break;
                case 7: eKey = Hotkey.UIGamePlay_Hand_7; break;
                case 8: eKey = Hotkey.UIGamePlay_Hand_8; break;
                case 9: eKey = Hotkey.UIGamePlay_Hand_9; break;
                default: return null;
            }
            return hotkeyDB.GetHotkeyData(eKey);
        }

        /// <summary>
        /// Binds the callback on the current receiver, so it needs hotkeyReceiver to be non-null.
        /// It is only called after Reset assigns it.
        /// </summary>
        private void SetHotkeyCallback(Hotkey hotkey, System.Action callback)
        {
            var hotkeyData = hotkeyDB.GetHotkeyData(hotkey);
            if (hotkeyData == null)
            {
                Debug.LogWarning($"[SetHotkeyCallback] fail: {hotkey.ToString()}");
                return;
            }

            hotkeyReceiver.SetHotkeyCommand(hotkeyData.name, hotkeyData.keyCode, hotkeyData.cmdType, callback);
        }

        public HotkeyData GetItemPackHotkeyData(int index)
        {
            // Maps index 0 to 2 onto ItemPack_1 to ItemPack_3. Any other index returns null.
            Hotkey eKey = Hotkey.UIGamePlay_ItemPack_1;
            switch (index + 1)
            {
                case 1: eKey = Hotkey.UIGamePlay_ItemPack_1; break;
                case 2: eKey = Hotkey.UIGamePlay_ItemPack_2; break;
                case 3: eKey = Hotkey.UIGamePlay_ItemPack_3; break;
                default: return null;
            }
            return hotkeyDB.GetHotkeyData(eKey);
        }

        void OnHotkeyEndTurnDown()
        {
            // Down and up are bound to separate keys, so the hold button sees both the press and
            // the release.
            uiGamePlayCtrl.uiEndTurnView.holdBtn.DoBtnDown();
        }

        void OnHotkeyEndTurnUp()
        {
            uiGamePlayCtrl.uiEndTurnView.holdBtn.DoBtnUp();
        }

        void OnHotkeyEquipmentIncLeft()
        {
            // Both increase keys call one method and differ only in the CardAttackColor passed.
            uiGamePlayCtrl.DoIncreaseBtnClick(CardAttackColor.Left);
        }

        void OnHotkeyEquipmentIncRight()
        {
            uiGamePlayCtrl.DoIncreaseBtnClick(CardAttackColor.Right);
        }

        void OnHotkeyCardOfTile()
        {
            UICardOfTileView uiCardOfTileView = uiGamePlayCtrl.uiCardOfTile;
            // Using the tile card takes priority. Only when it is not interactable and its border
            // is does a swap with equippableCardOfTile happen.
            if (uiCardOfTileView.GetCardItemInteractable())
            {
                uiGamePlayCtrl.DoCardOfTileDown(uiCardOfTileView.cardItem);
            }
            else if (uiCardOfTileView.GetBorderInteractable())
            {
                uiGamePlayCtrl.DoCardItemSwap(uiGamePlayCtrl.equippableCardOfTile);
            }
        }

        void OnHotkeyEquipmentLeft()
        {
            // Using the equipped card comes first. If only the border is interactable, a swap is
            // tried, and its result decides whether the drag is stopped and hidden.
            UIEquipmentItem uiEquipmentItem = uiGamePlayCtrl.uiEquipGroup.leftEquip;
            if (uiEquipmentItem.GetCardItemInteractable())
            {
                uiGamePlayCtrl.DoEquipCardLeftDown(uiEquipmentItem.cardItem);
            }
            else if (uiEquipmentItem.GetBorderInteractable())
            {
                if (uiGamePlayCtrl.DoCardItemSwap(uiGamePlayCtrl.equippableCharaEquipLeft))
                {
                    uiGamePlayCtrl.uiDragCardCtrl.StopDragingCard();
                    uiGamePlayCtrl.uiDragCardCtrl.HideDragingCard(true);
                }
            }
        }

        void OnHotkeyEquipmentRight()
        {
            // Works the same as the left slot, but reads rightEquip and its equippable slot.
            UIEquipmentItem uiEquipmentItem = uiGamePlayCtrl.uiEquipGroup.rightEquip;
            if (uiEquipmentItem.GetCardItemInteractable())
            {
                uiGamePlayCtrl.DoEquipCardRightDown(uiEquipmentItem.cardItem);
            }
            else if (uiEquipmentItem.GetBorderInteractable())
            {
                if (uiGamePlayCtrl.DoCardItemSwap(uiGamePlayCtrl.equippableCharaEquipRight))
                {
                    uiGamePlayCtrl.uiDragCardCtrl.StopDragingCard();
                    uiGamePlayCtrl.uiDragCardCtrl.HideDragingCard(true);
                }
            }
        }


    }
}
