// Stand-in of the Unity engine: object model (base class of every engine object).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only HideAndDontSave is defined here; Unity's other flags, such as None and DontSave, are
    /// missing.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    /// <summary>
    /// Base class of engine objects. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private static int nextInstanceId;

        private readonly int instanceId;
        private string objectName = "";

        internal bool isDestroyed;

        public Object()
        {
            // IDs here count up from 1 for every object; in Unity, objects created at run time get
            // negative IDs.
            instanceId = ++nextInstanceId;
        }

        public string name
        {
            // This still returns the stored name after the object is destroyed; Unity throws a
            // MissingReferenceException when the name of a destroyed object is read.
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetObjectName()
        {
            return objectName;
        }

        internal virtual void SetObjectName(string value)
        {
            objectName = value;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (other != null && otherObject is null)
            {
                return false;
            }
            return this == otherObject;
        }

        public override string ToString()
        {
            if (isDestroyed)
            {
                return "null";
            }
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object a, Object b)
        {
            if (a is null && b is null)
            {
                return true;
            }
            if (b is null)
            {
                return a.isDestroyed;
            }
            if (a is null)
            {
                return b.isDestroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return !(exists is null) && !exists.isDestroyed;
        }

        // ---------------- Destruction ----------------

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component component)
            {
                go = component.gameObject;
            }
            if (go == null || go.IsAsset)
            {
                return;
            }
            SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go);
        }

        // ---------------- Instantiation ----------------

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, true, position, rotation);
        }

        // ---------------- Finding ----------------

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object found in FindLiveObjects(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in FindLiveObjects(typeof(T)))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }

        // Objects on active GameObjects of loaded scenes, in creation order.
        private static IEnumerable<Object> FindLiveObjects(Type type)
        {
            foreach (GameObject go in EngineHost.SnapshotGameObjects())
            {
                if (go.isDestroyed || go.IsAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component component in go.components.ToArray())
                {
                    if (!component.isDestroyed && type.IsInstanceOfType(component))
                    {
                        yield return component;
                    }
                }
            }
        }
    }
}
