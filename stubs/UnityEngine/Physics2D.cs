// Stand-in for the Unity engine, not Unity's code: a small axis-aligned 2D physics, bodies and box colliders,
// with gravity, solid contacts, triggers, their enter/exit messages and a raycast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal float Lo(int axis)
        {
            return transform.position[axis] + offset[axis] - size[axis] / 2;
        }

        internal float Hi(int axis)
        {
            return transform.position[axis] + offset[axis] + size[axis] / 2;
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        const float Skin = 1e-4f;
        internal static HashSet<Tuple<BoxCollider2D, BoxCollider2D, bool>> contacts = new HashSet<Tuple<BoxCollider2D, BoxCollider2D, bool>>();

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            for (int axis = 0; axis < 2; axis++)
            {
                if (a.Hi(axis) - b.Lo(axis) <= Skin || b.Hi(axis) - a.Lo(axis) <= Skin) return false;
            }
            return true;
        }

        // Moves each body one axis at a time and pushes it out of the solid colliders it meets.
        internal static void Step(float dt)
        {
            List<BoxCollider2D> all = Engine.Live<BoxCollider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<Tuple<BoxCollider2D, BoxCollider2D, bool>>();
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
            {
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                // Gravity is fixed at -9.81 here; Unity takes it from Physics2D.gravity, which can
                // be changed.
                body.velocity.y += -9.81f * body.gravityScale * dt;
                for (int axis = 0; axis < 2; axis++)
                {
                    body.transform.position[axis] += body.velocity[axis] * dt;
                    if (own == null || own.isTrigger) continue;
                    List<BoxCollider2D> hits = all.Where(c => c != own && !c.isTrigger && Overlap(own, c)).ToList();
                    if (hits.Count == 0) continue;
                    bool forward = body.velocity[axis] > 0 || (body.velocity[axis] == 0 && own.Lo(axis) < hits[0].Lo(axis));
                    body.transform.position[axis] += forward
                        ? hits.Min(c => c.Lo(axis)) - own.Hi(axis)
                        : hits.Max(c => c.Hi(axis)) - own.Lo(axis);
                    body.velocity[axis] = 0;
                    foreach (BoxCollider2D c in hits) now.Add(Tuple.Create(own, c, false));
                }
                if (own == null) continue;
                foreach (BoxCollider2D c in all)
                {
                    if (c != own && (c.isTrigger || own.isTrigger) && Overlap(own, c)) now.Add(Tuple.Create(own, c, true));
                }
            }
            foreach (var k in now.Except(contacts).ToList()) Tell(k, "Enter");
            foreach (var k in contacts.Except(now).ToList())
            {
                // No exit message is sent here when either collider is destroyed.
                if (!k.Item1.destroyed && !k.Item2.destroyed) Tell(k, "Exit");
            }
            contacts = now;
        }

        static void Tell(Tuple<BoxCollider2D, BoxCollider2D, bool> contact, string phase)
        {
            foreach (var pair in new[] { Tuple.Create(contact.Item1, contact.Item2), Tuple.Create(contact.Item2, contact.Item1) })
            {
                foreach (MonoBehaviour script in pair.Item1.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (contact.Item3) Engine.Send(script, "OnTrigger" + phase + "2D", pair.Item2);
                    else Engine.Send(script, "OnCollision" + phase + "2D", new Collision2D { gameObject = pair.Item2.gameObject });
                }
            }
        }

        // The nearest solid collider along the ray, one that holds the origin included.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            // Triggers are skipped here, whereas Unity's raycasts hit triggers by default; the hit
            // also carries only the collider, with no point or distance.
            foreach (BoxCollider2D c in Engine.Live<BoxCollider2D>().Where(c => c.enabled && !c.isTrigger))
            {
                float near = 0, far = distance;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (Math.Abs(direction[axis]) < 1e-6f)
                    {
                        if (origin[axis] < c.Lo(axis) || origin[axis] > c.Hi(axis)) far = -1;
                        continue;
                    }
                    float t1 = (c.Lo(axis) - origin[axis]) / direction[axis];
                    float t2 = (c.Hi(axis) - origin[axis]) / direction[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < best)
                {
                    best = near;
                    hit.collider = c;
                }
            }
            return hit;
        }
    }
}
