// Stand-in of the Unity engine: Canvas, CanvasGroup, RectTransform and RectTransformUtility.
// Canvases are screen-space overlays: a root canvas covers the screen, scaled by scaleFactor.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { ChangeKeepingAnchoredPositions(true, () => m_AnchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { ChangeKeepingAnchoredPositions(true, () => m_AnchorMax = value); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { ChangeKeepingAnchoredPositions(true, () => m_SizeDelta = value); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { ChangeKeepingAnchoredPositions(true, () => m_Pivot = value); }
        }

        /// <summary>Position of the pivot relative to the anchors' reference point in the parent.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                return new Vector2(local.x, local.y) - AnchorReference();
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect().size;
                Vector2 size = new Vector2(parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }

        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            Vector2 anchor = new Vector2(Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            return new Vector2(parentRect.x + parentRect.width * anchor.x, parentRect.y + parentRect.height * anchor.y);
        }

        // Changes the rectangle while this one and every rect below keep their anchored positions,
        // as Unity's layout does when a rectangle changes.
        internal void ChangeKeepingAnchoredPositions(bool self, System.Action change)
        {
            List<KeyValuePair<RectTransform, Vector2>> kept = new List<KeyValuePair<RectTransform, Vector2>>();
            foreach (GameObject go in SelfAndDescendants())
            {
                if (go.transform is RectTransform rectTransform && (self || rectTransform != this))
                {
                    kept.Add(new KeyValuePair<RectTransform, Vector2>(rectTransform, rectTransform.anchoredPosition));
                }
            }
            change();
            foreach (KeyValuePair<RectTransform, Vector2> entry in kept)
            {
                entry.Key.anchoredPosition = entry.Value;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups = false;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        /// <summary>
        /// Read-only in this stub, unlike Unity's CanvasGroup, where ignoreParentGroups can also be
        /// set.
        /// </summary>
        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        /// <summary>A root canvas covers the screen: its rect is the screen size divided by the
        /// scale factor, and it is scaled by it.</summary>
        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = Mathf.Max(0.0001f, value);
                FitScreen();
            }
        }

        internal bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParentCanvas() == null; }
        }

        private void Awake()
        {
            FitScreen();
        }

        internal void FitScreen()
        {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform == null || !isRootCanvas)
            {
                return;
            }
            float scale = m_ScaleFactor;
            rectTransform.ChangeKeepingAnchoredPositions(false, () =>
            {
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.zero;
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
                rectTransform.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
                rectTransform.localScale = new Vector3(scale, scale, scale);
                rectTransform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            });
        }
    }

    internal static class CanvasLookup
    {
        internal static Canvas GetComponentInParentCanvas(this Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas;
                }
            }
            return null;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The point on the rectangle's plane under the screen point; the stand-in's
        /// canvases are overlays (the camera is null), so screen and world coordinates are the same.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ScreenToWorld(rect, screenPoint);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 local = rect.InverseTransformPoint(ScreenToWorld(rect, screenPoint));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            // Ignores cam and tests the screen box spanned by two opposite corners, so a rotated
            // rectangle gives other results than Unity, which maps the point into the rectangle's
            // own local space and tests it there.
            return ScreenRectOf(rect).Contains(screenPoint);
        }

        internal static Vector3 ScreenToWorld(RectTransform rect, Vector2 screenPoint)
        {
            // Only copies the rectangle's z and ignores cam, so callers always get true. Unity
            // casts a ray through the camera, or straight along z when cam is null, and intersects
            // it with the rectangle's plane. It returns false when that ray misses, so a tilted
            // rectangle or a camera gives other points there.
            return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
        }


        // The screen rectangle a transform covers (a plain Transform covers a point).
        internal static Rect ScreenRectOf(Transform t)
        {
            RectTransform rectTransform = t as RectTransform;
            if (rectTransform == null)
            {
                return new Rect(t.position.x, t.position.y, 0f, 0f);
            }
            Rect local = rectTransform.rect;
            Vector3 a = t.TransformPoint(new Vector3(local.xMin, local.yMin, 0f));
            Vector3 b = t.TransformPoint(new Vector3(local.xMax, local.yMax, 0f));
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        internal static Vector2 ScreenCenterOf(Transform t)
        {
            return ScreenRectOf(t).center;
        }
    }
}
