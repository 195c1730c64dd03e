// Stand-in for NGUI's PropertyReference: names a field or property of a component and reads it.
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class PropertyReference
{
    public Component target;
    public string name;

    public object Get()
    {
        if (target == null || string.IsNullOrEmpty(name)) return null;
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var type = target.GetType();
        var field = type.GetField(name, flags);
        if (field != null) return field.GetValue(target);
        var prop = type.GetProperty(name, flags);
        return prop != null ? prop.GetValue(target, null) : null;
    }
}
