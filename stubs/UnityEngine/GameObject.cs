// Stand-in of the Unity engine: GameObject (components, active state, tag, layer, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        // Set on a root: the scene it belongs to, and whether it is an asset (a prefab).
        internal SceneManagement.SceneRecord sceneRecord;
        internal bool assetFlag;
        private Transform transformComponent;
        private string tagValue = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asAsset)
        {
            base.name = name;
            assetFlag = asAsset;
            if (!asAsset)
            {
                sceneRecord = SceneManagement.SceneManager.SceneForNewObject();
            }
            transformComponent = (Transform)Component.Create(typeof(Transform), this);
            components.Add(transformComponent);
            EngineHost.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        /// <summary>
        /// Any int is stored here; Unity takes only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return tagValue; }
            // Null or empty becomes Untagged, and any other string is taken as it is; Unity throws
            // when the tag is not defined in the project's tag list.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag)
                {
                    return false;
                }
                Transform parent = transformComponent.parentTransform;
                return parent is null || parent.gameObject.activeInHierarchy;
            }
        }

        public SceneManagement.Scene scene
        {
            get { return new SceneManagement.Scene(RootObject.sceneRecord); }
        }

        internal GameObject RootObject
        {
            get { return transformComponent.root.gameObject; }
        }

        // A prefab asset or a child of one: never gets lifecycle calls.
        internal bool IsAsset
        {
            get { return RootObject.assetFlag; }
        }

        public void SetActive(bool value)
        {
            if (isDestroyed || activeSelfFlag == value)
            {
                return;
            }
            bool wasLive = EngineHost.IsLive(this);
            activeSelfFlag = value;
            EngineHost.LiveStateChanged(this, wasLive);
        }

        // ---------------- Components ----------------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (isDestroyed)
            {
                return null;
            }
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (componentType == null ? "null" : componentType.Name));
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first required type is read here; Unity's RequireComponent can name up
                // to three types and adds each of them that is missing.
                Type required = require.m_Type0;
                if (required != null && !required.IsAbstract && GetComponent(required) == null)
                {
                    AddComponent(required);
                }
            }
            Component component = Component.Create(componentType, this);
            components.Add(component);
            SerializedFields.FillDefaults(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        // Adding a RectTransform (or other Transform kind) replaces the plain Transform in place.
        private Component ReplaceTransform(Type transformType)
        {
            if (transformType.IsInstanceOfType(transformComponent))
            {
                return transformComponent;
            }
            Transform old = transformComponent;
            Transform replacement = (Transform)Component.Create(transformType, this);
            replacement.TakeHierarchyFrom(old);
            components[components.IndexOf(old)] = replacement;
            transformComponent = replacement;
            old.isDestroyed = true;
            return replacement;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component component in components)
            {
                if (component is T match)
                {
                    result.Add(match);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in transformComponent.SelfAndDescendants())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in transformComponent.SelfAndDescendants())
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    result.AddRange(go.GetComponents<T>());
                }
            }
            return result.ToArray();
        }

        // ---------------- Messages ----------------

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (isDestroyed || !activeInHierarchy)
            {
                return;
            }
            bool received = DeliverMessage(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Calls the method on every MonoBehaviour of this object (disabled ones too).
        internal bool DeliverMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                if (!(component is MonoBehaviour) || component.isDestroyed)
                {
                    continue;
                }
                MethodInfo method = MessageLookup.FindMessage(component.GetType(), methodName, value);
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                MessageLookup.Invoke(method, component, args);
            }
            return received;
        }

        // ---------------- Finding ----------------

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.SnapshotGameObjects())
            {
                // Compares the whole name only, so "Parent/Child" finds nothing unless an object
                // has that exact name; Unity treats a name that contains a slash as a path through
                // the hierarchy.
                if (!go.isDestroyed && !go.IsAsset && go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
