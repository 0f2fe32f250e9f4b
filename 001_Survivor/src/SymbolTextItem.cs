/*
 * Plays a floating text popup, optionally with an icon to the left of the text, that rises or
 * sinks from a world position while fading in and then out. PlayAdd and PlaySub place the popup by
 * a stacking index and choose where it moves. Play then builds a DOTween sequence, and when that
 * finishes the object deactivates itself and runs the stored callback once. Starting a new play on
 * the same item cuts the old one short and fires the old callback first.
 */
using DG.Tweening;
using DrabeVan;
using System;
using TMPro;
using UnityEngine;

namespace Survivor
{
    public class SymbolTextItem : MonoBehaviour
    {
        readonly float iconHalfWidth = 0.15625f;

        [SerializeField]
        TextMeshPro textMesh;

        [SerializeField]
        SpriteRenderer iconRenderer;

        [SerializeField]
        float moveDuration = 1.0f;

        [SerializeField]
        Ease moveEase = Ease.OutExpo;

        [SerializeField]
        float fadeInDuration = 0.15f;

        [SerializeField]
        float fadeOutDuration = 1.0f;

        [SerializeField]
        Vector3 offset = new Vector3(0f, 0.5f, 0f);

        [SerializeField]
        Vector3 addMoveTo = new Vector3(0f, 0.5f, 0f);

        [SerializeField]
        Vector3 subMoveTo = new Vector3(0f, -0.3f, 0f);

        private Sequence sequence;
        private Action onComplete;

        public float PlayAdd(int index, Vector3 worldPos, string text, Sprite icon, Color color, Action onComplate)
        {
            // Example: index 2 with the default offset (0, 0.5, 0) places the popup 1 unit above
            // worldPos, and PlaySub places it 1 unit below.
            Vector3 worldPosIndex = worldPos + index * offset;
            return Play(worldPosIndex, addMoveTo, text, icon, index, color, onComplate);
        }

        public float PlaySub(int index, Vector3 worldPos, string text, Sprite icon, Color color, Action onComplate)
        {
            Vector3 worldPosIndex = worldPos + index * -offset;
            return Play(worldPosIndex, subMoveTo, text, icon, index, color, onComplate);
        }

        /// <summary>
        /// sortingOrder is the stacking index, so later popups in a stack draw over earlier ones.
        /// </summary>
        private float Play(Vector3 worldPos, Vector3 moveTo, string text, Sprite icon, int sortingOrder, Color color, Action onComplate)
        {
            ShowText(worldPos, text, icon, sortingOrder, color);
            gameObject.SetActive(true);

            // The old sequence is killed before its callback runs, and the new callback is stored
            // only after that. In the reverse order the new callback would fire at once.
            KillSequence();
            DoOnComplete();

            onComplete = onComplate;

            sequence = DOTween.Sequence();
            textMesh.alpha = 0;
            textMesh.transform.localPosition = Vector3.zero;
            iconRenderer.SetAlpha(0);


            // The move and the fade-in run together, then the fade-out runs alone. The returned
            // length is therefore max(moveDuration, fadeInDuration) + fadeOutDuration, which with
            // the defaults is 1.0 + 1.0 = 2.0 seconds.
            sequence.Append(CreateMoveTweener(moveTo));
            sequence.Join(textMesh.DOFade(1, fadeInDuration));

            if (iconRenderer.enabled)
                sequence.Join(iconRenderer.DOFade(1, fadeInDuration));

            sequence.Append(textMesh.DOFade(0, fadeOutDuration));
            if (iconRenderer.enabled)
                sequence.Join(iconRenderer.DOFade(0, fadeOutDuration));

            sequence.OnComplete(() =>
            {
                this.gameObject.SetActive(false);
                KillSequence();
                DoOnComplete();
            });
            return sequence.Duration();
        }

        /// <summary>
        /// Shows the text without animation. It stops any running sequence but keeps a stored
        /// callback for the next Play, uses sorting order 0 and makes the icon fully opaque. The
        /// active state is left as it is.
        /// </summary>
        public void ShowTextStatic(Vector3 worldPos, string text, Sprite icon, Color color)
        {
            KillSequence();
            this.ShowText(worldPos, text, icon, 0, color);
            textMesh.transform.localPosition = Vector3.zero;
            iconRenderer.SetAlpha(1);
        }

        private void ShowText(Vector3 worldPos, string text, Sprite icon, int sortingOrder, Color color)
        {
            transform.position = worldPos;
            textMesh.text = text;
            textMesh.color = color;
            textMesh.sortingOrder = sortingOrder;

            iconRenderer.enabled = false;
            if (icon != null)
            {
                iconRenderer.enabled = true;
                iconRenderer.sprite = icon;

                SetIconPos(text);
            }
        }

        private void SetIconPos(string text)
        {
            Vector2 preferredSize = textMesh.GetPreferredValues(text);

            Vector3 localPos = Vector3.zero;
            // Places the icon to the left of the text. For example, a preferred text width of 1.0
            // gives x = -(0.5 + 0.15625 + 0.1) = -0.75625.
            localPos.x = -(preferredSize.x * 0.5f + iconHalfWidth + 0.1f);
            iconRenderer.transform.localPosition = localPos;
        }

        /// <summary>
        /// 設定文字的移動動畫
        /// </summary>
        private Tweener CreateMoveTweener(Vector3 moveTo)
        {
            return textMesh.transform.DOLocalMove(moveTo, moveDuration).SetEase(moveEase);
        }

        private void KillSequence()
        {
            if (sequence == null)
                return;

            sequence.Kill();
            sequence = null;
        }

        private void DoOnComplete()
        {
            if (onComplete == null)
                return;

            // The field is cleared before the call, so a callback that starts a new Play keeps its
            // new callback.
            Action callback = onComplete;
            onComplete = null;
            callback();
        }
    }
}
