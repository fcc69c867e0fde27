// Stand-in of the Unity engine: the host's pointer and text input, delivered the way Unity's EventSystem
// does once its raycast has hit the given GameObject.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Down, up and click go to the handlers of the first object, from the target up its parents,
        // that has a handler of that kind (Unity's ExecuteHierarchy); enter and exit go to the target and
        // each of its parents. Only enabled handlers on active objects get them, and nothing when the raycast
        // misses. Each returns whether a handler got the event. The event data holds Input.mousePosition and
        // the target as the raycast hit.
        public static bool PointerDown(GameObject target) =>
            ExecuteHierarchy<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));

        public static bool PointerUp(GameObject target) =>
            ExecuteHierarchy<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));

        public static bool PointerClick(GameObject target) =>
            ExecuteHierarchy<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));

        public static bool PointerEnter(GameObject target) =>
            ExecuteEach<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e));

        public static bool PointerExit(GameObject target) =>
            ExecuteEach<IPointerExitHandler>(target, (h, e) => h.OnPointerExit(e));

        // A tap: down, up and click on the target. Returns whether the click reached a handler.
        public static bool Tap(GameObject target)
        {
            PointerDown(target);
            PointerUp(target);
            return PointerClick(target);
        }

        // Typing into an input field and leaving it: sets the text and raises onEndEdit, if the field is
        // interactable and active.
        public static void EnterText(GameObject target, string text)
        {
            TMP_InputField field = target.GetComponent<TMP_InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) return;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        private static PointerEventData PointerData(GameObject target)
        {
            Vector3 mouse = Input.mousePosition;
            return new PointerEventData
            {
                position = new Vector2(mouse.x, mouse.y),
                pointerCurrentRaycast = new RaycastResult { gameObject = target },
            };
        }

        // The raycast hits only active objects, and none whose own Graphic is disabled.
        private static bool Hit(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            UI.Graphic graphic = target.GetComponent<UI.Graphic>();
            return graphic == null || graphic.enabled;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> found = new List<T>();
            if (go == null || !go.activeInHierarchy) return found;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.enabled) continue;
                found.Add(handler);
            }
            return found;
        }

        private static bool ExecuteHierarchy<T>(GameObject target, Action<T, PointerEventData> call) where T : class
        {
            if (!Hit(target)) return false;
            PointerEventData data = PointerData(target);
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<T> handlers = Handlers<T>(t.gameObject);
                if (handlers.Count == 0) continue;
                foreach (T h in handlers) call(h, data);
                return true;
            }
            return false;
        }

        private static bool ExecuteEach<T>(GameObject target, Action<T, PointerEventData> call) where T : class
        {
            if (!Hit(target)) return false;
            PointerEventData data = PointerData(target);
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent) chain.Add(t.gameObject);
            bool any = false;
            foreach (GameObject go in chain)
            {
                foreach (T h in Handlers<T>(go))
                {
                    call(h, data);
                    any = true;
                }
            }
            return any;
        }
    }
}
