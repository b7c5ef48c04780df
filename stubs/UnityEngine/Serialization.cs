// Stand-in of the Unity engine: the serializer's rules (empty defaults for serialized fields,
// and Instantiate's copy of serialized fields with references inside the clone remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Builds the serializer's view of a type by walking its base classes up to the engine's core
    /// classes, with one cached field list per type, and fills null serialized strings, collections
    /// and plain objects with empty values. For Instantiate, Cloner first builds the whole
    /// GameObject tree with new components and records every original-to-clone pair in a map. Only
    /// then does it copy fields, so references to objects inside the tree resolve to their clones.
    /// All of this runs inside a BeginDeferral/EndDeferral bracket.
    /// </summary>
    internal static class SerializedFields
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;

        private static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> copiedCache = new Dictionary<Type, FieldInfo[]>();

        // The engine's own base classes: their fields are engine state, not serialized data.
        private static bool IsCoreType(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject) || type == typeof(Transform)
                || type == typeof(object) || type == typeof(ValueType);
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Flags);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        // Fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized],
        // of a type the serializer supports.
        internal static FieldInfo[] SerializedOf(Type type)
        {
            FieldInfo[] cached;
            if (serializedCache.TryGetValue(type, out cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Flags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (IsSerializableType(field.FieldType, true))
                    {
                        fields.Add(field);
                    }
                }
            }
            cached = fields.ToArray();
            serializedCache[type] = cached;
            return cached;
        }

        internal static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (type.IsValueType)
            {
                return type.Assembly == typeof(Object).Assembly || IsPlainSerializable(type);
            }
            return IsPlainSerializable(type);
        }

        // A [Serializable] class or struct of the game, or a plain data class of the engine
        // (UnityEvent, AnimationCurve, ...).
        private static bool IsPlainSerializable(Type type)
        {
            if (type.IsAbstract || type.IsInterface || type.IsGenericTypeDefinition)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.Assembly == typeof(Object).Assembly)
            {
                return true;
            }
            if ((type.Attributes & TypeAttributes.Serializable) == 0 || type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return type.Namespace == null || !type.Namespace.StartsWith("System");
        }

        private static bool IsPlainClass(Type type)
        {
            return !type.IsValueType && IsPlainSerializable(type);
        }

        private static object NewPlain(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Gives null serialized strings, arrays, lists and [Serializable] objects empty values.</summary>
        internal static void FillDefaults(object target)
        {
            FillDefaults(target, 0);
        }

        private static void FillDefaults(object target, int depth)
        {
            if (depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in SerializedOf(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string))
                    {
                        field.SetValue(target, "");
                    }
                    else if (type.IsArray)
                    {
                        field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(target, Activator.CreateInstance(type));
                    }
                    else if (IsPlainClass(type) && depth < MaxDepth)
                    {
                        object created = NewPlain(type);
                        field.SetValue(target, created);
                        FillDefaults(created, depth + 1);
                    }
                    continue;
                }
                if (IsPlainClass(type))
                {
                    FillDefaults(value, depth + 1);
                }
                else if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Assembly != typeof(Object).Assembly && IsPlainSerializable(type))
                {
                    FillDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
                else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    if (IsPlainClass(elementType))
                    {
                        IList items = (IList)value;
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (items[i] == null)
                            {
                                items[i] = NewPlain(elementType);
                            }
                            FillDefaults(items[i], depth + 1);
                        }
                    }
                }
            }
        }

        // Fields Instantiate copies: serialized fields of game types; every field of the engine
        // stand-in's own component types (their state is what Unity serializes natively).
        internal static FieldInfo[] CopiedOf(Type type)
        {
            FieldInfo[] cached;
            if (copiedCache.TryGetValue(type, out cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>(SerializedOf(type));
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                if (t.Assembly != typeof(Object).Assembly)
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(Flags))
                {
                    if (!field.IsLiteral && !field.IsNotSerialized && !fields.Contains(field) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            cached = fields.ToArray();
            copiedCache[type] = cached;
            return cached;
        }

        internal static void CopyFields(object source, object destination, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in CopiedOf(source.GetType()))
            {
                field.SetValue(destination, CloneValue(field.GetValue(source), map, 0));
            }
        }

        // A serialized value as it comes out of Unity's copy: collections and plain objects are
        // new copies, references to objects inside the cloned tree point at their clones.
        internal static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object engineObject)
            {
                Object mapped;
                return map != null && map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type type = value.GetType();
            // A serializable struct comes back as it stands, so any list or plain object inside it
            // stays shared between original and clone. Unity's copy gives the clone its own.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = CloneValue(entry.Value, map, depth + 1);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>))
            {
                // A set (the Animator's triggers) is copied too, so clones do not share it.
                return Activator.CreateInstance(type, value);
            }
            if (IsPlainClass(type))
            {
                if (depth >= MaxDepth)
                {
                    return null;
                }
                object copy = NewPlain(type);
                foreach (FieldInfo field in CopiedOf(type))
                {
                    field.SetValue(copy, CloneValue(field.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            return value;
        }
    }

    /// <summary>Object.Instantiate: clones GameObject trees, components and ScriptableObjects.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneTree(go, place, position, rotation);
            }
            if (original is Component component)
            {
                GameObject cloneRoot = CloneTree(component.gameObject, place, position, rotation, out Dictionary<Object, Object> map);
                return map.TryGetValue(component, out Object mapped) ? mapped : cloneRoot;
            }
            if (original is ScriptableObject asset)
            {
                ScriptableObject copy = ScriptableObject.CreateBare(asset.GetType());
                CallBeforeSerialize(asset);
                SerializedFields.CopyFields(asset, copy, null);
                CallAfterDeserialize(copy);
                copy.name = asset.name + "(Clone)";
                EngineHost.CallScriptableObjectCreated(copy);
                return copy;
            }
            // Unity can also instantiate other Object types, such as materials. This stub throws
            // for them.
            throw new NotSupportedException("The stand-in instantiates only GameObjects, components and ScriptableObjects, not " + original.GetType().Name + ".");
        }

        private static GameObject CloneTree(GameObject original, bool place, Vector3 position, Quaternion rotation)
        {
            return CloneTree(original, place, position, rotation, out _);
        }

        private static GameObject CloneTree(GameObject original, bool place, Vector3 position, Quaternion rotation, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            Vector3 worldPosition = original.transform.position;
            Quaternion worldRotation = original.transform.rotation;
            EngineHost.BeginDeferral();
            GameObject root;
            try
            {
                root = CloneObject(original, null, map, pairs);
                root.name = original.name + "(Clone)";
                root.transform.localPosition = place ? position : worldPosition;
                root.transform.localRotation = place ? rotation : worldRotation;
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CallBeforeSerialize(pair.Key);
                    SerializedFields.CopyFields(pair.Key, pair.Value, map);
                    CallAfterDeserialize(pair.Value);
                }
            }
            finally
            {
                EngineHost.EndDeferral();
            }
            return root;
        }

        private static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(original.name);
            map[original] = copy;
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.activeSelfFlag = original.activeSelf;
            copy.hideFlags = original.hideFlags;
            Transform source = original.transform;
            if (source.GetType() != typeof(Transform))
            {
                copy.AddComponent(source.GetType());
                pairs.Add(new KeyValuePair<Component, Component>(source, copy.transform));
            }
            if (!(parent is null))
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            copy.transform.localPosition = source.localPosition;
            copy.transform.localRotation = source.localRotation;
            copy.transform.localScale = source.localScale;
            map[source] = copy.transform;

            foreach (Component component in original.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                Component clone = Component.Create(component.GetType(), copy);
                copy.components.Add(clone);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)clone).enabledFlag = behaviour.enabledFlag;
                }
                map[component] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(component, clone));
            }
            foreach (Component component in copy.components.ToArray())
            {
                if (!(component is Transform))
                {
                    EngineHost.ComponentAdded(component);
                }
            }
            foreach (Transform child in source.children.ToArray())
            {
                CloneObject(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        private static void CallBeforeSerialize(object source)
        {
            if (source is ISerializationCallbackReceiver receiver)
            {
                receiver.OnBeforeSerialize();
            }
        }

        private static void CallAfterDeserialize(object copy)
        {
            if (copy is ISerializationCallbackReceiver receiver)
            {
                receiver.OnAfterDeserialize();
            }
        }
    }
}
