/*
 * Holds references for one store function button, its price panel and text, and the price
 * UIStoreView last stored.
 */
using DrabeVan;
using Sirenix.OdinInspector;
using Survivor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIStoreFunBtn : MonoBehaviour
    {
        [SerializeField] public UIButton btn;
        [SerializeField] public GameObject pricePanel;
        [SerializeField] public TextMeshProUGUI priceTxt;
        [SerializeField] public UIStoreBuyBtn buyBtn;

        public int price;
    }
}
