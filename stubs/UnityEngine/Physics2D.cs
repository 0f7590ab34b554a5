// Stand-in for Unity's 2D physics: Rigidbody2D (state kept, velocity moves the body, no gravity or
// collision response), the Physics2D queries on collider shapes, and the contacts the host reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 _velocity;
        [NonSerialized] float _angularVelocity;
        // Unity's rotation is not wrapped to 0..360; this follows the transform's z angle continuously.
        [NonSerialized] float _rotation;
        float _mass = 1f;

        public Rigidbody2D() { Physics2D.Track(this); }

        public Vector2 position
        {
            get { return transform.position; }
            // The transform moves at once in this stub; in Unity, a position written to
            // Rigidbody2D reaches the Transform only after the next physics step.
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>The z angle in degrees.</summary>
        public float rotation
        {
            get
            {
                _rotation += Mathf.DeltaAngle(_rotation, transform.eulerAngles.z);
                return _rotation;
            }
            set
            {
                _rotation = value;
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }
        public float mass { get { return _mass; } set { _mass = Mathf.Max(value, 0.0001f); } }
        /// <summary>
        /// Drag has no setter here, so it stays 0 and the damping step in Step leaves the velocity
        /// unchanged; Unity's Rigidbody2D.drag can be set.
        /// </summary>
        public float drag { get; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic) return;
            Vector2 dv = force / mass;
            _velocity += mode == ForceMode2D.Force ? dv * Time.fixedDeltaTime : dv;
        }

        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (isKinematic) return;
            float dw = torque / Inertia() * Mathf.Rad2Deg;
            _angularVelocity += mode == ForceMode2D.Force ? dw * Time.fixedDeltaTime : dw;
        }

        /// <summary>
        /// The rotational inertia about the body's position, from the shapes of its colliders with the
        /// mass spread by area; a body without colliders counts as a unit disc.
        /// </summary>
        float Inertia()
        {
            var shapes = gameObject.GetComponentsInChildren<Collider2D>(true).Where(c => c.enabled && c.attachedRigidbody == this).Select(c => c.Shape()).Where(s => s != null).ToList();
            float area = shapes.Sum(s => s.Area());
            if (area <= 0f) return mass * 0.5f;
            Vector2 centre = position;
            float inertia = shapes.Sum(s => s.Inertia(mass * s.Area() / area, centre));
            return inertia > 0f ? inertia : mass * 0.5f;
        }

        /// <summary>
        /// Kinematic bodies are left out of Step here, so their velocity never moves them; in Unity
        /// a kinematic Rigidbody2D still moves by its velocity, and only forces and gravity are
        /// ignored.
        /// </summary>
        internal bool Simulated { get { return !destroyed && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy && !isKinematic; } }

        /// <summary>One fixed step: drag damps the velocities (as Box2D does), then they move the body.</summary>
        internal void Step(float dt)
        {
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) _velocity.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) _velocity.y = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) _angularVelocity = 0f;
            _velocity *= 1f / (1f + dt * drag);
            _angularVelocity *= 1f / (1f + dt * angularDrag);
            if (_velocity != Vector2.zero) position += _velocity * dt;
            if (_angularVelocity != 0f) rotation += _angularVelocity * dt;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    /// <summary>What one side of a contact receives; "collider" and "rigidbody" are the other side's.</summary>
    public class Collision2D
    {
        /// <summary>
        /// Only the other side's collider, body, object and transform are given in this stub;
        /// Unity's Collision2D also reports contact points and relative velocity.
        /// </summary>
        internal Collider2D collider;

        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public static class Physics2D
    {
        internal const int AllLayers = -1;
        internal const int DefaultRaycastLayers = ~(1 << 2);

        class Pair
        {
            public Collider2D a, b;
            public bool trigger;
            public bool Has(Collider2D x, Collider2D y) { return (a == (object)x && b == (object)y) || (a == (object)y && b == (object)x); }
            public Collider2D Other(Collider2D x) { return a == (object)x ? b : a; }
        }

        static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
        static readonly List<Collider2D> _colliders = new List<Collider2D>();
        static readonly List<Pair> _touching = new List<Pair>();
        static readonly List<Pair> _ignored = new List<Pair>();

        static Physics2D()
        {
            Player.FixedStepHooks.Add(FixedStep);
            Player.ResetHooks.Add(() => { _bodies.Clear(); _colliders.Clear(); _touching.Clear(); _ignored.Clear(); });
        }

        internal static void Track(Rigidbody2D body) { _bodies.Add(body); }
        internal static void Track(Collider2D collider) { _colliders.Add(collider); }

        internal static IEnumerable<Collider2D> Colliders()
        {
            _colliders.RemoveAll(c => c.destroyed);
            return _colliders.ToArray();
        }

        static bool InLayers(Collider2D c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders().Where(c => c.Live && InLayers(c, layerMask))
                .Where(c => { var s = c.Shape(); return s != null && s.OverlapsCircle(point, radius); })
                .ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return best;
            float nearest = distance;
            foreach (Collider2D c in Colliders())
            {
                if (!c.Live || !InLayers(c, layerMask)) continue;
                var s = c.Shape();
                float t;
                // A ray that starts inside a collider hits it at distance 0, as with Unity's default queriesStartInColliders.
                if (s == null || !s.Raycast(origin, dir, out t) || t > nearest) continue;
                if (best.collider != null && t == nearest) continue;
                nearest = t;
                best = new RaycastHit2D { collider = c, point = origin + dir * t, distance = t };
            }
            return best;
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { IgnoreCollision(collider1, collider2, true); }
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) throw new ArgumentException("IgnoreCollision needs two colliders.");
            _ignored.RemoveAll(p => p.Has(collider1, collider2));
            if (!ignore) return;
            _ignored.Add(new Pair { a = collider1, b = collider2 });
            EndContact(collider1, collider2);
        }

        // ---- Contacts reported by the host ----

        /// <summary>Starts a contact and sends the enter messages; false when nothing was sent.</summary>
        internal static bool BeginContact(Collider2D a, Collider2D b)
        {
            if (a == null || b == null) throw new ArgumentException("A contact needs two live colliders.");
            EndStale();
            if (a == (object)b || !a.Live || !b.Live) return false;
            if (_ignored.Any(p => p.Has(a, b)) || _touching.Any(p => p.Has(a, b))) return false;
            Rigidbody2D ra = a.attachedRigidbody;
            if (ra != null && ra == b.attachedRigidbody) return false;
            var pair = new Pair { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
            _touching.Add(pair);
            Notify(pair, pair.trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
            return true;
        }

        /// <summary>Ends a contact and sends the exit messages; false when the two were not touching.</summary>
        internal static bool EndContact(Collider2D a, Collider2D b)
        {
            Pair pair = _touching.FirstOrDefault(p => p.Has(a, b));
            if (pair == null) return false;
            _touching.Remove(pair);
            Notify(pair, pair.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            return true;
        }

        internal static IEnumerable<Collider2D> TouchingOf(Collider2D c)
        {
            return _touching.Where(p => (p.a == (object)c || p.b == (object)c) && p.a.Live && p.b.Live).Select(p => p.Other(c));
        }

        /// <summary>Contacts of destroyed, disabled or inactive colliders end; the sides still active get the exit message.</summary>
        static void EndStale()
        {
            foreach (Pair p in _touching.Where(p => !p.a.Live || !p.b.Live).ToArray())
            {
                _touching.Remove(p);
                Notify(p, p.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
        }

        static void Notify(Pair p, string message)
        {
            Send(p.a, message, p.trigger ? (object)p.b : new Collision2D { collider = p.b });
            Send(p.b, message, p.trigger ? (object)p.a : new Collision2D { collider = p.a });
        }

        /// <summary>Sends to the collider's object and, if different, its rigidbody's object, to disabled scripts too, as Unity does.</summary>
        static void Send(Collider2D self, string message, object arg)
        {
            if (self.destroyed || self.gameObject == null) return;
            Rigidbody2D body = self.attachedRigidbody;
            foreach (GameObject go in new[] { self.gameObject, body == null ? null : body.gameObject }.Distinct())
            {
                if (go == null || go.destroyed || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed) Player.Call(mb, message, arg);
            }
        }

        static void FixedStep()
        {
            _bodies.RemoveAll(b => b.destroyed);
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in _bodies.ToArray())
                if (body.Simulated) body.Step(dt);
            EndStale();
            // Only trigger pairs get a stay message each fixed step; this stub never sends
            // OnCollisionStay2D, which Unity sends for touching non-trigger colliders.
            foreach (Pair p in _touching.Where(p => p.trigger).ToArray())
            {
                if (!_touching.Contains(p) || !p.a.Live || !p.b.Live) continue;
                Send(p.a, "OnTriggerStay2D", p.b);
                Send(p.b, "OnTriggerStay2D", p.a);
            }
        }
    }
}
