// The start's part of the Unity engine's event system: sends a pointer event to an object as the engine does when
// the pointer goes down, up or clicks on it. The event goes to the nearest object, from the given one up through
// its parents, that has an active handler for it, and to every such handler there (EventTrigger entries too).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class Pointer
    {
        /// Pointer down on the object; returns the object that handled it, or null.
        public static GameObject Down(GameObject target)
        {
            return Send<IPointerDownHandler>(target, "OnPointerDown", (h, d) => h.OnPointerDown(d));
        }

        /// Pointer up on the object; returns the object that handled it, or null.
        public static GameObject Up(GameObject target)
        {
            return Send<IPointerUpHandler>(target, "OnPointerUp", (h, d) => h.OnPointerUp(d));
        }

        /// A click (down and up on the same object) as the click event alone; returns the object that handled it, or null.
        public static GameObject Click(GameObject target)
        {
            return Send<IPointerClickHandler>(target, "OnPointerClick", (h, d) => h.OnPointerClick(d));
        }

        static GameObject Send<T>(GameObject target, string method, Action<T, PointerEventData> call) where T : class
        {
            if (target == null || !target.activeInHierarchy || !ReachesPointer(target))
            {
                return null;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (T h in t.gameObject.GetComponents<T>())
                {
                    if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    {
                        handlers.Add(h);
                    }
                }
                if (handlers.Count == 0)
                {
                    continue;
                }
                var data = new PointerEventData { position = Input.mousePosition, pointerPress = t.gameObject };
                foreach (T h in handlers)
                {
                    try
                    {
                        call(h, data);
                    }
                    catch (Exception e)
                    {
                        EngineLoop.Report(e, h as Object, method);
                    }
                }
                return t.gameObject;
            }
            return null;
        }

        /// A CanvasGroup above the object that does not block raycasts hides it from the pointer.
        static bool ReachesPointer(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
