/*
 * Forwards Unity's drop event on this GameObject to a public delegate that other code sets, and
 * does nothing while the delegate is unset.
 */
namespace DrabeVan
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class EventTriggerDropListener : MonoBehaviour, IDropHandler
    {
        public delegate void PointerDelegate(PointerEventData eventData);
        public PointerDelegate onDrop;

        /// <summary>
        /// The EventSystem calls this on the object under the pointer when a drag ends over it.
        /// </summary>
        void IDropHandler.OnDrop(PointerEventData eventData)
        {
            if (onDrop != null)
            {
                onDrop(eventData);
            }
        }
    }    
}
