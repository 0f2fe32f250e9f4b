using System;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// View of the player info panel: hp, coins, deck button, equipment and item pack, the
    /// extra buttons (action order, equip) and the character flags.
    /// </summary>
    public class UIPlayerInfoView : UIViewBase
    {
        [SerializeField] public UIEquipmentGroup uiEquipGroup;
        [SerializeField] public UIItemPackView itemPackView;
        [SerializeField] public UIHpBarView hpBarView;
        [SerializeField] public UICoinView coinView;

        [SerializeField] public UIAddIncreaseBtn addIncBtn;
        [SerializeField] public UIUseItemView useItemBtn;

        [SerializeField] public UIButton ownCardBtn;
        [SerializeField] public UIButton optionBtn;
        [SerializeField] public UIPointEnterExitHandler optionEnterHandler;
        [SerializeField] public UIButton equipBtn;
        [SerializeField] public UIPointEnterExitHandler equipEnterHandler;
        [SerializeField] public UIPointEnterExitHandler actOrderBtn;

        [SerializeField] public CanvasGroup extraBtnCanvasGroup;
        [SerializeField] public CanvasGroup bottomCanvasGroup;

        [SerializeField] public ObjectPool charaFlagPool;

        /// <summary>
        /// Covers the equipment and item pack, to tell when the pointer is over any of them.
        /// </summary>
        [SerializeField] private UIPointEnterExitHandler itemsEnterHandler;

        public void StartItemsEnterExitCallback(Action<GameObject> onEnter, Action<GameObject> onExit)
        {
            this.itemsEnterHandler.SetCallbacks(onEnter, onExit);
        }

        public void StopItemsEnterExitCallback()
        {
            this.itemsEnterHandler.FreeCallbacks();
        }
    }
}
