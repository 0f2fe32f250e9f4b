/*
 * Draws a non-negative integer as a row of digit sprites, one SpriteRenderer per decimal place
 * with index 0 as the ones digit, plus optional symbol icons left of the number. SetNum picks each
 * renderer's sprite and whether it is enabled. The anchor methods then lay the renderers out along
 * local x in steps of characterWidth. SetNum and every anchor method finish by moving all symbol
 * icons next to the highest enabled digit, so the layout depends on which renderers SetNum last
 * enabled.
 */
using Sirenix.OdinInspector;
using Survivor;
using UnityEngine;

namespace Survivor
{
    public class SpriteNumber : MonoBehaviour
    {
        [Header("Sprite數字，陣列0對應數字0")]
        [SerializeField] private Sprite[] numbers = new Sprite[10];

        [Header("從個位數，由小到大")]
        [SerializeField] private SpriteRenderer[] views = new SpriteRenderer[1];
        
        [Header("符號(可留空), 1次只能顯示1個, Array只是拿來分如果有多種類")]
        [SerializeField] private SpriteRenderer[] symbolIcons;

        [Header("數字寬")]
        [SerializeField] private float characterWidth;
        
        [Header("符號離最左邊數字距離")]
        [SerializeField] private float symbolOffSetX;

        private void Awake()
        {
            for (int i = 0; i < numbers.Length; i++)
            {
            }

            // Symbols stay hidden until ShowSymbolIcon enables one.
            HideSymbolIcons();
        }
        
        // isShowAllNumber如為true則會在左邊空位補上0
        public void SetNum(int num, bool isShowAllNumber = false)
        {
            if (views.Length == 0)
            {
                // This deactivates the object, and nothing in SetNum shows it again, so the caller
                // must call Show.
                Hide();
                Debug.LogWarning("[SpriteNumber] SetNum fail, view.Length <= 0: " + gameObject.name);
                return;
            }
            
            // Too many digits clamps to all nines, e.g. 3 views and 12345 gives 999. Negatives get
            // 0 from GetMaxDigit, skip the clamp, and are drawn as their magnitude with no sign.
            if (GetMaxDigit(num) > views.Length)
            {
                int max = (int)Mathf.Pow(10, views.Length) - 1;
                num = Mathf.Clamp(num, 0, max);
            }

            bool checkNonZeroDigit = !isShowAllNumber;
            
            // Walks from the highest place down, hiding leading zeros until the first non-zero
            // digit. Index 0 is always shown, so 0 draws "0". With 3 views, 42 hides views[2] and
            // sets views[1]=4 and views[0]=2.
            for (int i = views.Length - 1; i >= 0; i--)
            {
                int digit = GetDigit(Mathf.Abs(num), i);

                if (checkNonZeroDigit && digit == 0 && i != 0)
                {
                    views[i].enabled = false;
                    continue;
                }

                views[i].enabled = true;
                views[i].sprite = numbers[digit];
                checkNonZeroDigit = false;
            }
            
            ResetSymbolIconsPos();
        }

        // 要顯示的數字有幾位數
        private int GetMaxDigit(int num)
        {
            int digit = 0;
            // Returns 0 for zero or negative input.
            while (num > 0)
            {
                num = num / 10;
                digit++;
            }

            return digit;
        }

        // ex:回傳 423的digit為 index0 = 3, index1 = 2, index2 = 4
        private int GetDigit(int num, int digitIndex)
        {          
            // Float division, e.g. 423 / 10 = 42.3, then % 10 = 2.3, truncated to 2.
            return (int)(num / Mathf.Pow(10, digitIndex) % 10);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetColor(Color color)
        {
            for (int i = 0; i < views.Length; i++)
            {
                views[i].color = color;
            }

            if (symbolIcons != null)
            {
                foreach (var symbol in symbolIcons)
                {
                    symbol.color = color;
                }
            }
        }
        
        private int GetVisibleCount()
        {
            int count = 0;

            for (int i = 0; i < views.Length; i++)
            {
                if (views[i].enabled)
                    count++;
            }

            return count;
        }

        public void SetAnchorCenter()
        {
            int enableCount = GetVisibleCount();
            float halfWidth = characterWidth * 0.5f;
            Vector2 half = Vector2.zero;
            // Hidden leading digits are the high indices, so the visible ones are 0..count-1. With
            // 3 visible and width 1, half.x = 1 puts digits at 1, 0 and -1, centred on 0.
            half.x = Mathf.Max(0, enableCount - 1) * halfWidth; 
            
            ResetNumberPos(half);

            ResetSymbolIconsPos();
        }
        
        public void SetAnchorRight()
        {
            ResetNumberPos(Vector2.zero);
            ResetSymbolIconsPos();
        }

        public void SetAnchorLeft()
        {
            int count = GetVisibleCount();
            Vector2 rightMost = Vector2.zero;
            // With 3 visible and width 1, the ones digit sits at 2, so the leftmost visible digit
            // lands at 0.
            rightMost.x = (count - 1) * characterWidth;
            ResetNumberPos(rightMost);
            ResetSymbolIconsPos();
        }

        private void ResetNumberPos(Vector2 rightPos)
        {
            for (int i = 0; i < views.Length; i++)
            {
                Vector3 localPos = views[i].transform.localPosition;
                // Each higher place sits one characterWidth further left than the one below it.
                localPos.x = rightPos.x + (i) * -characterWidth;
                views[i].transform.localPosition = localPos;
            }
        }

        public Transform ShowSymbolIcon(int idx = 0)
        {
            if (symbolIcons == null)
                return null;
            
            if (idx < 0 || idx >= symbolIcons.Length)
                return null;
            
            var renderer = symbolIcons[idx];
            renderer.enabled = true;

            return renderer.transform;
        }
        
        public void HideSymbolIcons()
        {
            if (symbolIcons == null)
                return;

            foreach (var symbol in symbolIcons)
            {
                symbol.enabled = false;
            }
        }

        private void ResetSymbolIconsPos()
        {
            if (symbolIcons == null)
                return;
            
            Vector2 pos = Vector2.zero;
             
            // Stops at the highest enabled digit. If none is enabled, pos ends at views[0]'s
            // position.
            for (int i = views.Length - 1; i >= 0; i--)
            {
                pos = views[i].transform.localPosition;
                if (views[i].enabled)
                    break;
            }

            pos.x -= symbolOffSetX;

            foreach (var symbol in symbolIcons)
            {
                // Assigning a Vector2 sets each icon's local z to 0.
                symbol.transform.localPosition = pos;
            }
        }
    }
}
