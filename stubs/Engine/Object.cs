// Stand-in of the Unity engine: Object (null semantics, Destroy, Instantiate with hierarchy cloning, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] readonly int id;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        public Object()
        {
            // Instance ids here count up from 1 for every object, unlike Unity, which gives
            // objects created at runtime negative instance ids.
            id = ++nextId;
            EngineHost.objects.Add(this);
        }

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => id;

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => (other == null || other is Object) && this == (other as Object);
        public override int GetHashCode() => id;

        // A destroyed object compares equal to null and converts to false.
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        // Destroyed at the end of the frame, or after t seconds of scaled time.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Alive(obj)) return;
            EngineHost.destroyQueue.Add((obj, t > 0 ? EngineHost.time + t : -1));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T t in FindAll(typeof(T))) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (T t in FindAll(typeof(T))) list.Add(t);
            return list.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindAll(type)) return o;
            return null;
        }

        static IEnumerable FindAll(Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return EngineHost.LiveComponents(type);
            var found = new List<Object>();
            foreach (Object o in EngineHost.objects)
            {
                if (o.destroyed || !type.IsInstanceOfType(o)) continue;
                if (o is GameObject g && (!g.activeInHierarchy || g.IsAsset)) continue;
                found.Add(o);
            }
            return found;
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Clone(original, null, 0, default);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, 1, default);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Clone(original, parent, instantiateInWorldSpace ? 2 : 1, default);
        /// <summary>
        /// The rotation argument is dropped because transforms in this stub have no rotation,
        /// unlike Unity, which applies it to the clone.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, 3, position);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Clone(original, parent, 3, position);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, 0, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, 1, default);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Clone(original, parent, instantiateInWorldSpace ? 2 : 1, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, 3, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, 3, position);

        // mode: 0 original's place, 1 local values under parent, 2 world values under parent, 3 at position.
        static Object Clone(Object original, Transform parent, int mode, Vector3 position)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CloneTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map, 0);
            root.name = src.name + "(Clone)";
            Transform st = src.transform, rt = root.transform;
            if (parent != null) rt.Link(parent);
            if (mode == 0) rt.position = st.position;
            else if (mode == 2) { rt.position = st.position; rt.localScale = Transform.Div(st.lossyScale, parent.lossyScale); }
            else if (mode == 3) rt.position = position;
            if (!EngineHost.holding && root.activeInHierarchy && !root.IsAsset) EngineHost.ActivateTree(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.activeSelfField = src.activeSelfField;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponentRaw(c.GetType());
            foreach (Transform child in src.transform.children)
                CloneTree(child.gameObject, map).transform.Link(go.transform);
            return go;
        }

        // Unity's serialization rules: script classes keep public and [SerializeField] fields; the stand-in's own
        // classes keep every field not marked [NonSerialized]. The engine's bookkeeping bases are skipped.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)) continue;
                if (t == typeof(Behaviour)) { ((Behaviour)dst).enabledField = ((Behaviour)src).enabledField; continue; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    if (TryCopy(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
                }
            }
        }

        internal static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) return false;
            if (IsStub(f.DeclaringType)) return true;
            if (f.IsInitOnly || f.FieldType.IsInterface) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool IsUserType(Type t) =>
            IsStub(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));

        static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (value == null || value is string) return true;
            if (value is Delegate) return false;
            if (value is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is decimal) return true;
            if (depth > 10) return false;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(et)) return false;
                var a = (Array)value;
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCopy(a.GetValue(i), map, depth + 1, out object e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return false;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)value)
                    nl.Add(TryCopy(e, map, depth + 1, out object ce) ? ce : null);
                result = nl;
                return true;
            }
            if (!IsUserType(t)) return false;
            if (t.IsValueType && IsStub(t)) return true; // vectors, colours: plain values
            object copy = NewInstance(t);
            CopyFields(value, copy, map, depth + 1);
            result = copy;
            return true;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
