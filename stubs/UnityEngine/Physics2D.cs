// Stand-in of the Unity engine: 2D physics, plain. Bodies move by velocity and gravity each fixed
// step and stop against solid colliders; every collider is its world-space bounding box; casts and
// overlaps test those boxes; trigger and collision messages are sent when boxes start, stay and
// stop touching.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>
        /// Gravity is fixed at (0, -9.81) here and cannot be read or set from outside. Unity's
        /// Physics2D.gravity is public and settable, with that same default.
        /// </summary>
        internal static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>
        /// Only this four-argument form exists here. The hit it returns carries only the collider
        /// and the point. Unity also offers overloads with a default mask and distance, and its hit
        /// also reports distance, normal and fraction.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = default(RaycastHit2D);
            float bestDistance = float.PositiveInfinity;
            foreach (Collider2D collider in PhysicsWorld.Colliders(layerMask))
            {
                float hitDistance;
                if (PhysicsWorld.RayBox(collider.bounds, origin, dir, distance, out hitDistance) && hitDistance < bestDistance)
                {
                    bestDistance = hitDistance;
                    best = new RaycastHit2D(collider, origin + dir * hitDistance);
                }
            }
            return best;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        /// <summary>A collider in the layers that overlaps the box with corners pointA and pointB.</summary>
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Bounds area = new Bounds();
            area.SetMinMax(new Vector3(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y), 0f), new Vector3(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y), 0f));
            foreach (Collider2D collider in PhysicsWorld.Colliders(layerMask))
            {
                if (PhysicsWorld.Touching(collider.bounds, area, 0f))
                {
                    return collider;
                }
            }
            return null;
        }
    }

    public struct RaycastHit2D
    {
        private readonly Collider2D hitCollider;
        private readonly Vector2 hitPoint;

        internal RaycastHit2D(Collider2D collider, Vector2 point)
        {
            hitCollider = collider;
            hitPoint = point;
        }

        public Collider2D collider
        {
            get { return hitCollider; }
        }

        public Transform transform
        {
            get { return hitCollider == null ? null : hitCollider.transform; }
        }

        public Vector2 point
        {
            get { return hitPoint; }
        }

        /// <summary>True when something was hit.</summary>
        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.hitCollider != null;
        }
    }

    /// <summary>
    /// AddForce here takes no ForceMode2D argument, so every force acts as a continuous force over
    /// one step and impulses can't be applied. Unity accepts a force mode.
    /// </summary>
    public class Rigidbody2D : Component
    {
        internal Vector2 pendingForce;

        static Rigidbody2D()
        {
            PhysicsWorld.Hook();
        }

        public Vector2 velocity { get; set; }

        public float gravityScale { get; set; } = 1f;

        public float mass { get; set; } = 1f;

        /// <summary>A kinematic body moves by its velocity only: no gravity, no forces, never stopped by colliders.</summary>
        public bool isKinematic { get; set; }

        internal Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>A continuous force, applied over the next fixed step.</summary>
        public void AddForce(Vector2 force)
        {
            pendingForce += force;
        }
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Collider2D : Behaviour
    {
        static Collider2D()
        {
            PhysicsWorld.Hook();
        }

        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        /// <summary>The friction and bounce material; kept, not simulated.</summary>
        public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest parent with one.</summary>
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                // This property is internal here. Unity's Collider2D.attachedRigidbody is public.
                for (Transform t = transform; !(t is null); t = t.parentTransform)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The world-space box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2[] corners = LocalCorners();
                Bounds result = new Bounds(transform.TransformPoint(corners[0]), Vector3.zero);
                foreach (Vector2 corner in corners)
                {
                    result.Encapsulate(transform.TransformPoint(corner));
                }
                Vector3 center = result.center;
                center.z = 0f;
                Vector3 size = result.size;
                size.z = 0f;
                return new Bounds(center, size);
            }
        }

        // Points in local space whose box is the shape's box.
        internal virtual Vector2[] LocalCorners()
        {
            return new[] { offset };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2[] LocalCorners()
        {
            Vector2 half = size * 0.5f;
            return new[] { offset - half, offset + half, offset + new Vector2(half.x, -half.y), offset + new Vector2(-half.x, half.y) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Vector2[] LocalCorners()
        {
            return new[] { offset - new Vector2(radius, radius), offset + new Vector2(radius, radius) };
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        /// <summary>
        /// The points are private with no accessor, so they always stay at these two defaults.
        /// Unity's EdgeCollider2D exposes them through a settable points property.
        /// </summary>
        private Vector2[] edgePoints = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        internal override Vector2[] LocalCorners()
        {
            if (edgePoints.Length == 0)
            {
                return base.LocalCorners();
            }
            Vector2[] result = new Vector2[edgePoints.Length];
            for (int i = 0; i < edgePoints.Length; i++)
            {
                result[i] = edgePoints[i] + offset;
            }
            return result;
        }
    }

    /// <summary>
    /// Only the normal is filled here. Unity's ContactPoint2D also gives the contact point and
    /// other data.
    /// </summary>
    public struct ContactPoint2D
    {
        /// <summary>Points from the other collider towards the receiving one.</summary>
        public Vector2 normal { get; internal set; }
    }

    /// <summary>A collision as seen by one side: collider, gameObject, transform are the other side's.</summary>
    public class Collision2D
    {
        /// <summary>
        /// Only collider and contacts are set here. Unity's Collision2D also has otherCollider,
        /// rigidbody and relativeVelocity, which are absent here.
        /// </summary>
        public Collider2D collider { get; internal set; }

        public ContactPoint2D[] contacts { get; internal set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }

        public Transform transform
        {
            get { return collider.transform; }
        }
    }

    /// <summary>The stand-in's simulation, run after each fixed step's FixedUpdate calls.</summary>
    internal static class PhysicsWorld
    {
        private const float Skin = 1e-4f;
        private const float TouchTolerance = 1e-3f;

        private static bool hooked;
        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.AfterFixedUpdate += Step;
            }
        }

        internal static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D collider in EngineHost.LiveComponents<Collider2D>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    result.Add(collider);
                }
            }
            return result;
        }

        internal static bool Touching(Bounds a, Bounds b, float tolerance)
        {
            return a.min.x <= b.max.x + tolerance && a.max.x >= b.min.x - tolerance
                && a.min.y <= b.max.y + tolerance && a.max.y >= b.min.y - tolerance;
        }

        // Slab test; a ray that starts inside the box hits it at distance 0.
        internal static bool RayBox(Bounds box, Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            float near = 0f;
            float far = maxDistance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? box.min.x : box.min.y;
                float hi = axis == 0 ? box.max.x : box.max.y;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider2D> all = EngineHost.LiveComponents<Collider2D>().FindAll(c => c.enabled);
            foreach (Rigidbody2D body in EngineHost.LiveComponents<Rigidbody2D>())
            {
                Vector2 force = body.pendingForce;
                body.pendingForce = Vector2.zero;
                if (body.isKinematic)
                {
                    body.position += body.velocity * dt;
                    continue;
                }
                float mass = body.mass > 0f ? body.mass : 1f;
                body.velocity += (Physics2D.gravity * body.gravityScale + force / mass) * dt;
                List<Collider2D> own = all.FindAll(c => !c.isTrigger && c.attachedRigidbody == body);
                List<Collider2D> solids = all.FindAll(c => !c.isTrigger && c.attachedRigidbody != body);
                PushOut(body, own, solids);
                MoveAxis(body, own, solids, 0, body.velocity.x * dt);
                MoveAxis(body, own, solids, 1, body.velocity.y * dt);
            }
            SendContactMessages(all);
        }

        // A body that overlaps a solid box is moved out the shortest way, as the solver separates them.
        private static void PushOut(Rigidbody2D body, List<Collider2D> own, List<Collider2D> solids)
        {
            foreach (Collider2D mine in own)
            {
                foreach (Collider2D solid in solids)
                {
                    Bounds a = mine.bounds;
                    Bounds b = solid.bounds;
                    float overlapX = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
                    float overlapY = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
                    if (overlapX <= Skin || overlapY <= Skin)
                    {
                        continue;
                    }
                    Vector2 position = body.position;
                    Vector2 velocity = body.velocity;
                    if (overlapX < overlapY)
                    {
                        float side = a.center.x >= b.center.x ? 1f : -1f;
                        position.x += side * overlapX;
                        velocity.x = velocity.x * side < 0f ? 0f : velocity.x;
                    }
                    else
                    {
                        float side = a.center.y >= b.center.y ? 1f : -1f;
                        position.y += side * overlapY;
                        velocity.y = velocity.y * side < 0f ? 0f : velocity.y;
                    }
                    body.position = position;
                    body.velocity = velocity;
                }
            }
        }

        // Moves the body along one axis, stopping at the first solid box ahead of it.
        private static void MoveAxis(Rigidbody2D body, List<Collider2D> own, List<Collider2D> solids, int axis, float delta)
        {
            if (delta == 0f)
            {
                return;
            }
            bool blocked = false;
            foreach (Collider2D mine in own)
            {
                Bounds a = mine.bounds;
                foreach (Collider2D solid in solids)
                {
                    Bounds b = solid.bounds;
                    int other = 1 - axis;
                    if (!(At(a.min, other) < At(b.max, other) - Skin && At(a.max, other) > At(b.min, other) + Skin))
                    {
                        continue;
                    }
                    if (delta > 0f && At(b.min, axis) >= At(a.max, axis) - Skin && At(a.max, axis) + delta > At(b.min, axis))
                    {
                        delta = Mathf.Max(0f, At(b.min, axis) - At(a.max, axis));
                        blocked = true;
                    }
                    else if (delta < 0f && At(b.max, axis) <= At(a.min, axis) + Skin && At(a.min, axis) + delta < At(b.max, axis))
                    {
                        delta = Mathf.Min(0f, At(b.max, axis) - At(a.min, axis));
                        blocked = true;
                    }
                }
            }
            Vector2 position = body.position;
            Vector2 velocity = body.velocity;
            if (axis == 0)
            {
                position.x += delta;
                velocity.x = blocked ? 0f : velocity.x;
            }
            else
            {
                position.y += delta;
                velocity.y = blocked ? 0f : velocity.y;
            }
            body.position = position;
            body.velocity = velocity;
        }

        private static float At(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        // Enter/Stay/Exit for every pair that touches now or touched in the last step.
        private static void SendContactMessages(List<Collider2D> all)
        {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<Collider2D> moving = all.FindAll(c => c.attachedRigidbody != null);
            foreach (Collider2D a in moving)
            {
                Bounds boundsA = a.bounds;
                foreach (Collider2D b in all)
                {
                    if (a == b || (b.attachedRigidbody != null && a.GetInstanceID() > b.GetInstanceID()))
                    {
                        continue;
                    }
                    if (a.attachedRigidbody == b.attachedRigidbody || !Touching(boundsA, b.bounds, TouchTolerance) || !Reports(a, b))
                    {
                        continue;
                    }
                    now.Add(Ordered(a, b));
                }
            }
            List<(Collider2D, Collider2D)> ended = new List<(Collider2D, Collider2D)>();
            foreach ((Collider2D, Collider2D) pair in touching)
            {
                if (!now.Contains(pair))
                {
                    ended.Add(pair);
                }
            }
            List<(Collider2D, Collider2D)> current = new List<(Collider2D, Collider2D)>(now);
            current.Sort((x, y) => x.Item1.GetInstanceID() != y.Item1.GetInstanceID() ? x.Item1.GetInstanceID().CompareTo(y.Item1.GetInstanceID()) : x.Item2.GetInstanceID().CompareTo(y.Item2.GetInstanceID()));
            foreach ((Collider2D, Collider2D) pair in ended)
            {
                touching.Remove(pair);
                Send(pair.Item1, pair.Item2, "Exit");
            }
            foreach ((Collider2D, Collider2D) pair in current)
            {
                bool entered = touching.Add(pair);
                Send(pair.Item1, pair.Item2, entered ? "Enter" : "Stay");
            }
        }

        // Triggers report with any body; solid pairs need a dynamic body on one side.
        private static bool Reports(Collider2D a, Collider2D b)
        {
            if (a.isTrigger || b.isTrigger)
            {
                return true;
            }
            Rigidbody2D bodyA = a.attachedRigidbody;
            Rigidbody2D bodyB = b.attachedRigidbody;
            return (bodyA != null && !bodyA.isKinematic) || (bodyB != null && !bodyB.isKinematic);
        }

        private static (Collider2D, Collider2D) Ordered(Collider2D a, Collider2D b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        private static void Send(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase + "2D", b);
                Deliver(b, "OnTrigger" + phase + "2D", a);
            }
            else
            {
                Deliver(a, "OnCollision" + phase + "2D", MakeCollision(a, b));
                Deliver(b, "OnCollision" + phase + "2D", MakeCollision(b, a));
            }
        }

        private static Collision2D MakeCollision(Collider2D self, Collider2D other)
        {
            Bounds a = self.bounds;
            Bounds b = other.bounds;
            Vector2 lo = new Vector2(Mathf.Max(a.min.x, b.min.x), Mathf.Max(a.min.y, b.min.y));
            Vector2 hi = new Vector2(Mathf.Min(a.max.x, b.max.x), Mathf.Min(a.max.y, b.max.y));
            Vector2 normal = hi.x - lo.x < hi.y - lo.y
                ? new Vector2(a.center.x >= b.center.x ? 1f : -1f, 0f)
                : new Vector2(0f, a.center.y >= b.center.y ? 1f : -1f);
            ContactPoint2D contact = new ContactPoint2D { normal = normal };
            return new Collision2D { collider = other, contacts = new[] { contact } };
        }

        // To the collider's object, and to its body's object when that is another one.
        private static void Deliver(Collider2D receiver, string message, object argument)
        {
            if (!Alive(receiver))
            {
                return;
            }
            receiver.gameObject.DeliverMessage(message, argument);
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject && Alive(receiver))
            {
                body.gameObject.DeliverMessage(message, argument);
            }
        }

        private static bool Alive(Collider2D collider)
        {
            return !collider.isDestroyed && collider.gameObject.activeInHierarchy;
        }
    }
}
