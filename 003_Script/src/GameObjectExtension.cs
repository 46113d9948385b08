using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Copy-component helper.
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    /// Adds a component of source's type and copies what a duplicate would carry over: the
    /// type's own public and [SerializeField] fields and its public read-write properties.
    /// Returns the new component (a plain one when there is no source).
    /// </summary>
    public static T AddComponent<T>(this GameObject gameObject, T source) where T : Component
    {
        T component = gameObject.AddComponent<T>();
        if (source == null)
        {
            return component;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (FieldInfo field in typeof(T).GetFields(flags))
        {
            if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
            {
                field.SetValue(component, field.GetValue(source));
            }
        }

        foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
            {
                property.SetValue(component, property.GetValue(source));
            }
        }

        return component;
    }
}
