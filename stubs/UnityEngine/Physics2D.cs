// Stand-in for Unity's plain 2D physics: bodies moved by their velocity each physics step, Dynamic
// ones falling under gravity and stopped by the solid colliders that have no moving body (pushed out
// the shorter way, with ground friction while on top), colliders as axis-aligned boxes at the
// object's position plus offset, OverlapCircle by layer, and the trigger enter/stay/exit messages.
// Moving bodies pass through each other. Not the engine.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        /// <summary>
        /// The physics step in this file never reads rotation, so setting it turns neither the body
        /// nor its colliders, as it would in Unity.
        /// </summary>
        public float rotation;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;

        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime / mass;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size => Vector2.one;

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        internal (Vector2 min, Vector2 max) Box
        {
            get
            {
                // Size is not multiplied by the object's scale, unlike Unity, where a collider
                // grows and shrinks with the transform's lossy scale.
                Vector2 c = (Vector2)transform.position + offset, h = Size / 2;
                return (c - h, c + h);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Size => size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Size => size;
    }

    public static class Physics2D
    {
        const float Friction = 0.4f;

        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity = new Vector2(0, -9.81f);

        internal static void Reset() => touching.Clear();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (var go in World.Live())
                foreach (var c in go.components.OfType<Collider2D>())
                {
                    if (!c.Live || (layerMask & (1 << go.layer)) == 0) continue;
                    var (min, max) = c.Box;
                    var nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                    if (Vector2.Distance(nearest, point) <= radius) return c;
                }
            return null;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            var (amin, amax) = a.Box;
            var (bmin, bmax) = b.Box;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y;
        }

        /// <summary>The body a collider moves with: the nearest Rigidbody2D on its object or a parent.</summary>
        static Rigidbody2D BodyOf(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parentT)
                if (t.gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
            return null;
        }

        static bool Moves(Rigidbody2D body) => body != null && !body.destroyed && body.bodyType != RigidbodyType2D.Static;

        internal static void Step(List<GameObject> live)
        {
            var colliders = live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live).ToList();
            var solid = colliders.Where(c => !c.isTrigger && !Moves(BodyOf(c))).ToList();
            foreach (var body in live.SelectMany(g => g.components.OfType<Rigidbody2D>()).Where(Moves).ToList())
            {
                bool dynamic = body.bodyType == RigidbodyType2D.Dynamic;
                if (dynamic) body.velocity += gravity * body.gravityScale * Time.fixedDeltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                if (!dynamic) continue;
                // Touching a solid collider sends no OnCollisionEnter2D, OnCollisionStay2D or
                // OnCollisionExit2D here, though Unity sends these for contacts between
                // non-trigger colliders.
                foreach (var own in colliders.Where(c => !c.isTrigger && BodyOf(c) == body))
                    foreach (var wall in solid)
                        if (Overlap(own, wall)) PushOut(body, own, wall);
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // A pair here needs no Rigidbody2D, unlike Unity, which sends trigger messages
                    // only when at least one of the two colliders has a body; two colliders on one
                    // object never pair.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        /// <summary>Pushes the body out of a solid collider the shorter way and stops its velocity into it;
        /// on top of it, ground friction slows the horizontal speed to rest.</summary>
        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D wall)
        {
            var (amin, amax) = own.Box;
            var (bmin, bmax) = wall.Box;
            float up = bmax.y - amin.y, down = amax.y - bmin.y, left = amax.x - bmin.x, right = bmax.x - amin.x;
            float least = Math.Min(Math.Min(up, down), Math.Min(left, right));
            var v = body.velocity;
            if (least == up)
            {
                body.transform.position += new Vector3(0, up);
                float slow = Friction * gravity.magnitude * body.gravityScale * Time.fixedDeltaTime;
                v = new Vector2(Math.Sign(v.x) * Math.Max(0, Math.Abs(v.x) - slow), Math.Max(0, v.y));
            }
            else if (least == down)
            {
                body.transform.position -= new Vector3(0, down);
                v.y = Math.Min(0, v.y);
            }
            else if (least == left)
            {
                body.transform.position -= new Vector3(left, 0);
                v.x = Math.Min(0, v.x);
            }
            else
            {
                body.transform.position += new Vector3(right, 0);
                v.x = Math.Max(0, v.x);
            }
            body.velocity = v;
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            if (!pair.a.destroyed && !pair.b.destroyed) pair.a.gameObject.SendMessage(message, pair.b);
            if (!pair.a.destroyed && !pair.b.destroyed) pair.b.gameObject.SendMessage(message, pair.a);
        }
    }
}
