// Stand-in of the Unity engine: Component and Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField.transform;
        public override string name { get => gameObjectField.name; set => gameObjectField.name = value; }
        public string tag { get => gameObjectField.tag; set => gameObjectField.tag = value; }
        /// <summary>
        /// Any string compares here; Unity reports an error when the tag is not defined in the
        /// project.
        /// </summary>
        public bool CompareTag(string tag) => gameObjectField.tag == tag;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectField.GetComponent(type);
        public T[] GetComponents<T>() => gameObjectField.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>();

        // Per-frame work of engine components (after Update and coroutines), on live active objects only.
        protected internal virtual void EngineFrame() { }
        // Called when the component is destroyed.
        protected internal virtual void EngineDestroyed() { }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && !mb.held && gameObjectField != null && gameObjectField.IsLive)
                {
                    if (value) EngineHost.Wake(mb);
                    else EngineHost.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled => enabledField && gameObjectField.activeInHierarchy;
    }
}
