/*
 * Makes one entry of a selector list: a button that, when clicked, passes this item's stored index
 * to the registered callback. Callers set the index, title and callback, and Show and Hide toggle
 * the whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UISelectorItem : MonoBehaviour
    {
        [SerializeField]
        public Image coverImg;

        [SerializeField]
        public UIButton uiBtn;

        /// <summary>
        /// Stays -1 until SetIndex is called, so a click on an unset item reports -1.
        /// </summary>
        private int index = -1;

        private OnItemClick onItemClick;

        private void Awake()
        {
            uiBtn.SetCallback(OnBtnClick);
        }

        private void OnBtnClick()
        {
            // Clicks that come before SetCallback are ignored.
            if (onItemClick == null)
            {
                return;
            }
            onItemClick.Invoke(index);
        }

        public void SetTitle(string title)
        {
            uiBtn.SetText(title);
        }

        public void SetIndex(int index)
        {
            this.index = index;
        }

        public void SetCallback(OnItemClick onItemClick)
        {
            this.onItemClick = onItemClick;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public delegate void OnItemClick(int index);
    }
}
