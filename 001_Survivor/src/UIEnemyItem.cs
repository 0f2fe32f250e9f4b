/*
 * Renders one entry of an enemy list. It copies the enemy's sprite and shadow at their native
 * size, sizes the border box by the enemy's size category, and then shows either the enemy's name
 * in full colour or, for a locked enemy, a black silhouette with "???" in place of the name.
 */
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Survivor
{
    public class UIEnemyItem : MonoBehaviour
    {
        /// <summary>
        /// Size category set per enemy; SetView maps each value to a fixed border size, e.g. Large
        /// gives a 300 by 250 border.
        /// </summary>
        public enum SizeType
        {
            Normal,
            Large,
            Huge
        }

        [SerializeField]
        public Image borderImg;

        [SerializeField]
        public Image shadowImg;

        [SerializeField]
        public Image enemyImg;

        [SerializeField]
        public TextMeshProUGUI enemyNameText;

        public void SetView(EnemyData data, bool isUnlocked) {
            enemyImg.sprite = data.GetSprite();
            enemyImg.SetNativeSize();

            shadowImg.sprite = data.GetShadowSprite();
            shadowImg.SetNativeSize();

            switch (data.uiSizeType) {
                case SizeType.Normal:
                    borderImg.rectTransform.sizeDelta = new Vector2(250, 200);
                    break;
                case SizeType.Large:
                    borderImg.rectTransform.sizeDelta = new Vector2(300, 250);
                    break;
                case SizeType.Huge:
                    borderImg.rectTransform.sizeDelta = new Vector2(400, 300);
                    break;
            }

            // Both branches set the colour and the text, so a reused item never keeps the previous
            // enemy's unlocked look.
            if (isUnlocked) {
                enemyImg.color = Color.white;
                enemyNameText.text = data.GetTitle();
            }
            else {
                enemyImg.color = Color.black;
                enemyNameText.text = "???";
            }
        }
    }
}
