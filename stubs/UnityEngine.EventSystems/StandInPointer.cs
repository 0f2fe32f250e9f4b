// Stand-in-only entry (not Unity API) of the UnityEngine.EventSystems stand-in: lets a host or test point at and click UI objects.
// Like Unity's event system, an event goes to the nearest object from the target up through its parents that has a
// handler for it, and to every active, enabled handler there.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class StandInPointer
    {
        /// <summary>A left click on the object: pointer down, pointer up, then click.</summary>
        public static void Click(GameObject target)
        {
            Send<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
            Send<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
            Send<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));
        }

        public static void Enter(GameObject target)
        {
            Send<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e));
        }

        public static void Exit(GameObject target)
        {
            Send<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e));
        }

        public static void Down(GameObject target)
        {
            Send<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
        }

        public static void Up(GameObject target)
        {
            Send<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
        }

        /// <summary>A drag of the item, held over the point at, dropped there on the object onto: begin drag, drag, drop, end drag.</summary>
        public static void DragAndDrop(GameObject item, GameObject onto, Vector2 at)
        {
            Send<IBeginDragHandler>(item, (h, e) => h.OnBeginDrag(e), at, item);
            Send<IDragHandler>(item, (h, e) => h.OnDrag(e), at, item);
            Send<IDropHandler>(onto, (h, e) => h.OnDrop(e), at, item);
            Send<IEndDragHandler>(item, (h, e) => h.OnEndDrag(e), at, item);
        }

        private static void Send<T>(GameObject target, Action<T, PointerEventData> call)
        {
            Send(target, call, Input.mousePosition, null);
        }

        private static void Send<T>(GameObject target, Action<T, PointerEventData> call, Vector2 at, GameObject dragged)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.button = PointerEventData.InputButton.Left;
            eventData.position = at;
            eventData.pointerDrag = dragged;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<T> handlers = new List<T>();
                foreach (T handler in t.gameObject.GetComponents<T>())
                {
                    Behaviour b = handler as Behaviour;
                    if ((object)b == null || b.isActiveAndEnabled)
                    {
                        handlers.Add(handler);
                    }
                }
                if (handlers.Count > 0)
                {
                    foreach (T handler in handlers)
                    {
                        call(handler, eventData);
                    }
                    return;
                }
            }
        }
    }
}
