// Stand-in for the Unity engine (UnityEngine): Transform (parent and ordered children, '/' paths,
// positions). position = parent position + localPosition: no rotation or scale maths.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform up;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        /// <summary>Null for a root object (and for a prefab). Setting it keeps the world position.</summary>
        public Transform parent
        {
            get => up is null || ReferenceEquals(up.go, Engine.holder) ? null : up;
            set
            {
                if (value is not null && value.destroyed) value = null;
                for (var t = value; t is not null; t = t.up) if (t == this) return;
                if (ReferenceEquals(up, value)) return;
                var world = position;
                if (up is null) Engine.roots.Remove(go); else up.children.Remove(this);
                up = value;
                if (value is null) Engine.roots.Add(go); else value.children.Add(this);
                localPosition = value is null ? world : world - value.position;
                Engine.Refresh(go);
            }
        }

        public Transform root { get { var t = this; while (t.parent is not null) t = t.parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>A '/' path below this transform; inactive children too; null when missing.</summary>
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.FirstOrDefault(c => c.go.name == part);
                if (t is null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);

        public void SetSiblingIndex(int index)
        {
            if (up is null) Move(Engine.roots, go, index); else Move(up.children, this, index);
        }

        static void Move<T>(List<T> list, T item, int index)
        {
            list.Remove(item);
            list.Insert(Mathf.Clamp(index, 0, list.Count), item);
        }

        public Vector3 position
        {
            get => up is null ? localPosition : up.position + localPosition;
            set => localPosition = up is null ? value : value - up.position;
        }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>The direct children, in sibling order.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
