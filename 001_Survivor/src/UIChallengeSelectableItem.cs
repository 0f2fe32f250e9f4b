/*
 * Shows a title on its button and reports that title to an owner-supplied callback when the button
 * is clicked. Awake wires the button once; SetTitle and SetCallback can be called later in any
 * order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIChallengeSelectableItem : MonoBehaviour
    {
        [SerializeField] public Image coverImg;
        [SerializeField] public UIButton uiBtn;

        /// <summary>
        /// Stays empty until SetTitle, so an early click reports an empty string.
        /// </summary>
        private string            title = string.Empty;
        private Action<string>    onItemClick;

        private void Awake()
        {
            uiBtn.SetCallback(OnBtnClick);
        }

        private void OnBtnClick()
        {
            // A click before SetCallback is ignored.
            if (onItemClick == null)
                return;
            onItemClick(title);
        }

        public void SetTitle(string title)
        {
            this.title = title;
            uiBtn.SetText(title);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void SetCallback(Action<string> onItemClick)
        {
            this.onItemClick = onItemClick;
        }
    }
}
