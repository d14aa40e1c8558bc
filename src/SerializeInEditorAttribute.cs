/*
 * Marks classes, fields and properties for the level editor and loads level data into them.
 * Deserialize goes through every BaseBehaviour on an object and reads each marked member declared
 * on its type and on its bases up to BaseBehaviour. It converts the stored value to the member's
 * type, sets it, and then notifies the behaviour. Convert keeps a value that already has the right
 * type, parses enums from their text, and otherwise uses invariant-culture ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeInEditorAttribute : Attribute
{
    /// <summary>The member's name in the level editor.</summary>
    public string Name { get; }

    public SerializeInEditorAttribute(string name = null, bool isAsset = false, bool isPrefabMember = true) => Name = name;

    /// <summary>
    /// The level loader: sets the [SerializeInEditor] members of the object's behaviours from level data by
    /// editor name (the member's name where none is given), then calls OnGameObjectDeserialized.
    /// </summary>
    public static void Deserialize(GameObject go, IDictionary<string, object> data)
    {
        const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var behaviour in go.GetComponents<BaseBehaviour>())
        {
            // The walk stops before BaseBehaviour, so members declared on BaseBehaviour or its
            // bases are never set.
            for (var type = behaviour.GetType(); type != typeof(BaseBehaviour); type = type.BaseType)
                foreach (var member in type.GetMembers(members))
                {
                    var attribute = member.GetCustomAttribute<SerializeInEditorAttribute>();
                    // A marked member that is missing from the data keeps its current value.
                    if (attribute == null || !data.TryGetValue(attribute.Name ?? member.Name, out var value)) continue;
                    if (member is FieldInfo field) field.SetValue(behaviour, Convert(value, field.FieldType));
                    else if (member is PropertyInfo property) property.SetValue(behaviour, Convert(value, property.PropertyType));
                }
            behaviour.OnGameObjectDeserialized();
        }
    }

    static object Convert(object value, Type type) =>
        value == null || type.IsInstanceOfType(value) ? value
        : type.IsEnum ? Enum.Parse(type, value.ToString())
        : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
}
