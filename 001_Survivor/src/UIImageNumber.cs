/*
 * Shows an integer with digit sprites placed in a row of Image slots, where slot 0 is the ones
 * digit and higher slots sit further left. SetNum picks a sprite for each slot, hides leading
 * zeros if asked, and moves the symbol icons next to the leftmost visible digit. SetAnchorCenter
 * and SetAnchorRight read which slots are enabled, so call them after SetNum. Symbol icons share
 * one position, and ShowSymbolIcon turns one on without turning the others off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIImageNumber : MonoBehaviour
    {
        [Header("Sprite數字，陣列0對應數字0")]
        [SerializeField]
        Sprite[] numbers = new Sprite[10];

        [Header("從個位數，由小到大")]
        [SerializeField]
        Image[] views = new Image[1];

        [Header("符號(可留空), 1次只能顯示1個, Array只是拿來分如果有多種類")]
        [SerializeField]
        Image[] symbolIcons;

        [Header("數字寬")]
        [SerializeField]
        float characterWidth;

        [Header("符號離最左邊數字距離")]
        [SerializeField]
        float symbolOffSetX;


        void Awake()
        { 
            
            for (int i = 0; i < numbers.Length; i++)
            {
            }

            HideSymbolIcons();
        }

        public void SetNum(int num, bool isShowAllNumber)
        {
            if (views.Length == 0)
            {
                // With no slots there is nothing to draw, so the whole object is deactivated.
                this.Hide();
                Debug.LogWarning("[SpriteNumber] SetNum fail, view.Length <= 0: " + gameObject.name);
                return;
            }

            // Only a positive number can be too long. With 3 slots, 1234 is clamped to 10^3 - 1 =
            // 999.
            if (GetMaxDigit(num) > views.Length)
            {
                int limitNum = (int)(Mathf.Pow(10, views.Length)) - 1;
                num = Mathf.Clamp(num, 0, limitNum);
            }

            // Until the first nonzero digit is found, zeros count as leading zeros and are hidden.
            bool isStopShow = !isShowAllNumber;

            // Runs from the highest digit down so that leading zeros come first. For 42 with 3
            // slots and hiding on: slot 2 is hidden, slot 1 shows 4 and slot 0 shows 2.
            for (int i = views.Length - 1; i >= 0; i--)
            {
                var digit = GetDigit(Mathf.Abs(num), i);
                // Slot 0 is always shown, so 0 displays as "0" and not as nothing.
                if (isStopShow && digit == 0 && i != 0)
                {
                    views[i].enabled = false;
                }
                else
                {
                    views[i].enabled = true;
                    views[i].sprite = numbers[digit];

                    isStopShow = false;
                }
            }

            ResetSymbolIconsPos();
        }

        /// <summary>
        /// Counts how many times a tenth can be taken before the value reaches 0. For 123 this goes
        /// 12, 1, 0, which gives 3. Zero and negative numbers give 0.
        /// </summary>
        int GetMaxDigit(int num)
        {
            var maxDigit = 0;

            while (num > 0)
            {
                num = Mathf.RoundToInt(num * 0.1f);
                maxDigit++;
            }

            return maxDigit;
        }

        int GetDigit(int num, int digitIndex)
        {
            // Uses float division. For 4321 at index 2: 4321 / 100 = 43.21, and 43.21 % 10 = 3.21,
            // which truncates to 3.
            return (int)(num / Mathf.Pow(10, digitIndex) % 10);
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }


        public void Hide()
        {
            this.gameObject.SetActive(false);
        }


        public void SetColor(Color color)
        {
            for (int i = 0; i < views.Length; i++)
            {
                views[i].color = color;
            }

            if (symbolIcons != null)
            {
                foreach (var icon in symbolIcons)
                {
                    icon.color = color;
                }
            }
            
        }

        int GetVisibleCount()
        {
            int count = 0;
            
            for(int i = 0; i < views.Length; i++)
            {
                if (views[i].enabled)
                {
                    count++;
                }
            }

            return count;
        }

        //數字置中
        public void SetAnchorCenter()
        {
            int visibleCount = GetVisibleCount();
            float halfWidth = characterWidth * 0.5f;
            Vector2 rightPos = Vector2.zero;
            // Moves slot 0 right by half the width of the visible run. With 3 visible slots and a
            // width of 20 the x values are 20, 0 and -20, centred on 0.
            rightPos.x = Mathf.Max(0, visibleCount - 1) * halfWidth;
            ResetNumberPos(rightPos);

            ResetSymbolIconsPos();
        }

        //數字靠右
        public void SetAnchorRight()
        {
            Vector2 rightPos = Vector2.zero;
            ResetNumberPos(rightPos);
          
            ResetSymbolIconsPos();
        }

        private void ResetNumberPos(Vector2 rightPos)
        {
            // 設定組件位置
            for (int i = 0; i < views.Length; i++)
            {
                Vector3 nextPos = views[i].transform.localPosition;
                // Each higher slot sits one characterWidth further left. Hidden slots are moved
                // too.
                nextPos.x = rightPos.x + i * -characterWidth;
                views[i].transform.localPosition = nextPos;
            }
        }

        public void ShowSymbolIcon(int idx = 0)
        {
            if (symbolIcons == null)
            {
                return;
            }

            if (idx < 0 || idx >= symbolIcons.Length)
            {
                return;
            }

            symbolIcons[idx].enabled = true;
        }

        public void HideSymbolIcons()
        {
            if (symbolIcons == null)
            {
                return;
            }

            foreach (var icon in symbolIcons)
            {
                icon.enabled = false;
            }
        }

        private void ResetSymbolIconsPos()
        {
            if (symbolIcons == null)
            {
                return;
            }

            Vector2 nextPos = Vector2.zero;
            // Keeps the position of the highest enabled slot. If no slot is enabled the loop ends
            // on slot 0.
            for (int i = views.Length - 1; i >= 0; i--)
            {
                nextPos = views[i].transform.localPosition;
                if (views[i].enabled)
                {
                    break;
                }
            }

            nextPos.x -= symbolOffSetX;
            foreach (var icon in symbolIcons)
            {
                icon.transform.localPosition = nextPos;
            }
        }
    }
}
