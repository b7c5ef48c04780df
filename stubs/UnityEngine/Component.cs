// Stand-in of the Unity engine: Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic]
        private static GameObject constructingOwner;

        private readonly GameObject owner;

        // Lifecycle state, kept by EngineHost.
        internal bool awakened;
        internal bool enabledState;
        internal bool started;

        public Component()
        {
            owner = constructingOwner;
        }

        // Creates a component of the type for the GameObject (field initializers run as usual).
        internal static Component Create(Type type, GameObject gameObject)
        {
            GameObject previous = constructingOwner;
            constructingOwner = gameObject;
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                constructingOwner = previous;
            }
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        internal override string GetObjectName()
        {
            return owner is null ? "" : owner.name;
        }

        internal override void SetObjectName(string value)
        {
            if (!(owner is null))
            {
                owner.name = value;
            }
        }

        /// <summary>
        /// Read-only in this stub, whereas Unity's Component.tag can also be set, which changes the
        /// tag of its GameObject.
        /// </summary>
        public string tag
        {
            get { return owner.tag; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            owner.SendMessage(methodName, options);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (!isDestroyed)
                {
                    EngineHost.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledState; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (isDestroyed || gameObject.IsAsset || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Coroutines.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + (type == null ? "null" : type.Name) + " couldn't be created.");
                return null;
            }
            ScriptableObject instance = CreateBare(type);
            EngineHost.CallScriptableObjectCreated(instance);
            return instance;
        }

        // Created with its serializer defaults, before Awake/OnEnable.
        internal static ScriptableObject CreateBare(Type type)
        {
            ScriptableObject instance;
            try
            {
                instance = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            SerializedFields.FillDefaults(instance);
            return instance;
        }
    }

    /// <summary>
    /// Finds engine messages (Awake, Update, OnTriggerEnter2D, ...) by name on a script type,
    /// private methods and base-class methods included, and calls them as the engine would.
    /// </summary>
    internal static class MessageLookup
    {
        private static readonly Dictionary<(Type, string), MethodInfo> parameterless = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> byName = new Dictionary<(Type, string), MethodInfo[]>();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The first parameterless instance method of that name, from the type up to its bases.
        internal static MethodInfo Find(Type type, string name)
        {
            if (parameterless.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            foreach (MethodInfo method in AllNamed(type, name))
            {
                if (method.GetParameters().Length == 0)
                {
                    found = method;
                    break;
                }
            }
            parameterless[(type, name)] = found;
            return found;
        }

        // A method taking no argument or one argument that the value fits.
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            MethodInfo withoutArgument = null;
            foreach (MethodInfo method in AllNamed(type, name))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 1)
                {
                    Type parameterType = parameters[0].ParameterType;
                    bool fits = value == null ? !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null : parameterType.IsInstanceOfType(value);
                    if (fits)
                    {
                        return method;
                    }
                }
                else if (parameters.Length == 0 && withoutArgument == null)
                {
                    withoutArgument = method;
                }
            }
            return withoutArgument;
        }

        private static MethodInfo[] AllNamed(Type type, string name)
        {
            if (byName.TryGetValue((type, name), out MethodInfo[] cached))
            {
                return cached;
            }
            List<MethodInfo> found = new List<MethodInfo>();
            HashSet<MethodInfo> overridden = new HashSet<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(Flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    // An override found lower down already stands for the virtual base method.
                    MethodInfo baseDefinition = method.GetBaseDefinition();
                    if (overridden.Contains(baseDefinition))
                    {
                        continue;
                    }
                    overridden.Add(baseDefinition);
                    found.Add(method);
                }
            }
            MethodInfo[] result = found.ToArray();
            byName[(type, name)] = result;
            return result;
        }

        // Calls a script method; an exception is logged as the engine does, and the caller goes on.
        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Calls the parameterless message on the script if it has one; returns its result.
        internal static object Send(object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            return method == null ? null : Invoke(method, target, null);
        }
    }
}
