/*
 * A selectable UI entry that passes its button clicks and pointer enter and exit events to
 * callbacks from its owner, handing itself over so the owner can tell entries apart by index.
 * Events arriving before Init are dropped, because each callback starts null and is invoked
 * null-conditionally.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survivor {

    public class UISelectGameEventItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

        [SerializeField] public UIButton btn;
        [SerializeField] public CanvasGroup canvasGroup;
        [SerializeField] public RectTransform keywordRectTrans;

        /// <summary>
        /// Stays -1 until Init assigns the owner's index.
        /// </summary>
        public int index = -1;
        public bool isSelectable = false;

        private Action<UISelectGameEventItem> onSelectionClick = null;
        private Action<UISelectGameEventItem> onPointerEnter = null;
        private Action<UISelectGameEventItem> onPointerExit = null;

        #region ===== Unity CallBacks

        void Awake() {
            // Registered once here; OnClick reads the field at click time, so a later Init swaps
            // the handler without re-registering.
            btn.SetCallback(OnClick);
        }

        #endregion

        #region ===== User Action CallBacks

        void OnClick() {
            onSelectionClick?.Invoke(this);
        }

        #endregion

        #region ===== Class Functions

        public void Init(int idx, Action<UISelectGameEventItem> onSelectionClick, Action<UISelectGameEventItem> onEnter, Action<UISelectGameEventItem> onExit) {
            index = idx;
            // Each Init clears selectability, so callers must set isSelectable after Init.
            isSelectable = false;
            this.onSelectionClick = onSelectionClick;
            onPointerEnter = onEnter;
            onPointerExit = onExit;
        }

        public void SetText(string text) => btn.SetText(text);

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            onPointerEnter?.Invoke(this);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            onPointerExit?.Invoke(this);
        }

        public Vector3 GetKeywordPos() {
            // Returns the world-space position, not the anchored position.
            return keywordRectTrans.transform.position;
        }

        public Vector3 GetKeywordNegaPos() {
            return keywordRectTrans.transform.position;
        }

        #endregion
    }

}
