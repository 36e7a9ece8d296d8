// Stand-in for the Unity engine's Instantiate: a deep copy of an object and its children, each
// component's fields copied, references that point inside the copied tree pointed at the copies,
// arrays and lists copied. Not the engine.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Clone<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? place) where T : Object
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // Such an Object is copied member by member and keeps its name here, whereas Unity
                // adds (Clone) to a copy's name.
                var copy = (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            var root = CopyTree(srcRoot, parent, map, pairs);
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);

            if (place != null)
            {
                root.transform.position = place.Value.position;
                root.transform.rotation = place.Value.rotation;
            }
            else if (parent == null)
            {
                root.transform.localPosition = srcRoot.transform.position;
            }
            root.name = srcRoot.name + "(Clone)";

            foreach (var g in World.ActiveSet(root).OrderBy(g => g.order))
                foreach (var c in g.components.ToList())
                    if (g.activeInHierarchy) World.Wake(c);

            return (T)map[original];
        }

        static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var d = new GameObject(s.name) { tag = s.tag, layer = s.layer };
            d.active = s.active;
            if (s.transform is RectTransform srt)
            {
                RectTransform.Ensure(d);
                ((RectTransform)d.transform).sizeDelta = srt.sizeDelta;
            }
            var t = d.transform;
            t.localPosition = s.transform.localPosition;
            t.localScale = s.transform.localScale;
            t.rotation = s.transform.rotation;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            map[s] = d;
            map[s.transform] = t;
            foreach (var c in s.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = d;
                d.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in s.transform.children.ToList()) CopyTree(child.gameObject, t, map, pairs);
            return d;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private and unserialized ones too, so a Dictionary
            // field ends up shared by original and copy; Unity's Instantiate copies only
            // serialized fields.
            for (var type = src.GetType(); type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(Fields))
                {
                    if (type == typeof(Behaviour) && f.Name != "enabledFlag") continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var r) ? r : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                default:
                    return value;
            }
        }
    }
}
