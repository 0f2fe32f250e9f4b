namespace DrabeVan
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Forwards pointer click, enter, exit and drop on its object to delegates that also get the
	/// object. A delegate left unassigned is skipped.
	/// </summary>
	public class EventTriggerListener : MonoBehaviour,
		IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler
	{
		public delegate void PointerDelegate(GameObject go, PointerEventData eventData);
		public PointerDelegate onPointerClick;
		public PointerDelegate onPointerEnter;
		public PointerDelegate onPointerExit;
		public PointerDelegate onDrop;

		/// <summary>
		/// Returns the object's listener, adding one the first time.
		/// </summary>
		public static EventTriggerListener Get(GameObject go)
		{
			return go.GetOrAddComponent<EventTriggerListener>();
		}

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			if (onPointerClick != null)
			{
				onPointerClick(gameObject, eventData);
			}
		}

		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			if (onPointerEnter != null)
			{
				onPointerEnter(gameObject, eventData);
			}
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			if (onPointerExit != null)
			{
				onPointerExit(gameObject, eventData);
			}
		}

		void IDropHandler.OnDrop(PointerEventData eventData)
		{
			if (onDrop != null)
			{
				onDrop(gameObject, eventData);
			}
		}
	}
}
