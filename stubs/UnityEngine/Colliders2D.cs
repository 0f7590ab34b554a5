// Stand-in for Unity's 2D colliders: they hold their shape and answer the Physics2D queries and the
// touching state from the contacts the host reports; nothing collides by itself.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Collider2D() { Physics2D.Track(this); }

        /// <summary>Touching any collider on the given layers, from the contacts reported so far.</summary>
        public bool IsTouchingLayers() { return IsTouchingLayers(Physics2D.AllLayers); }
        public bool IsTouchingLayers(int layerMask)
        {
            return Physics2D.TouchingOf(this).Any(c => (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent, active or not.</summary>
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = (Rigidbody2D)t.gameObject.Live().FirstOrDefault(c => c is Rigidbody2D);
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal bool Live { get { return !destroyed && enabled && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy; } }

        /// <summary>The collider's outline in world space, or null when it has none.</summary>
        internal virtual Shape2D Shape() { return null; }

        internal Vector2 World(Vector2 local) { return transform.TransformPoint(new Vector3(local.x + offset.x, local.y + offset.y, 0f)); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D Shape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape2D.Circle(World(Vector2.zero), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape2D Shape()
        {
            float x = size.x / 2f, y = size.y / 2f;
            return new Shape2D.Polygon(new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) }, true);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        /// <summary>
        /// There is no setter here, while Unity's points can be assigned. Left as an empty array,
        /// it makes Shape give null.
        /// </summary>
        public Vector2[] points { get; } = new Vector2[0];

        internal override Shape2D Shape()
        {
            return points == null || points.Length < 3 ? null : new Shape2D.Polygon(points.Select(World).ToArray(), true);
        }
    }

    /// <summary>A world-space outline: a circle, a closed polygon or an open chain of edges.</summary>
    internal abstract class Shape2D
    {
        public abstract float Area();
        /// <summary>Rotational inertia about the given point for the given mass.</summary>
        public abstract float Inertia(float mass, Vector2 about);
        public abstract bool OverlapsCircle(Vector2 p, float r);
        /// <summary>Distance along a unit direction to the outline, 0 when the ray starts inside.</summary>
        public abstract bool Raycast(Vector2 origin, Vector2 dir, out float t);

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        internal sealed class Circle : Shape2D
        {
            readonly Vector2 _c;
            readonly float _r;
            public Circle(Vector2 centre, float radius) { _c = centre; _r = radius; }

            public override float Area() { return Mathf.PI * _r * _r; }
            public override float Inertia(float mass, Vector2 about) { return mass * (_r * _r / 2f + (_c - about).sqrMagnitude); }
            public override bool OverlapsCircle(Vector2 p, float r) { return (p - _c).magnitude <= r + _r; }
            public override bool Raycast(Vector2 origin, Vector2 dir, out float t)
            {
                Vector2 m = origin - _c;
                float c = m.sqrMagnitude - _r * _r;
                t = 0f;
                if (c <= 0f) return true;
                float b = Vector2.Dot(m, dir), disc = b * b - c;
                if (b > 0f || disc < 0f) return false;
                t = -b - Mathf.Sqrt(disc);
                return true;
            }
        }

        internal sealed class Polygon : Shape2D
        {
            readonly Vector2[] _p;
            readonly bool _closed;
            public Polygon(Vector2[] points, bool closed) { _p = points; _closed = closed; }

            int Edges { get { return _closed ? _p.Length : _p.Length - 1; } }
            Vector2 A(int i) { return _p[i]; }
            Vector2 B(int i) { return _p[(i + 1) % _p.Length]; }

            public override float Area()
            {
                if (!_closed) return 0f;
                float a = 0f;
                for (int i = 0; i < _p.Length; i++) a += Cross(A(i), B(i));
                return Mathf.Abs(a) / 2f;
            }

            public override float Inertia(float mass, Vector2 about)
            {
                float area = 0f, second = 0f;
                for (int i = 0; i < Edges; i++)
                {
                    Vector2 a = A(i) - about, b = B(i) - about;
                    float cr = Cross(a, b);
                    area += cr / 2f;
                    second += cr * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b)) / 12f;
                }
                return area == 0f ? 0f : mass * second / area;
            }

            bool Contains(Vector2 q)
            {
                if (!_closed) return false;
                bool inside = false;
                for (int i = 0; i < _p.Length; i++)
                {
                    Vector2 a = A(i), b = B(i);
                    if ((a.y > q.y) != (b.y > q.y) && q.x < a.x + (q.y - a.y) * (b.x - a.x) / (b.y - a.y)) inside = !inside;
                }
                return inside;
            }

            static float SegmentDistance(Vector2 q, Vector2 a, Vector2 b)
            {
                Vector2 ab = b - a;
                float len = ab.sqrMagnitude;
                float s = len == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(q - a, ab) / len);
                return (q - (a + ab * s)).magnitude;
            }

            public override bool OverlapsCircle(Vector2 q, float r)
            {
                if (Contains(q)) return true;
                for (int i = 0; i < Edges; i++)
                    if (SegmentDistance(q, A(i), B(i)) <= r) return true;
                return false;
            }

            public override bool Raycast(Vector2 origin, Vector2 dir, out float t)
            {
                t = 0f;
                if (Contains(origin)) return true;
                bool hit = false;
                for (int i = 0; i < Edges; i++)
                {
                    Vector2 a = A(i), e = B(i) - a;
                    float denom = Cross(dir, e);
                    if (Mathf.Abs(denom) < 1e-9f) continue;
                    float along = Cross(a - origin, e) / denom, s = Cross(a - origin, dir) / denom;
                    if (along < 0f || s < 0f || s > 1f) continue;
                    if (!hit || along < t) t = along;
                    hit = true;
                }
                return hit;
            }
        }
    }
}
