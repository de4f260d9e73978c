// Stand-in for the Unity engine: Object (null-like when destroyed, Instantiate, Destroy, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal readonly int id = ++Engine.lastId;
        internal bool destroyed, pending;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object
            => Instantiate(original, (original as GameObject ?? ((Component)(Object)original).gameObject).transform.position, Quaternion.identity);

        /// <summary>
        /// The rotation argument is ignored in this stub: the clone keeps the source's angles from
        /// CloneTree, while Unity gives the clone the rotation passed in.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Engine.hold++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, null, map);
                clone.name = source.name + "(Clone)";
                clone.transform.local = position;
                foreach (var pair in map)
                    if (pair.Key is Behaviour b) ((Behaviour)pair.Value).on = b.on;
                foreach (var pair in map)
                    if (pair.Key is Component c && c is not Transform)
                        foreach (var f in Engine.SerializedFields(c.GetType()))
                            f.SetValue(pair.Value, Remap(f.GetValue(c), map));
            }
            finally { Engine.hold--; }
            Engine.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag, self = source.self };
            var t = clone.transform;
            map[source] = clone;
            map[source.transform] = t;
            t.local = source.transform.local;
            t.scale = source.transform.scale;
            t.euler = source.transform.euler;
            if (parent != null) { t.up = parent; parent.children.Add(t); }
            foreach (var c in source.components)
                if (c is not Transform) map[c] = clone.AddComponent(c.GetType());
            foreach (var child in source.transform.children) CloneTree(child.gameObject, t, map);
            return clone;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (value is Array a && a.Rank == 1)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            if (Dead(obj) || obj is Transform or not (GameObject or Component)) return;
            if (obj is GameObject g) g.MarkPending(); else obj.pending = true;
            Engine.doomed.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Component
            => Engine.components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToArray();

        /// <summary>
        /// This stub keeps the root of the target's hierarchy even when given a child; Unity keeps
        /// only root objects and warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var t = (target as GameObject ?? ((Component)target).gameObject).transform;
            while (t.up != null) t = t.up;
            t.gameObject.keep = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
