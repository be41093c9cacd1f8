// Stand-in for the Unity engine (UnityEngine): Pointer, the host's finger. Not part of Unity's API: the host
// (example/) and the tests press, release and click objects through it, and it delivers the pointer events as
// Unity's event system does for a touch on that object.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Pointer
    {
        static GameObject s_Pressed;
        static bool s_Down;

        /// <summary>Presses on the object (mouse button 0 goes down): pointer down goes to the first object up the
        /// parent chain with a down handler; that object, or else the one that would take a click, is pressed.</summary>
        public static void Down(GameObject target)
        {
            Input.SetMouseButton(0, true);
            s_Down = true;
            s_Pressed = null;
            if (!Reachable(target)) return;
            var data = Data(target);
            s_Pressed = ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d)) ?? HandlerOf<IPointerClickHandler>(target);
        }

        /// <summary>Releases over the object (mouse button 0 goes up): pointer up goes to the pressed object, then
        /// a click when the object that takes a click over here is the pressed one (and click is true).</summary>
        public static void Up(GameObject target, bool click = true)
        {
            Input.SetMouseButton(0, false);
            var pressed = s_Pressed;
            bool wasDown = s_Down;
            s_Pressed = null;
            s_Down = false;
            if (!wasDown || pressed == null) return;
            var data = Data(target);
            data.pointerPress = pressed;
            Execute<IPointerUpHandler>(pressed, data, (h, d) => h.OnPointerUp(d));
            if (click && Reachable(target) && HandlerOf<IPointerClickHandler>(target) == pressed)
            {
                data.clickCount = 1;
                Execute<IPointerClickHandler>(pressed, data, (h, d) => h.OnPointerClick(d));
            }
        }

        /// <summary>A tap: pointer down, pointer up, click (a Button's click invokes onClick when it is interactable).</summary>
        public static void Click(GameObject target)
        {
            Down(target);
            Up(target);
        }

        /// <summary>A tap on an object with a collider: OnMouseDown, OnMouseUp and OnMouseUpAsButton are sent to it.</summary>
        public static void ClickCollider(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return;
            Input.mousePosition = ScreenPosition(target);
            Input.SetMouseButton(0, true);
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            Input.SetMouseButton(0, false);
            if (!target.activeInHierarchy) return;
            target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        }

        // A pointer reaches an active object unless a CanvasGroup above it doesn't block raycasts.
        static bool Reachable(GameObject target)
        {
            return target != null && target.activeInHierarchy && CanvasGroup.Allows(target, g => g.blocksRaycasts);
        }

        // UI objects sit in a screen-space canvas: their world position is in screen pixels; others go through the main camera.
        static Vector3 ScreenPosition(GameObject target)
        {
            var p = target.transform.position;
            if (target.transform is RectTransform) return p;
            var cam = Camera.main;
            return cam != null ? cam.WorldToScreenPoint(p) : p;
        }

        static PointerEventData Data(GameObject target)
        {
            var p = ScreenPosition(target);
            Input.mousePosition = p;
            return new PointerEventData { position = p, pressPosition = p, button = PointerEventData.InputButton.Left };
        }

        static IEnumerable<GameObject> Chain(GameObject target)
        {
            for (var t = target.transform; t != null; t = t.parent) yield return t.gameObject;
        }

        static T[] Handlers<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return new T[0];
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
        }

        static GameObject HandlerOf<T>(GameObject target)
        {
            return Chain(target).FirstOrDefault(go => Handlers<T>(go).Length > 0);
        }

        static bool Execute<T>(GameObject go, PointerEventData data, System.Action<T, PointerEventData> send)
        {
            var handlers = Handlers<T>(go);
            foreach (var h in handlers)
            {
                try { send(h, data); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
            return handlers.Length > 0;
        }

        static GameObject ExecuteHierarchy<T>(GameObject target, PointerEventData data, System.Action<T, PointerEventData> send)
        {
            var go = HandlerOf<T>(target);
            if (go != null) Execute(go, data, send);
            return go;
        }
    }
}
