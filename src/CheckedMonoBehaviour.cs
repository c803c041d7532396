using System;
using System.Reflection;

using UnityEngine;

/// <summary>
/// The field is set in Awake to the same object's component of the field's type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class AutoLinkAttribute : Attribute {
}

/// <summary>
/// A public int or float field that may stay 0 without an error.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CanBeZeroAttribute : Attribute {
}

/// <summary>
/// Links [AutoLink] fields, logs each public field left unset in the scene, then calls OnAwake.
/// </summary>
public class CheckedMonoBehaviour : MonoBehaviour {

    void Awake() {
        // Base classes too, so their private [AutoLink] fields are linked as well.
        for (Type type = GetType(); type != typeof(CheckedMonoBehaviour); type = type.BaseType) {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (field.IsDefined(typeof(AutoLinkAttribute), false)) {
                    field.SetValue(this, GetComponent(field.FieldType));
                } else if (field.IsPublic && IsUnset(field)) {
                    Debug.LogError(GetType().Name + "." + field.Name + " is not set on " + name);
                }
            }
        }

        OnAwake();
    }

    bool IsUnset(FieldInfo field) {
        object value = field.GetValue(this);
        if (!field.FieldType.IsValueType) {
            return value == null;
        }
        if (field.IsDefined(typeof(CanBeZeroAttribute), false)) {
            return false;
        }
        return (value is int && (int)value == 0) || (value is float && (float)value == 0f);
    }

    protected virtual void OnAwake() {
    }
}
