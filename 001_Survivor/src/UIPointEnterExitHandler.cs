using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survivor
{
    /// <summary>
    /// Passes pointer enter and exit on this object to callbacks that get the object itself.
    /// </summary>
    public class UIPointEnterExitHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Action<GameObject> onEnter;
        private Action<GameObject> onExit;

        /// <summary>
        /// Replaces any earlier callbacks; null leaves that event unhandled.
        /// </summary>
        public void SetCallbacks(Action<GameObject> onEnter, Action<GameObject> onExit)
        {
            this.onEnter = onEnter;
            this.onExit = onExit;
        }

        public void FreeCallbacks()
        {
            this.onEnter = null;
            this.onExit = null;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (this.onEnter == null)
            {
                return;
            }
            this.onEnter(this.gameObject);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (this.onExit == null)
            {
                return;
            }
            this.onExit(this.gameObject);
        }
    }
}
