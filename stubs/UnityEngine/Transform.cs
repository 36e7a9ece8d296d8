// Stand-in for Unity's Transform and RectTransform: parent and ordered children, position as the
// parent's position plus localPosition scaled by the parents' scale (so x scale -1 mirrors the
// children; parents' rotation is not applied), rotation kept as data. Not the engine; only what
// the game's scripts call.
using System.Collections;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + Scale(localPosition, parentT.LossyScale);
            set => localPosition = parentT == null ? value : Unscale(value - parentT.position, parentT.LossyScale);
        }

        internal Vector3 LossyScale => parentT == null ? localScale : Scale(localScale, parentT.LossyScale);

        static Vector3 Scale(Vector3 v, Vector3 s) => new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);

        static Vector3 Unscale(Vector3 v, Vector3 s) => new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A direct child by name; an empty name gives this transform, as in Unity.</summary>
        public Transform Find(string n) => n == "" ? this : children.FirstOrDefault(c => c.name == n);

        public void SetAsFirstSibling() => Move(0);

        public void SetAsLastSibling() => Move(parentT == null ? 0 : parentT.children.Count - 1);

        void Move(int index)
        {
            // A root transform keeps its place here, while Unity moves root objects among the
            // scene's roots.
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Min(index, parentT.children.Count), this);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            var before = World.ActiveSet(gameObject);
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            // Only position is kept; rotation and localScale stay as they were set, whereas Unity
            // also keeps the world rotation and scale.
            if (worldPositionStays) position = world;
            if (p != null && p.gameObject.isAsset) World.MarkAsset(gameObject);
            World.ActiveChanged(before, World.ActiveSet(gameObject));
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }

        // UI objects get a RectTransform in place of their Transform, children and place kept.
        internal static void Ensure(GameObject go)
        {
            if (go.transform is RectTransform) return;
            var old = go.transform;
            var rt = new RectTransform
            {
                gameObject = go, localPosition = old.localPosition, localScale = old.localScale, rotation = old.rotation,
                parentT = old.parentT
            };
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var c in old.children) c.parentT = rt;
            go.components[0] = rt;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera and the rectangle's scale and rotation are ignored, and the answer is
            // always true; Unity projects the point through the camera onto the rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
