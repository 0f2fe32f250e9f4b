/*
 * Turns drops and clicks on this UI area into optional parameterless callbacks, and ignores either
 * event when its callback is null. Explicit interface implementations keep the handlers out of the
 * public members.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survivor
{
    public class UIDeckArea : MonoBehaviour, IDropHandler, IPointerClickHandler
    {
        public Action onDrop;
        public Action onClick;
        void IDropHandler.OnDrop(PointerEventData eventData)
        {
            if (onDrop == null) return;
            onDrop();
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (onClick == null) return;
            onClick();
        }
    }
}
