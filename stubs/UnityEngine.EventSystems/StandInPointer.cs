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

        private static void Send<T>(GameObject target, Action<T, PointerEventData> call)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.button = PointerEventData.InputButton.Left;
            eventData.position = Input.mousePosition;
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
