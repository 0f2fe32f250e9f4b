/*
 * Shows one character flag as an icon, with an optional number, and reports pointer hover to the
 * callbacks registered in SetCallbacks. Show keeps the flag info and picks which number to show
 * from the flag data's visibility type. It also swaps the icon to a grey material when the flag is
 * inactive. The default material is whatever the icon had in Awake, and Free only drops the info
 * reference.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survivor
{
    public class UICharacterFlagItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image icon;
        public TextMeshProUGUI text;

        [SerializeField] private Material greyMat;
        private Material defMat;
        public CharacterFlagInfo info;

        private Action<UICharacterFlagItem> onPointEnter;
        private Action onPointerExit;
        
        #region ProcessFunction

        private void Awake()
        {
            // Captured once so SetDefaultMaterial can restore it after SetGreyMaterial has
            // replaced it.
            defMat = icon.material;
        }

        #endregion
        
        public void Free()
        {
            info = null;
        }
        
        public void Show(Sprite flagIcon, CharacterFlagInfo info)
        {
            this.info = info;
            icon.sprite = flagIcon;
            var amount = info.amount;
            switch (info.data.amountVisiableType)
            {
                case CharacterFlagAmountVisibleType.General:
                    // In General mode a count of 0 or 1 hides the number, while an amount of 3
                    // shows a white "3".
                    if (amount <= 1)
                    {
                        text.enabled = false;
                    }
                    else
                    {
                        text.enabled = true;
                        text.text = amount.ToString();
                        text.color = Color.white;
                    }
                    break;
                // Stack mode always shows the stack value in green, even when it is 0, and ignores
                // amount.
                case CharacterFlagAmountVisibleType.Stack:
                    text.enabled = true;
                    text.text = info.stack.ToString();
                    text.color = Color.green;
                    break;
            }

            if (info.isActive)
            {
                SetDefaultMaterial();
            }
            else
            {
                SetGreyMaterial();
            }
        }

        /// <summary>
        /// Offsets the world position by -0.5 on y, so an item at y = 2 gives y = 1.5.
        /// </summary>
        public Vector3 GetKeywordPos()
        {
            var pos = transform.position;
            pos.y -= 0.5f;
            return pos;
        }
        
        public void SetCallbacks(Action<UICharacterFlagItem> onPointEnter, Action onPointerExit)
        {
            this.onPointEnter = onPointEnter;
            this.onPointerExit = onPointerExit;
        }

        //IPointerEnterHandler
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover callbacks are optional, and without SetCallbacks pointer events are simply
            // ignored.
            if (onPointEnter == null) return;
            onPointEnter(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit == null) return;
            onPointerExit();
        }
        
        #region Material

        private void SetDefaultMaterial()
        {
            icon.material = defMat;
        }

        private void SetGreyMaterial()
        {
            icon.material = greyMat;
        }

        #endregion
    }
}
