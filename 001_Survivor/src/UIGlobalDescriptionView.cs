/*
 * Animates a single description banner with DOTween and switches it between a short text-only
 * layout and a taller layout with an icon. Show, Hide and ForceHide each kill the running sequence
 * first, so one animation drives the banner at a time, and the public sequence field lets callers
 * wait on it. Icon sprites are looked up in the atlas by the enum member's name.
 */
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Survivor
{
    /// <summary>
    /// Member names double as sprite names in iconAtlas, so renaming one breaks its lookup.
    /// </summary>
    public enum UIGlobalDescIcon
    {
        UIGlobalDesc_Battle,
        UIGlobalDesc_Die,
        UIGlobalDesc_Win,
    }

    public class UIGlobalDescriptionView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup rootCanvasGroup;
        [SerializeField] private RectTransform rootTrans;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI descText;
        [SerializeField] private SpriteAtlas iconAtlas;
        [SerializeField] private float heightOfTextMode = 100;
        [SerializeField] private float heightOfIconMode = 250;

        [SerializeField] private float fadeInOffsetY = 200;
        /// <summary>
        /// Captured in Awake so each Show can put the banner back at its laid-out position before
        /// tweening.
        /// </summary>
        private Vector2 originAnchoredPos = Vector2.zero;

        public Sequence sequence = null;

        private void Awake()
        {
            originAnchoredPos = rootTrans.anchoredPosition;
        }

        /// <summary>
        /// Alpha and position are reset first, so a show that interrupts another starts from the
        /// same state. From makes the banner slide from fadeInOffsetY back to its layout position
        /// while fading in. The fade-out is added only when interval and fadeOut are both positive;
        /// for example (0.35, 0.5, 1) runs 0.35 s in, holds 0.5 s, then fades over 1 s.
        /// </summary>
        public void Show(float fadeIn, float interval = -1f, float fadeOut = -1f)
        {
            if (sequence != null)
            {
                sequence.Kill();
                sequence = null;
            }

            sequence = DOTween.Sequence();
            rootCanvasGroup.gameObject.SetActive(true);
            rootTrans.anchoredPosition = originAnchoredPos;
            rootCanvasGroup.alpha = 0f;
            sequence.Append(rootCanvasGroup.DOFade(1f, fadeIn));
            sequence.Join(rootTrans.DOAnchorPosY(fadeInOffsetY, fadeIn).From());
            if (interval > 0 && fadeOut > 0)
            {
                sequence.AppendInterval(interval);
                sequence.Append(rootCanvasGroup.DOFade(0f, fadeOut));
            }
        }

        /// <summary>
        /// Fades out but leaves the object active, unlike ForceHide.
        /// </summary>
        public void Hide(float fadeOut)
        {
            if (sequence != null)
            {
                sequence.Kill();
                sequence = null;
            }

            sequence = DOTween.Sequence();
            sequence.Append(rootCanvasGroup.DOFade(0f, fadeOut));
        }

        public void ForceHide()
        {
            if (sequence != null)
            {
                sequence.Kill();
            }
            sequence = null;
            rootCanvasGroup.gameObject.SetActive(false);
        }

        public void SetTextMode(string desc)
        {
            rootTrans.sizeDelta = new Vector2(rootTrans.sizeDelta.x, heightOfTextMode);
            icon.enabled = false;
            icon.sprite = null;
            descText.text = desc;
        }

        public void SetBattleMode(string desc)
        {
            rootTrans.sizeDelta = new Vector2(rootTrans.sizeDelta.x, heightOfIconMode);
            icon.enabled = true;
            icon.sprite = iconAtlas.GetSprite(UIGlobalDescIcon.UIGlobalDesc_Battle.ToString());
            descText.text = desc;
        }

        public void SetWinMode()
        {
            rootTrans.sizeDelta = new Vector2(rootTrans.sizeDelta.x, heightOfIconMode);
            icon.enabled = true;
            icon.sprite = iconAtlas.GetSprite(UIGlobalDescIcon.UIGlobalDesc_Win.ToString());
            descText.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGlobalDesc_Win);
        }

        public void SetDieMode()
        {
            rootTrans.sizeDelta = new Vector2(rootTrans.sizeDelta.x, heightOfIconMode);
            icon.enabled = true;
            icon.sprite = iconAtlas.GetSprite(UIGlobalDescIcon.UIGlobalDesc_Die.ToString());
            descText.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGlobalDesc_Die);
        }
    }
}
