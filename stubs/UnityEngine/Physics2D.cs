// Stand-in for Unity's 2D physics, with no solver: rigidbodies move by their velocity or to a
// MovePosition target, colliders overlap in world space, and new overlaps send OnTriggerEnter2D /
// OnCollisionEnter2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Nothing here changes velocity: there is no gravity, drag or collision response, unlike a
        /// dynamic body in Unity.
        /// </summary>
        public Vector2 velocity;
        public bool simulated = true;
        public bool isKinematic;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        internal Vector2? moveTarget;

        /// <summary>The next physics step puts the body there, in place of its velocity's move.</summary>
        public void MovePosition(Vector2 target) { moveTarget = target; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }
        internal float Angle { get { return transform.rotation.eulerAngles.z * Mathf.PI / 180f; } }
        internal virtual bool Overlaps(Vector2 point, float radius) { return false; }
        internal virtual bool Overlaps(Collider2D other) { return false; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }

        internal override bool Overlaps(Vector2 point, float r)
        {
            return (WorldCenter - point).magnitude <= WorldRadius + r;
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D) return other.Overlaps(WorldCenter, WorldRadius);
            return other.Overlaps(this);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 HalfExtents
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f); }
        }

        Vector2 AxisX { get { return new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle)); } }
        Vector2 AxisY { get { return new Vector2(-(float)Math.Sin(Angle), (float)Math.Cos(Angle)); } }

        internal override bool Overlaps(Vector2 point, float r)
        {
            Vector2 d = point - WorldCenter;
            Vector2 h = HalfExtents;
            float lx = Mathf.Clamp(Vector2.Dot(d, AxisX), -h.x, h.x);
            float ly = Mathf.Clamp(Vector2.Dot(d, AxisY), -h.y, h.y);
            Vector2 closest = WorldCenter + AxisX * lx + AxisY * ly;
            return (closest - point).magnitude <= r;
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D) return Overlaps(other.WorldCenter, ((CircleCollider2D)other).WorldRadius);
            BoxCollider2D box = other as BoxCollider2D;
            if (box == null) return false;
            foreach (Vector2 axis in new[] { AxisX, AxisY, box.AxisX, box.AxisY })
            {
                if (Project(axis) + box.Project(axis) < Math.Abs(Vector2.Dot(box.WorldCenter - WorldCenter, axis))) return false;
            }
            return true;
        }

        float Project(Vector2 axis)
        {
            Vector2 h = HalfExtents;
            return h.x * Math.Abs(Vector2.Dot(AxisX, axis)) + h.y * Math.Abs(Vector2.Dot(AxisY, axis));
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Clear() { touching.Clear(); }

        static List<Collider2D> ActiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider2D && ((Collider2D)c).enabled) list.Add((Collider2D)c);
                }
            }
            return list;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(point, radius)) return c;
            }
            return null;
        }

        /// <summary>One physics step: moves rigidbodies, then reports the overlaps that began.</summary>
        internal static void Simulate(float deltaTime)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
                if (rb == null) continue;
                Vector2? moveTarget = rb.moveTarget;
                rb.moveTarget = null;
                if (!go.activeInHierarchy || !rb.simulated) continue;
                if (moveTarget.HasValue) rb.position = moveTarget.Value;
                else if (!rb.isKinematic && rb.velocity != Vector2.zero) rb.position = rb.position + rb.velocity * deltaTime;
            }

            List<Collider2D> colliders = ActiveColliders();
            Rigidbody2D[] bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                if (bodies[i] != null && !bodies[i].simulated) bodies[i] = null;
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> began = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && bodies[i] == bodies[j]) continue;
                    if (!colliders[i].Overlaps(colliders[j])) continue;
                    (Collider2D, Collider2D) pair = (colliders[i], colliders[j]);
                    now.Add(pair);
                    if (!touching.Contains(pair)) began.Add(pair);
                }
            }
            touching.Clear();
            touching.UnionWith(now);

            // Only the start of an overlap is reported here; OnTriggerStay2D, OnTriggerExit2D and
            // the collision stay and exit messages are never sent, unlike Unity.
            foreach ((Collider2D a, Collider2D b) in began)
            {
                if (!a.isActiveAndEnabled || !b.isActiveAndEnabled) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                    if (b.isActiveAndEnabled) Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendCollision(a, b);
                    SendCollision(b, a);
                }
            }
        }

        static void SendCollision(Collider2D self, Collider2D other)
        {
            Vector2 normal = (self.WorldCenter - other.WorldCenter).normalized;
            Collision2D collision = new Collision2D
            {
                collider = other,
                contacts = new[] { new ContactPoint2D { normal = normal } }
            };
            Engine.Send(self.gameObject, "OnCollisionEnter2D", collision);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.Send(rb.gameObject, "OnCollisionEnter2D", collision);
        }
    }
}
