/*
 * Displays one keyword entry: a title with an optional icon and count, and a description below it.
 * GetPreferred measures the text with TextMeshPro and adds the layout padding, never going below
 * minimumSize, and SetSize applies the result to rootTrans. SetActiveView dims the entry by
 * swapping the title colour and the icon material.
 */
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIKeywordItem : MonoBehaviour
    {
        [SerializeField]
        public RectTransform rootTrans;
        [SerializeField]
        private HorizontalLayoutGroup titlePanel;
        [SerializeField]
        private TextMeshProUGUI titleTxt;
        [SerializeField]
        private TextMeshProUGUI descTxt;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TextMeshProUGUI iconCnt;
        [SerializeField]
        private Vector2 minimumSize = new Vector2(300f, 300f);
        [SerializeField]
        private float sizeOffsetY = 5f;
        [SerializeField]
        private Color disableTitleCol;
        [SerializeField]
        private Material disableIconMat;

        private Material originIconMat;

        /// <summary>
        /// Caches the icon's starting material, so SetActiveView(true) can restore it after the
        /// disabled material has been applied.
        /// </summary>
        private void Awake()
        {
            this.originIconMat = this.icon.material;
        }

        /// <summary>
        /// Measures the entry and applies that size in a single call.
        /// </summary>
        public Vector2 TEST()
        {
            var pref = GetPreferred();
            SetSize(pref.x, pref.y);
            return pref;
        }

        public void SetSize(float width, float height)
        {
            this.rootTrans.sizeDelta = new Vector2(width, height);
        }

        /// <summary>
        /// Width is the horizontal padding plus the title's unwrapped width, plus the icon block
        /// when one is shown, clamped to minimumSize.x. For example, with padding 10+10, a title of
        /// 150 and no icon, the width is 170, raised to 300. Height is the vertical padding plus
        /// the title rect height, plus the description's wrapped height and sizeOffsetY, clamped to
        /// minimumSize.y.
        /// </summary>
        public Vector2 GetPreferred()
        {
            var pref = Vector2.zero;

            float spacingX = this.titlePanel.spacing;
            Vector2 titleValues = this.titleTxt.GetPreferredValues(this.titleTxt.text,
                0f,
                this.titleTxt.rectTransform.rect.height);
            float width = this.titlePanel.padding.left + this.titlePanel.padding.right;
            width += titleValues.x;
            // The icon counts only when it has a sprite and is enabled. The spacing is added
            // twice: before the icon and before the count.
            if (this.icon.sprite != null && this.icon.enabled)
            {
                width += spacingX + this.icon.rectTransform.rect.width + spacingX +
                    this.iconCnt.rectTransform.rect.width;
            }
            pref.x = Mathf.Max(this.minimumSize.x, width);

            pref.y = this.titlePanel.padding.top + this.titlePanel.padding.bottom +
                this.titleTxt.rectTransform.rect.height;
            // The description wraps at the final width plus its own sizeDelta.x, which makes it
            // narrower when the rect is stretched inside the item with insets.
            float descWidth = pref.x + this.descTxt.rectTransform.sizeDelta.x;
            Vector2 descValues = this.descTxt.GetPreferredValues(this.descTxt.text,
                descWidth, 0f);
            pref.y += descValues.y + this.sizeOffsetY;
            pref.y = Mathf.Max(minimumSize.y, pref.y);
            return pref;
        }

        public void SetTexts(string text, string descStr, Color titleColor)
        {
            this.titleTxt.text = text;
            this.titleTxt.color = titleColor;
            this.descTxt.text = descStr;
        }

        /// <summary>
        /// Activating restores only the icon material. The title colour comes back only when
        /// SetTexts is called again.
        /// </summary>
        public void SetActiveView(bool isActive)
        {
            if (isActive)
            {
                this.icon.material = this.originIconMat;
            }
            else
            {
                this.titleTxt.color = this.disableTitleCol;
                this.icon.material = this.disableIconMat;
            }
        }

        /// <summary>
        /// A null sprite hides both the icon and the count, which also removes the icon from the
        /// width in GetPreferred.
        /// </summary>
        public void SetIcon(Sprite sprite, int cnt, bool isShowAmount)
        {
            if (sprite == null)
            {
                this.icon.enabled = false;
                this.iconCnt.enabled = false;
                return;
            }
            this.icon.enabled = true;
            this.icon.sprite = sprite;
            if (isShowAmount)
            {
                this.iconCnt.enabled = true;
                // A count of 3 shows as "[3]".
                this.iconCnt.text = string.Format("[{0}]", cnt.ToString());
            }
            else
            {
                this.iconCnt.enabled = false;
            }
        }

        public void SetAnchoredPosition(Vector2 pos)
        {
            this.rootTrans.anchoredPosition = pos;
        }
    }
}
