// Helpers the example uses to build scenes and prefabs as Unity's editor held them (objects, fields set by name, listeners).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example;

public static class Build
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>A new GameObject, parented at once (local position zero).</summary>
    public static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Go(string name, GameObject parent) => Go(name, parent ? parent.transform : null);

    public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>A new child holding one T.</summary>
    public static T Add<T>(string name, GameObject parent) where T : Component => Go(name, parent).AddComponent<T>();

    static FieldInfo Field(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, Flags) is FieldInfo f) return f;
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Sets a field by name (public or private, through base classes), as the inspector did.
    /// A GameObject given for a component field is taken as its component of that type.</summary>
    public static void Set(object target, string field, object value)
    {
        var f = Field(target, field);
        if (value is GameObject go && typeof(Component).IsAssignableFrom(f.FieldType)) value = go.GetComponent(f.FieldType);
        else if (value is Component c && f.FieldType == typeof(GameObject)) value = c.gameObject;
        f.SetValue(target, value);
    }

    public static object Get(object target, string field) => Field(target, field).GetValue(target);

    /// <summary>A persistent listener on the Button's onClick (argument null: none or the event's).</summary>
    public static void OnClick(GameObject button, Object target, string method, object arg = null)
        => EngineHost.AddPersistentListener((button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick, target, method, arg);

    /// <summary>A child with Image and Button, one persistent listener if a target is given, a "Text" label if given.</summary>
    public static GameObject Button(string name, GameObject parent, Object target = null, string method = null, object arg = null, string label = null)
    {
        var go = Go(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        if (target != null) OnClick(go, target, method, arg);
        if (label != null) Text("Text", go, label);
        return go;
    }

    public static TMPro.TextMeshProUGUI Text(string name, GameObject parent, string text = "")
    {
        var t = Go(name, parent).AddComponent<TMPro.TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Img(string name, GameObject parent) => Go(name, parent).AddComponent<Image>();

    public static RectTransform Rect(GameObject go) => go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();

    /// <summary>An EventTrigger entry of that type with one persistent listener.</summary>
    public static void Trigger(GameObject go, EventTriggerType type, Object target, string method, object arg = null)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        EngineHost.AddPersistentListener(entry.callback, target, method, arg);
        (go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>()).triggers.Add(entry);
    }

    public static GameObject Off(GameObject go) { go.SetActive(false); return go; }
}
