/*
 * Controls the pair of hand equipment slots and their add-increase buttons. Init colours and
 * mirrors the two slots and hides their cards and buttons. The round-style methods switch both
 * slots between the player's round and other rounds. The remaining methods pass callbacks to the
 * two buttons, release them, or set their price together.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Survivor
{
    public class UIEquipmentGroup : MonoBehaviour
    {
        [SerializeField]
        public UIEquipmentItem leftEquip;
        [SerializeField]
        public UIEquipmentItem rightEquip;
        [SerializeField]
        public UIAddIncreaseBtn leftAddIncBtn;
        [SerializeField]
        public UIAddIncreaseBtn rightAddIncBtn;

        public void Init()
        {
            leftEquip.SetColor(GameColorData.instance.COLOR_CARD_LEFT);
            leftEquip.SetIncreaseColor(GameColorData.instance.COLOR_INCREASE_LEFT);
            // An x scale of 1 here and -1 on the right slot mirrors the right slot's art.
            leftEquip.SetSlotScaleX(1);
            leftEquip.HideIncreaseBtn();
            leftEquip.cardItem.gameObject.SetActive(false);
            rightEquip.SetColor(GameColorData.instance.COLOR_CARD_RIGHT);
            rightEquip.SetIncreaseColor(GameColorData.instance.COLOR_INCREASE_RIGHT);
            rightEquip.SetSlotScaleX(-1);
            rightEquip.HideIncreaseBtn();
            rightEquip.cardItem.gameObject.SetActive(false);
            leftAddIncBtn.Hide();
            rightAddIncBtn.Hide();
        }

        public void SetPlayerRoundStyle(float duration)
        {
            leftEquip.SetPlayerRoundStyle(duration);
            rightEquip.SetPlayerRoundStyle(duration);
        }

        public void SetNotPlayerRoundStyle(float duration)
        {
            // The offsets are mirrored in x, with the left slot at -100 and the right at +100, and
            // both are at -100 in y.
            leftEquip.SetNotPlayerRoundStyle(new Vector2(-100, -100), duration);
            leftEquip.HideIncreaseBtn(.5f);
            rightEquip.SetNotPlayerRoundStyle(new Vector2(100, -100), duration);
            rightEquip.HideIncreaseBtn(.5f);
        }

        public void InitLeftAddIncreaseBtn(Action onClick, Action<GameObject> onEnter, Action<GameObject> onExit)
        {
            leftAddIncBtn.Init(onClick, onEnter, onExit);
        }

        public void InitRightAddIncreaseBtn(Action onClick, Action<GameObject> onEnter, Action<GameObject> onExit)
        {
            rightAddIncBtn.Init(onClick, onEnter, onExit);
        }

        public void FreeLeftAddIncreaseBtn()
        {
            leftAddIncBtn.Free();
            leftAddIncBtn.Stop();
        }

        public void FreeRightAddIncreaseBtn()
        {
            rightAddIncBtn.Free();
            rightAddIncBtn.Stop();
        }

        /// <summary>
        /// Both buttons show the same price. It turns red only when there are strictly fewer coins:
        /// 30 coins against a price of 50 shows red, while 50 against 50 stays white.
        /// </summary>
        public void UpdateAddIncBtnPrice(int coinAmount, int price)
        {
            Color color = Color.white;
            if (coinAmount < price)
            {
                color = Color.red;
            }

            leftAddIncBtn.SetPrice(price, color);
            rightAddIncBtn.SetPrice(price, color);
        }
    }
}
