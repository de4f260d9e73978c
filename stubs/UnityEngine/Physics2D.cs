// Stand-in for the Unity engine: 2D trigger colliders and the per-frame overlap pass that sends OnTriggerEnter2D/Exit2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal Vector2 center => transform.position;
        public bool OverlapPoint(Vector2 point) => Physics2D.Gap(this, point) <= 0;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Boxes stay axis-aligned here whatever the object's rotation, while Unity turns a
        /// BoxCollider2D with its transform.
        /// </summary>
        internal Vector2 half => new Vector2(Math.Abs(size.x * transform.lossyScale.x), Math.Abs(size.y * transform.lossyScale.y)) * 0.5f;
    }

    static class Physics2D
    {
        internal static readonly Dictionary<(int, int), (Collider2D a, Collider2D b)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        internal static float Gap(Collider2D c, Vector2 point)
        {
            var d = point - c.center;
            if (c is CircleCollider2D circle) return MathF.Sqrt(d.x * d.x + d.y * d.y) - circle.worldRadius;
            var h = ((BoxCollider2D)c).half;
            float dx = Math.Max(Math.Abs(d.x) - h.x, 0), dy = Math.Max(Math.Abs(d.y) - h.y, 0);
            return MathF.Sqrt(dx * dx + dy * dy);
        }

        static bool Touch(Collider2D a, Collider2D b)
        {
            if (b is CircleCollider2D circle) return Gap(a, b.center) < circle.worldRadius;
            if (a is CircleCollider2D) return Touch(b, a);
            Vector2 d = a.center - b.center, ha = ((BoxCollider2D)a).half, hb = ((BoxCollider2D)b).half;
            return Math.Abs(d.x) < ha.x + hb.x && Math.Abs(d.y) < ha.y + hb.y;
        }

        /// <summary>
        /// Pairs every enabled collider on different objects, with no isTrigger or Rigidbody2D
        /// check; Unity sends trigger messages only if one of the pair is a trigger and one has a
        /// Rigidbody2D.
        /// </summary>
        internal static void Step()
        {
            var live = Engine.components.OfType<Collider2D>().Where(c => !c.destroyed && c.on && c.gameObject.activeInHierarchy).ToArray();
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if (!ReferenceEquals(live[i].gameObject, live[j].gameObject) && Touch(live[i], live[j]))
                        now[(live[i].id, live[j].id)] = (live[i], live[j]);
            foreach (var p in now) if (!contacts.ContainsKey(p.Key)) Tell(p.Value, "OnTriggerEnter2D");
            foreach (var p in contacts) if (!now.ContainsKey(p.Key)) Tell(p.Value, "OnTriggerExit2D");
            contacts.Clear();
            foreach (var p in now) contacts[p.Key] = p.Value;
        }

        static void Tell((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                if (!self.destroyed)
                    foreach (var b in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        if (!b.destroyed) Engine.Send(b, message, other);
        }
    }
}
