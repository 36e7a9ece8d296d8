// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): fake null, Destroy, Instantiate, FindObjectOfType and the lifecycle
// messages. Not the engine; only what the game's scripts call (README names the stand-ins).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name;

        public static void Destroy(Object obj) => World.Destroy(obj, 0);

        public static void Destroy(Object obj, float t) => World.Destroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Cloner.Clone(original, null, (position, rotation));

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Cloner.Clone(original, parent, (position, rotation));

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in World.Live())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is T t) return t;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        internal long order;

        /// <summary>
        /// Any string is taken as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            base.name = name;
            components.Add(new Transform { gameObject = this });
            World.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (var t = transform; t != null; t = t.parentT)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            var before = World.ActiveSet(this);
            active = value;
            World.ActiveChanged(before, World.ActiveSet(this));
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform) || typeof(UI.IUIComponent).IsAssignableFrom(type)) RectTransform.Ensure(this);
            if (type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) World.Wake(c);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag)
            => World.Live().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        /// <summary>
        /// A method name that no component has is passed over silently here, while Unity's
        /// SendMessage by default logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour m) World.Call(m, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() where T : class => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour m && awoken && go.activeInHierarchy)
                    World.Call(m, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The routine starts even on an inactive object here, and it is dropped only if the object
        /// is still inactive at the next frame's coroutine pass; Unity refuses to start it and logs
        /// an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wait;
        internal long readyFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The header text is dropped here, while Unity keeps it in the attribute's header field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
}
