// Stand-in of the Unity engine: EventSystem, with the input module's part (pointer, touch,
// move and submit events sent to the handlers as Unity's event system sends them).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [NonSerialized] private GameObject selected;
        [NonSerialized] private bool selecting;
        [NonSerialized] private readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();

        /// <summary>The first enabled event system, as in Unity.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            selecting = true;
            if (selected != this.selected)
            {
                ExecuteEvents.Execute<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                ExecuteEvents.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            selecting = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        // The input module's part: touches become pointer events.
        private void Update()
        {
            // Only touches are read in this stub, and every enabled event system reads them; in
            // Unity only EventSystem.current processes input, and its standalone input module also
            // turns the mouse, keys and axes into pointer, move and submit events.
            Touch[] touches = Input.touches;
            foreach (Touch touch in touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    PointerDown(touch.fingerId, touch.position);
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    PointerMove(touch.fingerId, touch.position);
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    PointerMove(touch.fingerId, touch.position);
                    PointerUp(touch.fingerId, true);
                }
            }
        }

        // ---------------- Host calls (not Unity API) ----------------

        /// <summary>A click on the object: press and release at the centre of its rectangle.
        /// Returns false when the object cannot receive pointer events (inactive, or under a
        /// CanvasGroup that blocks raycasts).</summary>
        public bool Click(GameObject target)
        {
            if (!IsHittable(target))
            {
                return false;
            }
            Vector2 point = RectTransformUtility.ScreenCenterOf(target.transform);
            Press(-1, point, target);
            Release(-1, target, false);
            return true;
        }

        /// <summary>Presses on the object, drags by the screen offset in small steps and releases.</summary>
        public bool Drag(GameObject target, Vector2 offset)
        {
            if (!IsHittable(target))
            {
                return false;
            }
            Vector2 start = RectTransformUtility.ScreenCenterOf(target.transform);
            Press(-1, start, target);
            const int steps = 4;
            for (int i = 1; i <= steps; i++)
            {
                PointerMove(-1, start + offset * ((float)i / steps));
            }
            Release(-1, target, false);
            return true;
        }

        /// <summary>A move (arrow key, stick or d-pad) sent to the selected object, as the input module sends it.</summary>
        public void Move(MoveDirection direction)
        {
            AxisEventData data = new AxisEventData(this);
            data.moveDir = direction;
            ExecuteEvents.Execute<IMoveHandler>(selected, h => h.OnMove(data));
        }

        /// <summary>A submit (Enter or the gamepad's confirm button) sent to the selected object.</summary>
        public void Submit()
        {
            BaseEventData data = new BaseEventData(this);
            ExecuteEvents.Execute<ISubmitHandler>(selected, h => h.OnSubmit(data));
        }

        // ---------------- Pointer processing ----------------

        private void PointerDown(int id, Vector2 position)
        {
            Press(id, position, Raycast(position));
        }

        private void Press(int id, Vector2 position, GameObject over)
        {
            PointerEventData data = new PointerEventData(this);
            data.position = position;
            data.eligibleForClick = true;
            pointers[id] = data;
            SetPointerEnter(data, over);
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != selected)
            {
                SetSelectedGameObject(null, data);
            }
            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data));
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }
            data.pointerPress = pressed;
            // Unlike Unity's input module, no IInitializePotentialDragHandler event is sent to the
            // drag handler on press.
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        private void PointerMove(int id, Vector2 position)
        {
            PointerEventData data;
            if (!pointers.TryGetValue(id, out data))
            {
                return;
            }
            data.delta = position - data.position;
            data.position = position;
            if (data.delta == Vector2.zero)
            {
                return;
            }
            SetPointerEnter(data, Raycast(position));
            if (data.pointerDrag == null)
            {
                return;
            }
            // Any nonzero movement starts the drag in this stub; Unity's input module begins a
            // drag only once the pointer has moved past the event system's pixel drag threshold.
            if (!data.dragging)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
                data.eligibleForClick = false;
            }
            ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        private void PointerUp(int id, bool isTouch)
        {
            PointerEventData data;
            if (pointers.TryGetValue(id, out data))
            {
                Release(id, Raycast(data.position), isTouch);
            }
        }

        private void Release(int id, GameObject over, bool isTouch)
        {
            PointerEventData data;
            if (!pointers.TryGetValue(id, out data))
            {
                return;
            }
            pointers.Remove(id);
            ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                ExecuteEvents.Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            }
            // No drop event is sent in this stub; on release, Unity's input module sends
            // IDropHandler up the hierarchy from the object under the pointer before it ends the
            // drag.
            if (data.dragging)
            {
                ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            data.dragging = false;
            data.pointerPress = null;
            data.pointerDrag = null;
            if (isTouch)
            {
                // A lifted finger no longer hovers anything.
                SetPointerEnter(data, null);
            }
        }

        // Pointer enter/exit: exit the objects the pointer left, enter the ones it is now over.
        private static void SetPointerEnter(PointerEventData data, GameObject over)
        {
            GameObject old = data.pointerEnter;
            if (old == over)
            {
                return;
            }
            List<GameObject> oldChain = Chain(old);
            List<GameObject> newChain = Chain(over);
            foreach (GameObject go in oldChain)
            {
                if (!newChain.Contains(go))
                {
                    ExecuteEvents.Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                }
            }
            data.pointerEnter = over;
            foreach (GameObject go in newChain)
            {
                if (!oldChain.Contains(go))
                {
                    ExecuteEvents.Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                }
            }
        }

        private static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> result = new List<GameObject>();
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
            {
                result.Add(t.gameObject);
            }
            return result;
        }

        // Raycasts hit active objects whose CanvasGroups all let raycasts through.
        internal static bool IsHittable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                    if (group.enabled && group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        // The topmost raycast-target Graphic under the screen point (later in the hierarchy is drawn on top).
        private static GameObject Raycast(Vector2 position)
        {
            GameObject best = null;
            List<int> bestOrder = null;
            foreach (Graphic graphic in EngineHost.LiveComponents<Graphic>())
            {
                if (!graphic.enabled || !graphic.raycastTarget || !IsHittable(graphic.gameObject))
                {
                    continue;
                }
                if (!RectTransformUtility.ScreenRectOf(graphic.transform).Contains(position))
                {
                    continue;
                }
                List<int> order = HierarchyOrder(graphic.transform);
                // Hits are ranked by hierarchy order alone in this stub; Unity also ranks raycast
                // results by the canvases' sorting layer and sorting order.
                if (bestOrder == null || Compare(order, bestOrder) > 0)
                {
                    best = graphic.gameObject;
                    bestOrder = order;
                }
            }
            return best;
        }

        private static List<int> HierarchyOrder(Transform t)
        {
            List<int> order = new List<int>();
            for (; t.parent != null; t = t.parent)
            {
                Transform parent = t.parent;
                for (int i = 0; i < parent.childCount; i++)
                {
                    if (parent.GetChild(i) == t)
                    {
                        order.Insert(0, i);
                        break;
                    }
                }
            }
            return order;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Count.CompareTo(b.Count);
        }
    }

    /// <summary>Sends an event to the handlers on an object, as Unity's ExecuteEvents does.</summary>
    internal static class ExecuteEvents
    {
        // Calls every active and enabled handler of the type on the object; true if any was called.
        internal static bool Execute<T>(GameObject target, Action<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool handled = false;
            foreach (Component component in target.GetComponents<Component>())
            {
                if (component is T handler && IsActive(component))
                {
                    // A handler's exception propagates to the caller in this stub, and the
                    // remaining handlers are skipped; Unity's ExecuteEvents catches it, logs it
                    // with Debug.LogException and goes on to the remaining handlers.
                    functor(handler);
                    handled = true;
                }
            }
            return handled;
        }

        // Sends the event to the first object up the hierarchy that handles it; returns that object.
        internal static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, functor);
            }
            return handler;
        }

        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                foreach (Component component in t.GetComponents<Component>())
                {
                    if (component is T && IsActive(component))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        private static bool IsActive(Component component)
        {
            // A component that is not a Behaviour counts only when its object is active in the
            // hierarchy in this stub, whereas Unity's ExecuteEvents sends to such components
            // without that check.
            return component is Behaviour behaviour ? behaviour.isActiveAndEnabled : component.gameObject.activeInHierarchy;
        }
    }
}
