using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds values of the game's serializable types (private nested ones included) as a scene file
/// holds them: a new instance with its fields set by name.
/// </summary>
public static class Serialized
{
    public static object New(Type declaringType, string nestedTypeName, params object[] fieldsAndValues)
    {
        Type type = declaringType.GetNestedType(nestedTypeName, BindingFlags.Public | BindingFlags.NonPublic);
        object value = Activator.CreateInstance(type, true);
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            EngineHost.SetField(value, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        }
        return value;
    }

    /// <summary>
    /// An array of a private nested type, filled from the given elements.
    /// </summary>
    public static Array ArrayOf(Type declaringType, string nestedTypeName, params object[] elements)
    {
        Type type = declaringType.GetNestedType(nestedTypeName, BindingFlags.Public | BindingFlags.NonPublic);
        Array array = Array.CreateInstance(type, elements.Length);
        for (int i = 0; i < elements.Length; i++)
        {
            array.SetValue(elements[i] ?? Activator.CreateInstance(type, true), i);
        }
        return array;
    }
}
