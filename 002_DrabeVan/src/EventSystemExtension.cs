/*
 * Answers whether a screen point hits UI. One overload casts from the current mouse position
 * through every raycaster of the EventSystem and can filter by layer. The other casts only through
 * one canvas's GraphicRaycaster at a position the caller gives.
 */
namespace DrabeVan
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public static class EventSystemExtension
    {
        /// <summary>
        /// With the default -1 any hit counts. Otherwise filterLayer is compared to a layer index,
        /// not a mask, and only hits whose GameObject sits on that layer count.
        /// </summary>
        public static bool IsPointerOverUIObject(this EventSystem target, int filterLayer = -1)
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(target);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();

            // RaycastAll fills results from every registered raycaster at that position, sorted by
            // the EventSystem.
            target.RaycastAll(eventDataCurrentPosition, results);
            if (filterLayer != -1)
            {
                foreach (var result in results)
                {
                    if (result.gameObject.layer == filterLayer)
                    {
                        return true;
                    }
                }
                return false;
            }
            return results.Count > 0;
        }

        public static bool IsPointerOverUIObject(this EventSystem target, Canvas canvas, Vector2 screenPosition)
        {
            // https://answers.unity.com/questions/839712/how-to-check-if-mouse-hover-a-ui-under-a-canvas.html
            PointerEventData eventDataCurrentPosition = new PointerEventData(target);
            eventDataCurrentPosition.position = screenPosition;
            // The canvas must carry a GraphicRaycaster, because only that raycaster is queried;
            // hits from other canvases or from physics raycasters are not seen.
            GraphicRaycaster uiRaycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
            List<RaycastResult> results = new List<RaycastResult>();
            uiRaycaster.Raycast(eventDataCurrentPosition, results);

            return results.Count > 0;
        }
    }
}
