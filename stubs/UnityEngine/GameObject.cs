// Stand-in for the Unity engine: GameObject, Component, Behaviour and Transform (the scene hierarchy).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, keep;
        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = (Transform)AddComponent(typeof(Transform));
            foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.up == null || transform.up.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }

        /// <summary>
        /// Any string compares here, while Unity raises an error when the tag is not defined in the
        /// project's tags.
        /// </summary>
        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            foreach (var f in Engine.SerializedFields(type))
                if (f.GetValue(c) == null)
                {
                    var ft = f.FieldType;
                    if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
            if (c is Behaviour b) Engine.Sync(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(found, includeInactive);
        }

        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => !o.destroyed && o.tag == tag && o.activeInHierarchy);

        internal void MarkPending()
        {
            pending = true;
            foreach (var child in transform.children) child.gameObject.MarkPending();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                Engine.Sync(this);
            }
        }
    }

    public sealed class Transform : Component
    {
        internal Vector3 local, scale = Vector3.one, euler;
        internal Transform up;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 localEulerAngles { get => euler; set => euler = value; }
        public Vector3 lossyScale => up == null ? scale : Vector3.Scale(up.lossyScale, scale);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // The world position scales the parent's offsets but applies no rotation, so
            // localEulerAngles never moves a child here, unlike Unity.
            get => up == null ? local : up.position + Vector3.Scale(up.lossyScale, local);
            set => local = up == null ? value : Divide(value - up.position, up.lossyScale);
        }

        public Transform parent
        {
            get => up;
            set
            {
                if (ReferenceEquals(value, up)) return;
                Vector3 worldPosition = position, worldScale = lossyScale;
                up?.children.RemoveAll(c => ReferenceEquals(c, this));
                up = value;
                up?.children.Add(this);
                position = worldPosition;
                scale = up == null ? worldScale : Divide(worldScale, up.lossyScale);
                Engine.Refresh(gameObject);
            }
        }

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
