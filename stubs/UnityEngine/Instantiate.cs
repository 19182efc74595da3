// Stand-in for the Unity engine (UnityEngine): Object.Instantiate. Clones a GameObject's hierarchy
// and components; each component's fields are copied, and references into the copied hierarchy are
// pointed at the copies (also inside arrays, List<T> and [Serializable] classes of the game).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var asset = original.ShallowCopy();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var root = CopyTree(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields)) f.SetValue(to, Remap(f.GetValue(from), map));
                if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
            }
            foreach (var (_, to) in pairs) if (to is MonoBehaviour mb) Engine.Sync(mb);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, parent) { tag = source.tag, layer = source.layer, active = source.active };
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            map[source] = copy;
            map[from] = to;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.go = copy;
                copy.components.Add(made);
                Engine.Register(made);
                map[c] = made;
                pairs.Add((c, made));
            }
            foreach (var child in from.children.ToArray()) CopyTree(child.go, to, map, pairs);
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is null) return null;
            if (value is Object o) return map.TryGetValue(o, out var inside) ? inside : o;
            var type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate) return value;
            if (map.TryGetValue(value, out var done)) return done;
            if (value is Array array && array.Rank == 1)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in (IList)value) copy.Add(Remap(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                // A [Serializable] object that is reached through two fields is copied once and
                // stays shared in the clone, whereas Unity's serializer writes such an object
                // inline for each field, so the clone gets separate copies.
                map[value] = copy;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields)) f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }
}
