// Stand-in of the Unity engine: Transform and RectTransform (position and scale; no rotation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        Vector3 localScaleField = Vector3.one;

        public Vector3 localPosition { get => localPositionField; set => localPositionField = value; }
        public Vector3 localScale { get => localScaleField; set => localScaleField = value; }

        public Vector3 position
        {
            get => parentField == null ? localPositionField : parentField.position + Mul(parentField.lossyScale, localPositionField);
            set => localPositionField = parentField == null ? value : Div(value - parentField.position, parentField.lossyScale);
        }

        public Vector3 lossyScale => parentField == null ? localScaleField : Mul(parentField.lossyScale, localScaleField);

        /// <summary>
        /// Reads always give identity and writes are dropped here, unlike Unity, which stores the
        /// rotation and applies it to position and direction.
        /// </summary>
        public Quaternion rotation { get => Quaternion.identity; set { } }
        public Quaternion localRotation { get => Quaternion.identity; set { } }
        public Vector3 right => Vector3.right;

        public Transform parent { get => parentField; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
        /// unlike Unity, which throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        // Keeps the world position and scale by default, as Unity does.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (Transform t = parent; t != null; t = t.parentField) if (t == (object)this) return;
            bool was = gameObject.IsLive;
            Vector3 pos = position, scale = lossyScale;
            Link(parent);
            if (worldPositionStays)
            {
                localScaleField = parent == null ? scale : Div(scale, parent.lossyScale);
                position = pos;
            }
            bool now = gameObject.IsLive;
            if (was && !now) EngineHost.DeactivateTree(gameObject);
            else if (!was && now) EngineHost.ActivateTree(gameObject);
        }

        // Re-parents without messages and without keeping the world position.
        internal void Link(Transform parent)
        {
            parentField?.children.Remove(this);
            parentField = parent;
            parent?.children.Add(this);
        }

        public void Translate(Vector3 translation) => position += translation;
        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);

        internal static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        // Anchors sit at the parent's pivot: the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The rect is always centred on the local origin, as if the pivot were at the middle,
        /// unlike Unity, whose rect starts at minus the pivot times the size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        // AddComponent<RectTransform>() swaps a plain Transform for a RectTransform.
        internal static RectTransform Replace(Transform old)
        {
            GameObject go = old.gameObject;
            var rt = new RectTransform { gameObjectField = go };
            rt.localPosition = old.localPosition;
            rt.localScale = old.localScale;
            Transform parent = old.parentField;
            if (parent != null) parent.children[parent.children.IndexOf(old)] = rt;
            rt.parentField = parent;
            foreach (Transform child in old.children) { child.parentField = rt; rt.children.Add(child); }
            old.children.Clear();
            go.ReplaceTransform(old, rt);
            EngineHost.components.Add(rt);
            old.destroyed = true;
            return rt;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}
