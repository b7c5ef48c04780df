// Stand-in of the Unity engine: Transform (hierarchy, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps local position, rotation and scale plus parent and child links. World values are
    /// derived by walking up the parents on every read, and SetParent rewrites the local values so
    /// that world values stay put.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        protected Transform()
        {
        }

        // ---------------- Hierarchy ----------------

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!(t.parentTransform is null))
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here. Unity
            // throws a UnityException.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a snapshot, so reparenting during a loop does not change what it visits.
            // Unity's enumerator reads the live child list by index.
            return children.ToArray().GetEnumerator();
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentTransform))
            {
                return;
            }
            for (Transform t = newParent; !(t is null); t = t.parentTransform)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            GameObject go = gameObject;
            bool wasLive = EngineHost.IsLive(go);
            GameObject oldRoot = go.RootObject;

            if (!(parentTransform is null))
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent is null)
            {
                // A detached object stays in its former root's scene (or asset).
                go.sceneRecord = oldRoot.sceneRecord;
                go.assetFlag = oldRoot.assetFlag;
            }
            else
            {
                newParent.children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            EngineHost.LiveStateChanged(go, wasLive);
        }

        // Used when a RectTransform replaces the plain Transform of a GameObject.
        internal void TakeHierarchyFrom(Transform old)
        {
            parentTransform = old.parentTransform;
            if (!(parentTransform is null))
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
            children.AddRange(old.children);
            foreach (Transform child in children)
            {
                child.parentTransform = this;
            }
            old.children.Clear();
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
        }

        // This object and every descendant, parents before children.
        internal List<GameObject> SelfAndDescendants()
        {
            List<GameObject> result = new List<GameObject>();
            CollectSubtree(result);
            return result;
        }

        private void CollectSubtree(List<GameObject> result)
        {
            result.Add(gameObject);
            foreach (Transform child in children.ToArray())
            {
                child.CollectSubtree(result);
            }
        }

        // ---------------- Local values ----------------

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        // ---------------- World values ----------------

        public Vector3 position
        {
            get { return parentTransform is null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform is null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform is null ? localRotationValue : parentTransform.rotation * localRotationValue; }
            set { localRotationValue = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform is null)
                {
                    return localScaleValue;
                }
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScaleValue.x, p.y * localScaleValue.y, p.z * localScaleValue.z);
            }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = FromToRotationOfRight(value); }
        }

        // ---------------- Conversions and movement ----------------

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scaled = new Vector3(point.x * localScaleValue.x, point.y * localScaleValue.y, point.z * localScaleValue.z);
            Vector3 inParent = localPositionValue + localRotationValue * scaled;
            return parentTransform is null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform is null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Divide(unrotated.x, localScaleValue.x), Divide(unrotated.y, localScaleValue.y), Divide(unrotated.z, localScaleValue.z));
        }

        /// <summary>Turns by Euler angles (degrees) about the object's own axes.</summary>
        public void Rotate(Vector3 eulers)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(eulers);
        }

        // Moves along the object's own axes (Space.Self), as Unity's default does.
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        // The rotation that turns the x axis onto the direction.
        private static Quaternion FromToRotationOfRight(Vector3 direction)
        {
            float length = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            if (length < 1e-6f)
            {
                return Quaternion.identity;
            }
            Vector3 d = direction / length;
            if (d.x < -0.999999f)
            {
                return new Quaternion(0f, 1f, 0f, 0f);
            }
            // Cross((1,0,0), d) = (0, -d.z, d.y); half-angle form, then normalised.
            float x = 0f;
            float y = -d.z;
            float z = d.y;
            float w = 1f + d.x;
            float norm = Mathf.Sqrt(x * x + y * y + z * z + w * w);
            return new Quaternion(x / norm, y / norm, z / norm, w / norm);
        }
    }
}
