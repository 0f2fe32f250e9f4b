/*
 * Shows a text label over an image tinted with a given color.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Survivor {
    public class UIMurmurEffectItem : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Image img;

        public void SetText(string str) {
            this.text.text = str;
        }
        public void SetColor(Color color) {
            // Multiplying a Color scales alpha too, so alpha is reset afterwards. Example: (1,
            // 0.5, 0, 1) times 0.95 gives (0.95, 0.475, 0, 0.95), and then alpha becomes 1.
            color *= Random.Range(0.9f, 1f);
            color.a = 1f;
            img.color = color;
        }
    }
}
