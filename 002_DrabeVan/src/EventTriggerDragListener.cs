/*
 * Turns Unity's drag interfaces into four public delegate fields, so other code can react to drags
 * on this GameObject without writing its own handler component. The EventSystem calls the
 * interface methods, and each one forwards the event data to its delegate if one is set.
 */
namespace DrabeVan
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class EventTriggerDragListener : MonoBehaviour,
        IDragHandler, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Assigning with = replaces any earlier listener; += adds another one to the multicast
        /// chain.
        /// </summary>
        public delegate void PointerDelegate(PointerEventData eventData);
        public PointerDelegate onDrag;
        public PointerDelegate onInitDrag;
        public PointerDelegate onBeginDrag;
        public PointerDelegate onEndDrag;

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
            {
                onDrag(eventData);
            }
        }

        /// <summary>
        /// Runs on press, before the drag threshold is passed. It can run even when no drag
        /// follows.
        /// </summary>
        void IInitializePotentialDragHandler.OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (onInitDrag != null)
            {
                onInitDrag(eventData);
            }
        }

        /// <summary>
        /// Runs once movement passes the drag threshold. OnDrag then follows for each move, and
        /// OnEndDrag on release.
        /// </summary>
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null)
            {
                onBeginDrag(eventData);
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag(eventData);
            }
        }
    }
}
