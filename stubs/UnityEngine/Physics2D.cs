// Stand-in for Unity's plain 2D physics: bodies moved by their velocity each physics step (no
// gravity), colliders as axis-aligned boxes at the object's position plus offset, OverlapCircle by
// layer, and the trigger enter/stay/exit messages. Not the engine.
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
        public float rotation;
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
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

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

        internal static void Step(List<GameObject> live)
        {
            foreach (var body in live.SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
                if (!body.destroyed && body.bodyType != RigidbodyType2D.Static)
                    body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);

            var colliders = live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.Live).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            if (!pair.a.destroyed && !pair.b.destroyed) pair.a.gameObject.SendMessage(message, pair.b);
            if (!pair.a.destroyed && !pair.b.destroyed) pair.b.gameObject.SendMessage(message, pair.a);
        }
    }
}
