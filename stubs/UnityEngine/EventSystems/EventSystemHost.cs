// Part of the Unity engine stand-in (the engine is not here): the host's side of the EventSystem. It
// delivers one pointer's input to the game's handlers as Unity's input module does: press (pointer
// down, or the click handler takes the press), moves (begin drag past the drag threshold, drag), release
// (pointer up; click when released over the pressed object without a drag; else drop on the object
// under the pointer; end drag). Handlers are the active, enabled components of the first object, from
// the one under the pointer up through its parents, that has any.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Host side (the start, the example, tests); the game never calls it.</summary>
    public static class EventSystemHost
    {
        static PointerEventData pointer;    // the pointer held down; null when up

        static EventSystemHost()
        {
            EngineHost.Resetting += () => pointer = null;
        }

        /// <summary>Presses and releases on target at its screen position: down, up, click (a Button
        /// invokes onClick if active and interactable).</summary>
        public static void Tap(GameObject target)
        {
            Down(target, ScreenPosition(target));
            Up(target);
        }

        /// <summary>Taps the active object of that name; false when there is none.</summary>
        public static bool Tap(string name)
        {
            GameObject target = Find(name);
            if (target == null) return false;
            Tap(target);
            return true;
        }

        /// <summary>The active object of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            return EngineHost.objects.Find(o => o.name == name && !o.destroyed && o.Alive);
        }

        /// <summary>Presses on target at from, moves to to in steps (one frame of frameDelta before
        /// each, and before the release), then releases over dropTarget (null: the object under the
        /// pointer at to), as a finger dragging across the screen.</summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 5, float frameDelta = 1f / 60, GameObject dropTarget = null)
        {
            Down(target, from);
            for (int i = 1; i <= steps; i++)
            {
                EngineHost.Step(frameDelta);
                Move(Vector2.Lerp(from, to, (float)i / steps), i == steps ? dropTarget : null);
            }
            EngineHost.Step(frameDelta);
            Up(dropTarget);
        }

        /// <summary>The pointer goes down on target (the object under it) at position.</summary>
        public static void Down(GameObject target, Vector2 position)
        {
            pointer = new PointerEventData(EventSystem.current)
            {
                position = position,
                pressPosition = position,
                eligibleForClick = true,
                pointerEnter = target
            };
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(pointer));
            pointer.pointerPress = pressed ?? HandlerObject<IPointerClickHandler>(target);
            pointer.pointerDrag = HandlerObject<IDragHandler>(target);
        }

        /// <summary>The held pointer moves to position, over under (null: the object found there).</summary>
        public static void Move(Vector2 position, GameObject under = null)
        {
            PointerEventData p = pointer;
            if (p == null) return;
            p.position = position;
            p.pointerEnter = under ?? ObjectAt(position);
            if (p.pointerDrag == null) return;
            if (!p.dragging && (p.pressPosition - position).sqrMagnitude >= Threshold() * Threshold())
            {
                Execute<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
                p.dragging = true;
            }
            if (!p.dragging) return;
            if (p.pointerPress != null && p.pointerPress != p.pointerDrag)
            {
                Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
                p.pointerPress = null;
            }
            p.eligibleForClick = false;
            Execute<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
        }

        /// <summary>The held pointer is released over under (null: the object it is over).</summary>
        public static void Up(GameObject under = null)
        {
            PointerEventData p = pointer;
            if (p == null) return;
            pointer = null;
            if (under != null) p.pointerEnter = under;
            if (p.pointerPress != null) Execute<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
            if (p.pointerPress != null && p.eligibleForClick && p.pointerPress == HandlerObject<IPointerClickHandler>(p.pointerEnter))
                Execute<IPointerClickHandler>(p.pointerPress, h => h.OnPointerClick(p));
            else if (p.pointerDrag != null && p.dragging)
                ExecuteHierarchy<IDropHandler>(p.pointerEnter, h => h.OnDrop(p));
            if (p.pointerDrag != null && p.dragging) Execute<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
            p.dragging = false;
            p.pointerPress = null;
            p.pointerDrag = null;
        }

        /// <summary>The topmost object at a screen position that the pointer can hit: an active UI
        /// Graphic with raycastTarget whose rectangle holds the point, not under a CanvasGroup that
        /// lets raycasts through; later in the hierarchy is on top.</summary>
        internal static GameObject ObjectAt(Vector2 position)
        {
            Vector3 world = ScreenToWorld(position);
            GameObject hit = null;
            foreach (GameObject root in EngineHost.objects.ToArray())
                if (root.transform.parent == null && !root.destroyed && root.Alive) Visit(root.transform, world, ref hit);
            return hit;
        }

        static void Visit(Transform t, Vector3 world, ref GameObject hit)
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy) return;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && !group.blocksRaycasts) return;
            UI.Graphic graphic = go.GetComponent<UI.Graphic>();
            RectTransform rt = t as RectTransform;
            if (graphic != null && graphic.isActiveAndEnabled && graphic.raycastTarget && rt != null)
            {
                Vector3 local = rt.InverseTransformPoint(world);
                Rect r = rt.rect;
                if (local.x >= r.x && local.x <= r.x + r.width && local.y >= r.y && local.y <= r.y + r.height) hit = go;
            }
            foreach (Transform child in t.children.ToArray()) Visit(child, world, ref hit);
        }

        /// <summary>Where an object is on the screen: through Camera.main, or its x and y when there
        /// is no camera (the UI of an overlay canvas is laid out in pixels).</summary>
        public static Vector2 ScreenPosition(GameObject go)
        {
            Camera cam = Camera.main;
            if (cam == null) return go.transform.position;
            Vector3 v = cam.WorldToViewportPoint(go.transform.position);
            return new Vector2(v.x * Screen.width, v.y * Screen.height);
        }

        internal static Vector3 ScreenToWorld(Vector2 position)
        {
            Camera cam = Camera.main;
            return cam == null ? (Vector3)position : cam.ScreenToWorldPoint(position);
        }

        static int Threshold()
        {
            return EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
        }

        // The first object from root up through its parents that has an active handler of T.
        static GameObject HandlerObject<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : IEventSystemHandler
        {
            GameObject target = HandlerObject<T>(root);
            if (target != null) Execute(target, call);
            return target;
        }

        static void Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            foreach (T handler in Handlers<T>(target))
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> found = new List<T>();
            if (go == null || go.destroyed || !go.activeInHierarchy) return found;
            foreach (Component c in go.components.ToArray())
                if (c is T && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)) found.Add((T)(object)c);
            return found;
        }
    }
}
