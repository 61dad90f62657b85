// Stand-in for the engine's physics, plain: bodies move by their velocities, box colliders give
// the axis-aligned bounds of their turned boxes, and colliders that start or stop touching send the trigger or collision
// messages. There is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Moves bodies by their velocity alone, with no gravity, unlike the engine. Messages come only
    /// from overlaps of axis-aligned bounds and are only Enter and Exit, never the engine's Stay
    /// messages.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        // Radians per second, as in the engine.
        public Vector3 angularVelocity;
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The body of this object or of the nearest parent that has one.
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => Bounds.Enclosing(transform, center, size);
    }

    public class Collision
    {
        public Collider collider;

        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Tests the sphere against each collider's axis-aligned bounds rather than its real
            // shape, as the engine does, so a turned box can be hit from farther away.
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        static List<Collider> Colliders() => Host.Live().OfType<Collider>().ToList();

        internal static void Clear() => s_Touching.Clear();

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Host.Live().OfType<Rigidbody>().ToList())
            {
                body.transform.position += body.velocity * dt;
                if (body.angularVelocity != Vector3.zero)
                {
                    var w = body.angularVelocity;
                    body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * body.transform.rotation;
                }
            }

            var cols = Colliders();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i].attachedRigidbody;
                    var b = cols[j].attachedRigidbody;
                    if ((a != null || b != null) && a != b && cols[i].bounds.Intersects(cols[j].bounds))
                    {
                        touching.Add((cols[i], cols[j]));
                    }
                }
            }
            foreach (var pair in touching.Where(p => !s_Touching.Contains(p)).ToList())
            {
                Contact(pair.Item1, pair.Item2, "Enter");
            }
            foreach (var pair in s_Touching.Where(p => !touching.Contains(p)).ToList())
            {
                Contact(pair.Item1, pair.Item2, "Exit");
            }
            s_Touching = touching;
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Notify(a, b, trigger, phase);
            Notify(b, a, trigger, phase);
        }

        // To the scripts on the collider's object and on the object of the body it belongs to.
        static void Notify(Collider self, Collider other, bool trigger, string phase)
        {
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                targets.Add(body.gameObject);
            }
            object arg = trigger ? (object)other : new Collision { collider = other };
            foreach (var target in targets.Where(t => t.activeInHierarchy))
            {
                // Only enabled scripts get the message here; the engine also sends trigger and
                // collision messages to disabled scripts.
                foreach (var c in target.components.OfType<Behaviour>().Where(c => c.enabled).ToList())
                {
                    Host.Send(c, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
                }
            }
        }
    }
}
