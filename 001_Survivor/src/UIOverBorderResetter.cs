/*
 * Places a text-sized box at a point in a 1920 by 1080 UI space centred on the origin. When the
 * padded bounds cross a screen edge, it shifts the box back inside. Awake centres the anchors and
 * pivot so that anchoredPosition is measured from the parent's centre.
 */
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Survivor {
    public class UIOverBorderResetter : MonoBehaviour {
        [SerializeField] private RectTransform rootTrans;
        const float UI_RESOLUTION_X = 1920f;
        const float UI_RESOLUTION_Y = 1080f;
        private void Awake() {
            rootTrans.anchorMin = rootTrans.anchorMax = rootTrans.pivot = new Vector2(0.5f, 0.5f);
        }

        public float offsetX;
        public float offsetY;
        [SerializeField] public TextMeshProUGUI text;


        /// <summary>
        /// Example: pos.x 900, text width 200 and offsetX 10 give xMin 790 and width 220. xMax is
        /// 1010, past 960, so x becomes 740 and the centre 850. The size applied leaves out the
        /// offsets.
        /// </summary>
        public void SetPos (Vector2 pos, string str) {
            var size = text.GetPreferredValues(str, 0, text.rectTransform.rect.height);
            var selfRect = new Rect(pos.x - size.x * 0.5f - offsetX, pos.y - size.y * 0.5f - offsetY, size.x + offsetX * 2, size.y + offsetY * 2);

            float yBorder = 1080f * 0.5f;
            float xBorder = 1920f * 0.5f;

            if (selfRect.yMax > yBorder) {
                selfRect.y = yBorder - selfRect.height;
            } else if (selfRect.yMin < -yBorder) {
                selfRect.y = (-yBorder);
            }

            if (selfRect.xMin < -xBorder) {
                selfRect.x = -xBorder;
            } else if (selfRect.xMax > xBorder) {
                selfRect.x = xBorder - selfRect.width;
            }
            rootTrans.sizeDelta = size;
            rootTrans.anchoredPosition = selfRect.center;
        }
    }



}
