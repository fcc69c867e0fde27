// Stand-in of the Unity engine: GameObject (components, activation, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool keepOnLoad;   // DontDestroyOnLoad
        [NonSerialized] internal bool isAssetRoot;  // EngineHost.Prefab
        [NonSerialized] Transform transformField;

        public int layer;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            EngineHost.gameObjects.Add(this);
            transformField = (Transform)AddComponentRaw(rect ? typeof(RectTransform) : typeof(Transform));
        }

        public Transform transform => transformField;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformField; t != null; t = t.parentField)
                    if (!t.gameObject.activeSelfField) return false;
                return true;
            }
        }
        // Under an EngineHost.Prefab root: no messages, not found, no frame work.
        internal bool IsAsset => transformField.root.gameObject.isAssetRoot;
        internal bool IsLive => !destroyed && activeInHierarchy && !IsAsset;

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (activeSelfField == value) return;
            bool was = IsLive;
            activeSelfField = value;
            bool now = IsLive;
            if (was && !now) EngineHost.DeactivateTree(this);
            else if (!was && now) EngineHost.ActivateTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(transformField is RectTransform))
                return transformField = RectTransform.Replace(transformField);
            if (typeof(Transform).IsAssignableFrom(componentType)) return null;
            Component c = AddComponentRaw(componentType);
            if (c is MonoBehaviour mb && !mb.held && IsLive) EngineHost.Wake(mb);
            return c;
        }

        // Attaches a new component without messages (held back while a scene builder runs).
        internal Component AddComponentRaw(Type type)
        {
            // Attributes on the type such as RequireComponent are not read here, whereas Unity
            // adds the required components along with it.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            EngineHost.components.Add(c);
            if (c is MonoBehaviour mb && EngineHost.holding) { mb.held = true; EngineHost.held.Add(mb); }
            return c;
        }

        internal void ReplaceTransform(Transform old, Transform now)
        {
            components[components.IndexOf(old)] = now;
            transformField = now;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (Component c in components) if (c is T t) return t;
            foreach (Transform child in transformField.children)
            {
                T t = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (t != null) return t;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in transformField.children) child.gameObject.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            if (!activeInHierarchy) return default;
            for (Transform t = transformField; t != null; t = t.parentField)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Active objects only; "A/B/C" is a path from a root.
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in EngineHost.gameObjects)
            {
                if (!g.IsLive) continue;
                if (parts.Length == 1) { if (g.name == name) return g; continue; }
                if (g.transform.parentField != null || g.name != parts[0]) continue;
                GameObject found = FindPath(g, parts, 1);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindPath(GameObject at, string[] parts, int i)
        {
            if (i == parts.Length) return at;
            foreach (Transform child in at.transform.children)
            {
                if (child.gameObject.destroyed || !child.gameObject.activeSelfField || child.gameObject.name != parts[i]) continue;
                GameObject found = FindPath(child.gameObject, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }
    }
}
