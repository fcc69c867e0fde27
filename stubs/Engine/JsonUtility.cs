// Stand-in of the Unity engine: JsonUtility.FromJsonOverwrite (System.Text.Json underneath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Fills public and [SerializeField] fields present in the JSON; a Unity object field takes an object's name.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using JsonDocument doc = JsonDocument.Parse(json, options);
            // A JSON root that is not an object fills nothing and raises no error in this stub,
            // unlike Unity's JsonUtility, which throws an ArgumentException saying the JSON must
            // represent an object type.
            Fill(doc.RootElement, objectToOverwrite);
        }

        static void Fill(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            for (Type t = target.GetType(); t != null && t != typeof(object) && !(Object.IsStub(t) && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
                }
            }
        }

        static object Read(JsonElement v, Type t, object existing)
        {
            if (typeof(Object).IsAssignableFrom(t))
                return v.ValueKind == JsonValueKind.String ? Resolve(v.GetString(), t) : null;
            if (t == typeof(string))
                return v.ValueKind == JsonValueKind.Null ? null : v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum)
                return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt64()) : Enum.Parse(t, v.GetString(), true);
            if (t == typeof(bool))
                return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsPrimitive)
                return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(LayerMask) && v.ValueKind == JsonValueKind.Number)
                return (LayerMask)v.GetInt32();
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                var a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Read(item, et, null), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Read(item, et, null));
                return list;
            }
            object target = existing ?? Object.NewInstance(t);
            Fill(v, target);
            return target;
        }

        // The live object of that type and name (prefabs first for GameObjects and components), else a blank placeholder.
        static Object Resolve(string name, Type t)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                for (int pass = 0; pass < 2; pass++)
                    foreach (GameObject g in EngineHost.gameObjects)
                    {
                        if (g.destroyed || g.name != name || (pass == 0) != g.isAssetRoot) continue;
                        if (t == typeof(GameObject)) return g;
                        Component c = g.GetComponent(t);
                        if (c != null) return c;
                    }
                if (t.IsAbstract) return null;
                GameObject blank = EngineHost.Prefab(name);
                return t == typeof(GameObject) ? blank : blank.AddComponent(t);
            }
            foreach (Object o in EngineHost.objects)
                if (!o.destroyed && t.IsInstanceOfType(o) && o.name == name) return o;
            if (t.IsAbstract) return null;
            var placeholder = (Object)Object.NewInstance(t);
            placeholder.name = name;
            return placeholder;
        }
    }
}
