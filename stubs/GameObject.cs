// Stand-in for the Unity engine: GameObject, activation and primitives (not Unity's code; only what the scripts call).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            StandIn.objects.Add(this);
            transform = (Transform)Attach(typeof(Transform));
        }

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            StandIn.components.Add(c);
            return c;
        }

        /// <summary>
        /// Gives null for an abstract or non-Component type without logging anything. It also adds
        /// a second copy when the type has DisallowMultipleComponent, which Unity refuses with an
        /// error.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (destroyed || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType)) return null;
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (!(need is null) && GetComponent(need) is null) AddComponent(need);
                }
            }
            Component c = Attach(componentType);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activated();
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(includeInactive, list);
            return list.ToArray();
        }

        private void Collect<T>(bool includeInactive, List<T> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children) child.gameObject.Collect(includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; !(t is null); t = t.parentT)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c is not null && (includeInactive || t.gameObject.activeInHierarchy)) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy) DeactivateTree();
            else if (!was && activeInHierarchy) ActivateTree();
        }

        internal void ActivateTree()
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                if (activeInHierarchy) mb.Activated();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.active && activeInHierarchy) child.gameObject.ActivateTree();
            }
        }

        internal void DeactivateTree()
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray()) mb.Deactivated();
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.active) child.gameObject.DeactivateTree();
            }
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy) DeactivateTree();
            transform.parentT?.children.Remove(transform);
            transform.parentT = null;
            MarkDestroyed();
        }

        private void MarkDestroyed()
        {
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Deactivated();
            components.Remove(c);
            c.destroyed = true;
        }

        /// <summary>
        /// Matches the whole name only, so a parent and child name joined by a slash finds nothing,
        /// whereas Unity's Find follows such paths.
        /// </summary>
        public static GameObject Find(string name) => StandIn.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// Adds a MeshRenderer and a collider but no MeshFilter or mesh, and gives Plane and Quad
        /// no collider. Unity adds a MeshFilter with the shape's mesh, and a MeshCollider to Plane
        /// and Quad.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.DefaultMaterial;
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) go.AddComponent<CapsuleCollider>();
            return go;
        }
    }
}
