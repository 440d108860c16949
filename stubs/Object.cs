// Stand-in for the Unity engine: Object, Instantiate and ScriptableObject (not Unity's code; only what the scripts call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // Unity's rule: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public static void Destroy(Object obj) => StandIn.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => StandIn.DestroyNow(obj);
        public static T FindFirstObjectByType<T>() where T : Object => FindFirstObjectByType<T>(FindObjectsInactive.Exclude);

        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
        {
            foreach (GameObject go in StandIn.objects)
            {
                if (findObjectsInactive == FindObjectsInactive.Exclude && !go.activeInHierarchy) continue;
                if (go is T g) return g;
                T c = go.GetComponent<T>();
                if (!(c is null)) return c;
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is Material m) return (T)(Object)new Material(m);
            if (!(original is GameObject) && !(original is Component))
            {
                // A shallow copy: arrays, lists and other objects held in fields stay shared with
                // the original, while Unity's Instantiate gives the clone its own copies of
                // serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject root = CopyTree(source, null, map, sources);
            foreach (Component src in sources) CopyFields(src, map[src], map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            if (root.activeInHierarchy) root.ActivateTree();
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject d = new GameObject(s.name) { tag = s.tag, active = s.active };
            map[s] = d;
            map[s.transform] = d.transform;
            d.transform.parentT = parent;
            parent?.children.Add(d.transform);
            d.transform.localPosition = s.transform.localPosition;
            d.transform.localRotation = s.transform.localRotation;
            d.transform.localScale = s.transform.localScale;
            foreach (Component c in s.components.Where(c => !(c is Transform)))
            {
                map[c] = d.Attach(c.GetType());
                sources.Add(c);
            }
            foreach (Transform child in s.transform.children) CopyTree(child.gameObject, d.transform, map, sources);
            return d;
        }

        // Every instance field is copied, references into the copied tree point to the copies.
        private static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied too, unlike Unity, which copies only serialized
                    // fields, public or marked SerializeField, and leaves the others at their
                    // initial values in the clone.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(dst, Map(f.GetValue(src), map, f.GetValue(dst)));
                }
            }
        }

        private static object Map(object v, Dictionary<Object, Object> map, object fresh)
        {
            if (v is null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (v is Array a)
            {
                Array r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++) r.SetValue(Map(a.GetValue(i), map, null), i);
                return r;
            }
            if (v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v) r.Add(Map(e, map, null));
                return r;
            }
            // Any other reference keeps the clone's own instance from its field initializer, or
            // shares the original's instance when there is none. Unity instead copies a
            // serializable class's fields into a new instance.
            return v is Coroutine ? null : fresh ?? v;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }
}
