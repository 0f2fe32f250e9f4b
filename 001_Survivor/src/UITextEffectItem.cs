/*
 * Shows a floating text popup: Set fills the text and positions it through the resetter, then Play
 * restarts the float tween, activates the object and moves it last among its siblings so it draws
 * above them.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Survivor
{
    public class UITextEffectItem : MonoBehaviour
    {
        [SerializeField] public TextMeshProUGUI text;
        [SerializeField] public Image bg;
        [SerializeField] public AutoUIFloatAndDisable autoPlay;

        [SerializeField] private UIOverBorderResetter overBorderResetter;

        public void Play()
        {
            autoPlay.RestartTween();
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        public void Set(Vector2 pos, string str)
        {
            text.text = str;
            overBorderResetter.SetPos(pos, str);
        }
    }
}
