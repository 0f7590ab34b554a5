// Host-side calls of the 2D physics stand-in: the host reports which colliders touch and part, and
// the stand-in sends Unity's collision and trigger messages.
using System;
using System.Linq;

namespace UnityEngine
{
    public static partial class Player
    {
        /// <summary>
        /// Two colliders start touching: both sides get OnCollisionEnter2D(Collision2D), or OnTriggerEnter2D(Collider2D)
        /// when either is a trigger. False when nothing was sent (already touching, ignored, disabled or inactive).
        /// </summary>
        public static bool Contact(Collider2D a, Collider2D b) { return Physics2D.BeginContact(a, b); }

        /// <summary>Two colliders part: both sides get OnCollisionExit2D or OnTriggerExit2D. False when they were not touching.</summary>
        public static bool Separate(Collider2D a, Collider2D b) { return Physics2D.EndContact(a, b); }

        /// <summary>Contact between the first enabled Collider2D of each object (its own, else its children's).</summary>
        public static bool Contact(GameObject a, GameObject b)
        {
            Collider2D ca = CollidersOf(a).FirstOrDefault(c => c.enabled), cb = CollidersOf(b).FirstOrDefault(c => c.enabled);
            return ca != null && cb != null && Contact(ca, cb);
        }

        /// <summary>Ends every contact between the colliders of the two objects (their own, else their children's).</summary>
        public static bool Separate(GameObject a, GameObject b)
        {
            Collider2D[] cb = CollidersOf(b);
            bool ended = false;
            foreach (Collider2D ca in CollidersOf(a))
                foreach (Collider2D c in cb)
                    ended |= Separate(ca, c);
            return ended;
        }

        static Collider2D[] CollidersOf(GameObject go)
        {
            if (go == null) throw new ArgumentNullException("go");
            Collider2D[] own = go.GetComponents<Collider2D>();
            if (own.Length > 0) return own;
            Collider2D[] below = go.GetComponentsInChildren<Collider2D>(true);
            if (below.Length == 0) throw new ArgumentException(go.name + " has no Collider2D.");
            return below;
        }
    }
}
