// Stand-in of the Unity engine: UnityEngine.UI selectables (Selectable, Button, Slider, Scrollbar)
// with their interactable rules, navigation and events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3
        }

        [SerializeField] private Mode m_Mode;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }

        public static Navigation defaultNavigation
        {
            get { return new Navigation { m_Mode = Mode.Automatic }; }
        }
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> all = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            // Read-only here; Unity's image property can also be set, which replaces the target
            // graphic.
            get { return m_TargetGraphic as Image; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            all.Add(this);
        }

        protected override void OnDisable()
        {
            all.Remove(this);
            base.OnDisable();
        }

        /// <summary>Interactable, and every CanvasGroup above lets interaction through (up to one
        /// that ignores its parents).</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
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

        public virtual Selectable FindSelectableOnLeft()
        {
            // Searches along world left; Unity first turns the direction by the selectable's own
            // rotation, so the two differ for a rotated selectable.
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(Vector3.left) : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(Vector3.right) : null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(Vector3.up) : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(Vector3.down) : null;
        }

        /// <summary>The best other navigable, interactable selectable that way: measured from the
        /// edge of this one's rectangle to the centre of each candidate, the highest
        /// (distance along the direction) / (squared distance) wins, as Unity documents.</summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 origin = transform.TransformPoint(EdgePoint(transform as RectTransform, localDir));
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (Selectable other in all)
            {
                if (other == this || other == null || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                RectTransform otherRect = other.transform as RectTransform;
                Vector3 center = otherRect != null ? (Vector3)otherRect.rect.center : Vector3.zero;
                Vector3 offset = other.transform.TransformPoint(center) - origin;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = other;
                }
            }
            return best;
        }

        // The point where a ray from the rectangle's centre in the direction leaves it.
        private static Vector3 EdgePoint(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
            {
                return Vector3.zero;
            }
            Rect r = rect.rect;
            if (dir != Vector2.zero)
            {
                dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            }
            return new Vector3(r.center.x + r.width * 0.5f * dir.x, r.center.y + r.height * 0.5f * dir.y, 0f);
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    next = FindSelectableOnLeft();
                    break;
                case MoveDirection.Right:
                    next = FindSelectableOnRight();
                    break;
                case MoveDirection.Up:
                    next = FindSelectableOnUp();
                    break;
                case MoveDirection.Down:
                    next = FindSelectableOnDown();
                    break;
            }
            if (next != null && next.IsActive())
            {
                eventData.Use();
                EventSystem system = EventSystem.current;
                if (system != null)
                {
                    system.SetSelectedGameObject(next.gameObject, eventData);
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// Empty in this stub, as are the enter, exit, select and deselect handlers below. Unity's
        /// selectable tracks pointer-down, hover and selected states in them and updates its
        /// transition, such as the target graphic's tint.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            // Only invokes onClick; Unity's button also shows its pressed state briefly after a
            // submit.
            Press();
        }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers = false;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>Clamped to the range (rounded for whole numbers); a change raises onValueChanged.</summary>
        public virtual float value
        {
            get { return m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
            {
                newValue = (float)Math.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(newValue);
            }
        }

        private float StepSize
        {
            get { return m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f; }
        }

        // Left and right step the value (a tenth of the range), up and down navigate.
        public override void OnMove(AxisEventData eventData)
        {
            // Acts only as a left-to-right slider. Unity's slider also has a direction: a vertical
            // one steps with up and down, and a reversed one steps the other way.
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            if (eventData.moveDir == MoveDirection.Left && FindSelectableOnLeft() == null)
            {
                Set(value - StepSize, true);
            }
            else if (eventData.moveDir == MoveDirection.Right && FindSelectableOnRight() == null)
            {
                Set(value + StepSize, true);
            }
            else
            {
                base.OnMove(eventData);
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // Any pointer button drags here, and a press with any button also sets the value
            // through OnPointerDown; Unity only drags with the left button.
            UpdateDrag(eventData);
        }

        // The pointer's place across the slider's width sets the value.
        private void UpdateDrag(PointerEventData eventData)
        {
            // Measures across the slider's own rectangle. Unity measures across the handle or fill
            // container instead, and when the press lands on the handle it keeps the grab offset
            // rather than jumping.
            RectTransform rect = transform as RectTransform;
            if (!IsActive() || !IsInteractable() || rect == null || rect.rect.width <= 0f)
            {
                return;
            }
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out local);
            float t = Mathf.Clamp01((local.x - rect.rect.xMin) / rect.rect.width);
            Set(Mathf.Lerp(m_MinValue, m_MaxValue, t), true);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        /// <summary>Kept between 0 and 1 (1 is the top of a vertical bar's content).</summary>
        public float value
        {
            get { return m_Value; }
            // Only clamps and stores; Unity's scrollbar also raises its onValueChanged event when
            // the value changes.
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
