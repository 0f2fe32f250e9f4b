/*
 * Drives one node of the stage map through its life: Set fills the icon and title from a
 * GameProgressEvent, the show, fade, drop and done methods animate it, and Free resets it for
 * reuse. Callers register click, enter and exit callbacks once through SetCallback; the button
 * click and the pointer events are forwarded to them with the node itself. Each method that starts
 * a tween first kills the earlier tweens on the same target, so a new animation never fights one
 * still running. The selectable flag is only stored here, and the click callback reads it to
 * decide what a click does.
 */
using System;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// One event node on the stage map. Interactable decides whether it reacts to the pointer;
    /// selectable decides whether a click picks it (the controller plays the error sound
    /// otherwise). A blocker covers nodes that cannot be reached yet.
    /// </summary>
    public class UIGameProgressEventItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private UIButton uiBtn;
        [SerializeField] private SpriteAtlas iconAtlas;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private CanvasGroup blockerCanvasGroup;
        [SerializeField] private CanvasGroup outlineCanvasGroup;
        [SerializeField] private CanvasGroup doneCanvasGroup;
        [SerializeField] private RectTransform contentTrans;

        /// <summary>
        /// Height the node drops from when it enters the map.
        /// </summary>
        [SerializeField] private float moveFromPosY = 40f;

        [SerializeField] public RectTransform keywordPos;
        [SerializeField] public RectTransform keywordNegaPos;

        /// <summary>
        /// Null after Free; Set(null) stores null but returns early, so the icon, title and done
        /// mark keep what the last event left.
        /// </summary>
        public GameProgressEvent gpe { get; private set; }
        /// <summary>
        /// Starts false and changes only through EnableSelectable and DisableSelectable; OnBtnClick
        /// does not check it and forwards every click.
        /// </summary>
        public bool isSelectable { get; private set; }

        private Action<UIGameProgressEventItem> onClick;
        private Action<UIGameProgressEventItem> onEnter;
        private Action<UIGameProgressEventItem> onExit;

        private void Awake()
        {
            // Wired once; OnBtnClick reads onClick when the click happens, so SetCallback can be
            // called later without rewiring.
            this.uiBtn.SetCallback(OnBtnClick);
        }

        public void SetCallback(Action<UIGameProgressEventItem> onClick, Action<UIGameProgressEventItem> onEnter, Action<UIGameProgressEventItem> onExit)
        {
            this.onClick = onClick;
            this.onEnter = onEnter;
            this.onExit = onExit;
        }

        #region Set / Free
        public void Set(GameProgressEvent gpe)
        {
            this.gpe = gpe;
            if (gpe == null)
            {
                return;
            }

            // The icon sprites are named after the event types.
            this.icon.sprite = this.iconAtlas.GetSprite(gpe.eventType.ToString());
            if (this.titleText != null)
            {
                this.titleText.text = gpe.GetTitle();
            }
            // A reused node could still show the done mark from its last PlayDoneEffect, so Set
            // clears it.
            this.doneCanvasGroup.alpha = 0f;
        }

        public void Free()
        {
            this.gpe = null;
            // Killing the tweens stops a pending fade or drop from finishing on the node after it
            // is reused. Free leaves the blocker, outline and main alpha as they are; later Show,
            // FadeIn or Hide calls set the main alpha.
            DOTween.Kill(this.canvasGroup);
            DOTween.Kill(this.contentTrans);
            DOTween.Kill(this.doneCanvasGroup);
            this.doneCanvasGroup.alpha = 0f;
            this.contentTrans.anchoredPosition = Vector2.zero;
        }
        #endregion

        #region Show / Hide
        public void Show()
        {
            DOTween.Kill(this.canvasGroup);
            this.gameObject.SetActive(true);
            this.canvasGroup.alpha = 1f;
        }

        public void Hide()
        {
            DOTween.Kill(this.canvasGroup);
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(false);
        }

        public void FadeIn(float duration)
        {
            DOTween.Kill(this.canvasGroup);
            this.gameObject.SetActive(true);
            this.canvasGroup.alpha = 0f;
            this.canvasGroup.DOFade(1f, duration);
        }

        /// <summary>
        /// Drops the node into its place from moveFromPosY above.
        /// </summary>
        public void MoveFromPosY(float duration)
        {
            DOTween.Kill(this.contentTrans);
            // From() makes the tween start at moveFromPosY and end at the current value, so the
            // position is set to zero first. With 40 the content starts 40 above and slows as it
            // settles at 0.
            this.contentTrans.anchoredPosition = Vector2.zero;
            this.contentTrans.DOAnchorPosY(this.moveFromPosY, duration).SetEase(Ease.OutQuart).From();
        }

        /// <summary>
        /// The done mark appears and the node fades out. The node is shown first: the map hides
        /// the node just played with the other finished ones before its done effect plays.
        /// </summary>
        public void PlayDoneEffect(float duration)
        {
            DOTween.Kill(this.doneCanvasGroup);
            DOTween.Kill(this.canvasGroup);
            this.gameObject.SetActive(true);
            this.canvasGroup.alpha = 1f;
            this.doneCanvasGroup.alpha = 0f;
            // With duration 1 the done mark fades in over 0 to 0.5 s and the whole node then fades
            // out over 0.5 to 1 s.
            Sequence seq = DOTween.Sequence();
            seq.Append(this.doneCanvasGroup.DOFade(1f, duration * 0.5f));
            seq.Insert(duration * 0.5f, this.canvasGroup.DOFade(0f, duration * 0.5f));
        }
        #endregion

        #region Interactable / Selectable
        public void EnableInteractable()
        {
            // OnPointerEnter checks canvasGroup.interactable before it forwards, so hover
            // callbacks follow what these two calls set.
            this.canvasGroup.EnableInteractable();
        }

        public void DisableInteractable()
        {
            this.canvasGroup.DisableInteractable();
        }

        public void EnableSelectable()
        {
            this.isSelectable = true;
        }

        public void DisableSelectable()
        {
            this.isSelectable = false;
        }

        /// <summary>
        /// Whether the node's button can be taken, i.e. whether it is selectable.
        /// </summary>
        public bool GetBtnInteractable()
        {
            // Reports the selectable flag, not the interactable state of the canvas group.
            return this.isSelectable;
        }
        #endregion

        #region Blocker / Outline
        public void ShowBlocker()
        {
            DOTween.Kill(this.blockerCanvasGroup);
            this.blockerCanvasGroup.alpha = 1f;
        }

        public void HideBlocker(float duration = 0f)
        {
            DOTween.Kill(this.blockerCanvasGroup);
            // A zero or negative duration hides the blocker at once. The Kill above stops an
            // earlier fade from finishing later and overriding this value.
            if (duration <= 0f)
            {
                this.blockerCanvasGroup.alpha = 0f;
                return;
            }
            this.blockerCanvasGroup.DOFade(0f, duration);
        }

        public void ShowOutline(float duration)
        {
            DOTween.Kill(this.outlineCanvasGroup);
            // The outline fades from whatever alpha it has now, so a call during a HideOutline
            // fade picks up from the middle.
            this.outlineCanvasGroup.DOFade(1f, duration);
        }

        public void HideOutline(float duration = 0f)
        {
            DOTween.Kill(this.outlineCanvasGroup);
            if (duration <= 0f)
            {
                this.outlineCanvasGroup.alpha = 0f;
                return;
            }
            this.outlineCanvasGroup.DOFade(0f, duration);
        }
        #endregion

        #region Pointer
        private void OnBtnClick()
        {
            if (this.onClick == null)
            {
                return;
            }
            this.onClick(this);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // Enter is dropped while the group is not interactable but exit is not, so onExit can
            // arrive without a matching onEnter.
            if (this.onEnter == null || !this.canvasGroup.interactable)
            {
                return;
            }
            this.onEnter(this);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (this.onExit == null)
            {
                return;
            }
            this.onExit(this);
        }
        #endregion
    }
}
