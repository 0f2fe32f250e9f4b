/*
 * A clickable difficulty option whose button forwards clicks to a handler set by SetCallback,
 * passing this item so one shared handler can tell which option was picked; SetSelected and
 * SetUnSelect restyle it by toggling the shine image and tinting the background, icon and text
 * together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Survivor
{
    public class UIDifficultItem : MonoBehaviour
    {
        [SerializeField] private UIButton uiBtn;
        [SerializeField] private Image bgImg;
        [SerializeField] private Image shineImg;

        private Action<UIDifficultItem> callback;

        private void Awake()
        {
            uiBtn.SetCallback(OnBtnClick);
        }
        private void OnBtnClick()
        {
            // Clicks before SetCallback has supplied a handler are ignored.
            if (callback == null)
                return;

            callback(this);
        }

        public void SetSelected()
        {
            shineImg.enabled = true;
            var color = new Color(1f, 1f, 1f);
            bgImg.color = color;
            uiBtn.SetIconColor(color);
            uiBtn.SetTextColor(color);
        }
        public void SetUnSelect()
        {
            shineImg.enabled = false;
            // Unselected options are dimmed to 70% grey; SetSelected restores full white.
            Color color = new Color(0.7f, 0.7f, 0.7f);
            bgImg.color = color;
            uiBtn.SetIconColor(color);
            uiBtn.SetTextColor(color);
        }

        public void SetCallback(Action<UIDifficultItem> onClick)
        {
            uiBtn.SetCallback(OnBtnClick);
            callback = onClick;
        }
        public void SetText(string str)
        {
            uiBtn.SetText(str);
        }
    }
}
