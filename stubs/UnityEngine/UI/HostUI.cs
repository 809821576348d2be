// Stand-in for the Unity engine: the host's side of the UI. The host's finger: a tap (press and release), a press held
// across frames, a drag; each sends the pointer events Unity's pointer input sends for a touch on that object. And the
// inspector's wiring of UnityEvents (persistent calls), which scene and prefab builders use.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        static PointerEventData s_HeldPointer;
        static GameObject s_HeldObject;

        /// <summary>The object at that hierarchy path (see Find) tapped; false when there is none or the tap reaches nothing.</summary>
        public static bool Tap(string path)
        {
            var go = Find(path);
            if (go == null) { Debug.LogWarning("Host.Tap: no object at " + path); return false; }
            return Tap(go);
        }

        /// <summary>
        /// A tap on the object: pointer enter, down (to the first handler from the object up its parents), up and click (to
        /// the object that took the press, when it also handles clicks), then exit. False, and nothing sent, when the object
        /// is inactive, under a disabled canvas, under a canvas group that is not interactable or lets rays through, or when
        /// the current event system has input modules and none is enabled; else true when some object took the press.
        /// </summary>
        public static bool Tap(GameObject go)
        {
            if (!CanPoint(go)) return false;
            ReleaseHeld();
            var data = BeginPress(go);
            bool handled = data.pointerPress != null;
            EndPress(data, go, true);
            return handled;
        }

        /// <summary>Puts the finger down on the object and keeps it there (pointer enter and down) until PointerUp.</summary>
        public static bool PointerDown(GameObject go)
        {
            if (!CanPoint(go)) return false;
            ReleaseHeld();
            s_HeldPointer = BeginPress(go);
            s_HeldObject = go;
            return s_HeldPointer.pointerPress != null;
        }
        public static bool PointerDown(string path) => PointerDown(Find(path));

        /// <summary>Lifts the finger put down by PointerDown: pointer up, click when still on an active object, exit.</summary>
        public static bool PointerUp()
        {
            if (s_HeldPointer == null) return false;
            var data = s_HeldPointer; var over = s_HeldObject;
            s_HeldPointer = null; s_HeldObject = null;
            bool handled = data.pointerPress != null;
            EndPress(data, over, over != null && over.activeInHierarchy);
            return handled;
        }

        /// <summary>
        /// A drag from the object by delta screen pixels: down, initialize-potential-drag, begin drag, drag (in steps of at
        /// most 50 pixels), up, end drag, exit, sent to the object up its parents that handles drags. No click follows.
        /// True when something handled the drag.
        /// </summary>
        public static bool Drag(GameObject go, Vector2 delta)
        {
            if (!CanPoint(go)) return false;
            ReleaseHeld();
            var data = BeginPress(go);
            bool handled = data.pointerDrag != null;
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
                data.eligibleForClick = false;
                // The press goes to the drag: the pressed object is released without a click.
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                int steps = Math.Max(1, (int)Math.Ceiling(delta.magnitude / 50f));
                var step = delta / steps;
                for (int i = 0; i < steps && data.pointerDrag != null; i++)
                {
                    data.delta = step;
                    data.position += step;
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
            }
            EndPress(data, go, false);
            return handled;
        }
        public static bool Drag(string path, Vector2 delta) => Drag(Find(path), delta);

        /// <summary>
        /// Wires a UnityEvent as the inspector does (a persistent call, copied by Instantiate onto the clones): the target's
        /// method taking the event's own arguments, or else taking none.
        /// </summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName)
        {
            if (unityEvent == null) throw new ArgumentNullException(nameof(unityEvent));
            bool dynamic = UnityEventBase.GetValidMethodInfo(target, methodName, unityEvent.ArgumentTypes) != null;
            unityEvent.AddPersistent(target, methodName, dynamic ? PersistentListenerMode.EventDefined : PersistentListenerMode.Void, null);
        }

        /// <summary>Wires a persistent call with a stored argument: an Object, int, float, string or bool.</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName, object argument)
        {
            if (unityEvent == null) throw new ArgumentNullException(nameof(unityEvent));
            PersistentListenerMode mode;
            switch (argument)
            {
                case null: mode = PersistentListenerMode.Object; break;
                case Object _: mode = PersistentListenerMode.Object; break;
                case int _: mode = PersistentListenerMode.Int; break;
                case float _: mode = PersistentListenerMode.Float; break;
                case double d: mode = PersistentListenerMode.Float; argument = (float)d; break;
                case string _: mode = PersistentListenerMode.String; break;
                case bool _: mode = PersistentListenerMode.Bool; break;
                default: throw new ArgumentException("A persistent call's argument is an Object, int, float, string or bool, not " + argument.GetType().Name + ".");
            }
            unityEvent.AddPersistent(target, methodName, mode, argument);
        }

        // ---- the pointer ----
        static bool CanPoint(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            if (UIHierarchy.UnderDisabledCanvas(go)) return false;
            if (!UIHierarchy.GroupsAllowInteraction(go) || !UIHierarchy.GroupsBlockRaycasts(go)) return false;
            var es = EventSystem.current;
            if (es != null)
            {
                // No module takes pointer input when the event system's modules are all disabled.
                var modules = es.GetComponents<BaseInputModule>();
                if (modules.Length > 0 && Array.TrueForAll(modules, m => !m.isActiveAndEnabled)) return false;
            }
            return true;
        }

        static void ReleaseHeld() { if (s_HeldPointer != null) PointerUp(); }

        /// <summary>Where the object shows on the screen: its rect's center (screen space for an overlay canvas, else through the camera).</summary>
        static Vector2 ScreenPoint(GameObject go)
        {
            var rt = go.transform as RectTransform;
            Vector3 world = rt != null ? rt.TransformPoint(rt.rect.center) : go.transform.position;
            var canvas = UIHierarchy.CanvasOf(go);
            var root = canvas != null ? canvas.rootCanvas : null;
            if (root != null && (root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null))) return world;
            var cam = root != null && root.worldCamera != null ? root.worldCamera : Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
        }

        static PointerEventData BeginPress(GameObject go)
        {
            var es = EventSystem.current;
            var pos = ScreenPoint(go);
            var data = new PointerEventData(es)
            {
                button = PointerEventData.InputButton.Left,
                pointerId = PointerInputModule.kMouseLeftId,
                position = pos, pressPosition = pos, delta = Vector2.zero,
                eligibleForClick = true, useDragThreshold = true,
                clickTime = Time.unscaledTime, clickCount = 1,
            };
            var hit = new RaycastResult { gameObject = go, screenPosition = pos, worldPosition = go.transform.position, distance = 0f };
            data.pointerCurrentRaycast = hit;
            data.pointerPressRaycast = hit;
            if (es != null) es.m_PointerOver = go;

            // The finger arrives: enter goes to the object and each parent.
            data.pointerEnter = go;
            for (var t = go.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }

            // Pressing where nothing selectable is drops the selection.
            if (es != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null, data);

            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = pressed;
            data.rawPointerPress = go;
            data.clickTime = Time.unscaledTime;

            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return data;
        }

        static void EndPress(PointerEventData data, GameObject over, bool click)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = over != null ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over) : null;
            if (click && data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging && over != null)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;

            // The finger lifts: exit goes to everything it was over.
            foreach (var h in data.hovered.ToArray()) ExecuteEvents.Execute(h, data, ExecuteEvents.pointerExitHandler);
            data.hovered.Clear();
            data.pointerEnter = null;
            var es = EventSystem.current;
            if (es != null) es.m_PointerOver = null;
        }

        internal static void ResetUI() { s_HeldPointer = null; s_HeldObject = null; }
    }

    /// <summary>End-of-frame UI work and the UI's static state that a host reset clears.</summary>
    internal static class UIFrame
    {

#pragma warning disable CA2255 // the stand-in registers its reset hook when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Host.s_ResetHooks.Add(() =>
        {
            EventSystem.s_Systems.Clear();
            Selectable.s_List.Clear();
            Canvas.ResetStatics();
            GUIScreen.Reset();
            GUI.ResetState();
            Host.ResetUI();
        });
#pragma warning restore CA2255
    }
}
