// Stand-in for the game engine (not the engine; renders nothing): the stand-in-only host API (static class Player)
// that enters play mode, steps frames and delivers pointer input the way the engine's input module routes it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// Stand-in-only host API: plays the engine's part (play mode, frames, pointer input) for the start program and tests.
    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        public static void EnterPlayMode() => World.Reset();
        public static void Step() => World.Step();
        public static void Step(int frames) { for (int i = 0; i < frames; i++) World.Step(); }
        public static void Run(float seconds) => Step(Frames(seconds));
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = Frames(maxSeconds);
            for (int i = 0; ; i++)
            {
                if (condition()) return true;
                if (i >= frames) return false;
                World.Step();
            }
        }
        static int Frames(float seconds) => Math.Max(0, (int)Math.Ceiling(seconds / FrameTime - 1e-3));
        public static void Quit() => World.Quit();

        // ---- pointer input, routed like the engine's input module
        sealed class Pointer { public PointerEventData data; public GameObject over; }
        static readonly Dictionary<int, Pointer> s_Pointers = new Dictionary<int, Pointer>();
        static Vector2 ScreenCenter => new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        internal static void ResetStatics() { s_Pointers.Clear(); }

        /// True when go is active in the hierarchy and no enabled CanvasGroup on it or above it stops raycasts.
        public static bool CanReceivePointer(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool ignoreParents = false;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (!(c is CanvasGroup g) || !g.enabled || ignoreParents) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) ignoreParents = true;
                }
            return true;
        }
        static PointerEventData NewData(int pointerId, Vector2 position) => new PointerEventData(EventSystem.current)
        {
            pointerId = pointerId, position = position,
            button = pointerId == -2 ? PointerEventData.InputButton.Right : pointerId == -3 ? PointerEventData.InputButton.Middle : PointerEventData.InputButton.Left,
        };

        public static bool PointerDown(GameObject go, int pointerId = -1) => PointerDown(go, pointerId, ScreenCenter);
        public static bool PointerDown(GameObject go, int pointerId, Vector2 position)
        {
            if (!CanReceivePointer(go)) return false;
            if (s_Pointers.ContainsKey(pointerId)) PointerUp(pointerId);
            PointerEventData d = NewData(pointerId, position);
            d.pointerEnter = go; d.eligibleForClick = true;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            d.pointerPress = pressed != null ? pressed : click;
            d.rawPointerPress = go;
            d.pointerClick = click;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            s_Pointers[pointerId] = new Pointer { data = d, over = go };
            return d.pointerPress != null || d.pointerDrag != null;
        }
        /// Moves a held pointer: begins the drag on its first move, then sends the drag with this delta.
        public static bool PointerDrag(int pointerId, Vector2 delta)
        {
            if (!s_Pointers.TryGetValue(pointerId, out Pointer p)) return false;
            PointerEventData d = p.data;
            d.delta = delta;
            d.position += delta;
            if (d.pointerDrag == null || delta.sqrMagnitude == 0f) return false;
            if (!d.dragging)
            {
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                d.dragging = true;
            }
            if (d.pointerPress != d.pointerDrag)
            {
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                d.eligibleForClick = false; d.pointerPress = null; d.rawPointerPress = null;
            }
            return ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }
        /// Releases a held pointer: up, click (when released over the same click handler and not dragged away), end drag.
        public static bool PointerUp(int pointerId = -1)
        {
            if (!s_Pointers.TryGetValue(pointerId, out Pointer p)) return false;
            s_Pointers.Remove(pointerId);
            PointerEventData d = p.data;
            d.delta = Vector2.zero;
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            GameObject upHandler = CanReceivePointer(p.over) ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(p.over) : null;
            bool clicked = false;
            if (d.pointerClick != null && d.pointerClick == upHandler && d.eligibleForClick)
                clicked = ExecuteEvents.Execute(d.pointerClick, d, ExecuteEvents.pointerClickHandler);
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.dragging = false; d.pointerPress = null; d.rawPointerPress = null; d.pointerDrag = null; d.pointerClick = null;
            return clicked;
        }

        /// Press and release on go; returns whether a click handler took the click (false, doing nothing, when blocked).
        public static bool Click(GameObject go)
        {
            if (!CanReceivePointer(go)) return false;
            PointerDown(go, -1);
            return PointerUp(-1);
        }
        /// Pointer enters go: enter is sent to go and every ancestor that handles it.
        public static bool Enter(GameObject go)
        {
            if (!CanReceivePointer(go)) return false;
            PointerEventData d = NewData(-1, ScreenCenter);
            d.pointerEnter = go;
            bool handled = false;
            for (Transform t = go.transform; t != null; t = t.parent) handled |= ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
            return handled;
        }
        /// Pointer leaves go: exit is sent to go and every ancestor that handles it.
        public static bool Exit(GameObject go)
        {
            if (go == null) return false;
            PointerEventData d = NewData(-1, ScreenCenter);
            bool handled = false;
            for (Transform t = go.transform; t != null; t = t.parent) handled |= ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
            return handled;
        }
        /// Press on go, drag by delta (begin drag, drag, end drag) and release; returns whether a drag handler took it.
        public static bool Drag(GameObject go, Vector2 delta, int pointerId = -1)
        {
            if (!CanReceivePointer(go)) return false;
            PointerDown(go, pointerId);
            bool handled = PointerDrag(pointerId, delta);
            PointerUp(pointerId);
            return handled;
        }
        /// Mouse wheel over go: scrollDelta.y = amount, sent to the first object up the chain that handles scrolling.
        public static bool Scroll(GameObject go, float amount)
        {
            if (!CanReceivePointer(go)) return false;
            PointerEventData d = NewData(-1, ScreenCenter);
            d.scrollDelta = new Vector2(0f, amount);
            return ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(go), d, ExecuteEvents.scrollHandler) != null;
        }
        /// Two-finger pinch on go (touch pointers 0 and 1): both fingers land, settle by one pixel together, then
        /// spread apart symmetrically so their distance changes by distanceDelta pixels (negative pinches in).
        public static bool Pinch(GameObject go, float distanceDelta)
        {
            if (!CanReceivePointer(go)) return false;
            float half = Math.Max(100f, Math.Abs(distanceDelta));
            PointerDown(go, 0, ScreenCenter - new Vector2(half, 0f));
            PointerDown(go, 1, ScreenCenter + new Vector2(half, 0f));
            bool handled = PointerDrag(0, new Vector2(0f, 1f));
            handled |= PointerDrag(1, new Vector2(0f, 1f));
            handled |= PointerDrag(0, new Vector2(-distanceDelta * 0.5f, 0f));
            handled |= PointerDrag(1, new Vector2(distanceDelta * 0.5f, 0f));
            PointerUp(0);
            PointerUp(1);
            return handled;
        }
    }
}
