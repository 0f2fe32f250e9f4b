/*
 * Shows one equipped card in a store slot, or frees and hides the card view when the slot is
 * empty; the slot image can be tinted and mirrored horizontally by flipping its x scale.
 */
using DrabeVan;
using Survivor;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIStoreEquipItem : MonoBehaviour
    {
        [SerializeField] public UICardItem cardItem;
        [SerializeField] public Image slot;

        /// <summary>
        /// Only x is replaced, so y and z keep their scale; UIStoreView passes 1 for the left slot
        /// and -1 to mirror the right one.
        /// </summary>
        public void SetSlotScaleX(int x)
        {
            var scale = slot.transform.localScale;
            scale.x = x;
            slot.transform.localScale = scale;
        }

        public void SetColor(Color color)
        {
            slot.color = color;
        }

        public void SetCardAndUpdateVisual(Card card, bool isDark, bool isSecHand = false)
        {
            if (card != null)
            {
                cardItem.gameObject.SetActive(true);
                cardItem.SetCard(card);
                cardItem.ShowCard();
                cardItem.UpdateCardVisual(card, isDark, isSecHand);
            }
            else
            {
                cardItem.FreeCard();
                cardItem.gameObject.SetActive(false);
            }
        }
    }
}
