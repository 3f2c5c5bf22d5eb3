// Stand-in for UnityEngine.GameObject (Unity engine), written for this project's callers:
// components, activation (Awake / OnEnable / OnDisable) and lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        private Transform transformComponent;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transformComponent = (Transform)AddComponentQuietly(transformType);
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponentQuietly(type);
            Activate();
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, and CompareTag compares plain strings,
        /// whereas Unity throws when a tag that is not defined in the project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted in this stub, whereas Unity only allows layers 0 to 31 and reports
        /// an error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy) Activate();
            else if (wasActive && !activeInHierarchy) Deactivate();
        }

        internal void SetActiveQuietly(bool value) => active = value;

        /// <summary>Runs Awake and OnEnable on every component of the now active hierarchy, as the engine does.</summary>
        internal void Activate()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToList())
                if (c is Behaviour b) b.OnBecameActive();
            foreach (var child in transformComponent.Children().ToList())
                child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToList())
                if (c is Behaviour b) b.OnBecameInactive();
            foreach (var child in transformComponent.Children().ToList())
                if (child.gameObject.activeSelf) child.gameObject.Deactivate();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = AddComponentQuietly(type);
            if (component is Behaviour b && activeInHierarchy) b.OnBecameActive();
            return component;
        }

        internal Component AddComponentQuietly(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponentQuietly(needed);
            }
            if (typeof(Transform).IsAssignableFrom(type) && transformComponent != null)
            {
                if (transformComponent.GetType() == type) return transformComponent;
                var replacement = (Transform)Activator.CreateInstance(type, true);
                replacement.Attach(this);
                replacement.TakeOver(transformComponent);
                components[components.IndexOf(transformComponent)] = replacement;
                transformComponent.DestroyNow();
                transformComponent = replacement;
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
            => SelfAndChildren(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => SelfAndChildren(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transformComponent; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        private IEnumerable<GameObject> SelfAndChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transformComponent.Children().ToList())
                foreach (var g in child.gameObject.SelfAndChildren(includeInactive)) yield return g;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = Roots().FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy);
                var t = root == null ? null : parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return AllObjects().OfType<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal static IEnumerable<GameObject> Roots() => AllObjects().OfType<GameObject>().Where(g => g.transform.parent == null);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // OnDisable runs from the top of the hierarchy down, then the children go.
            if (activeInHierarchy) Deactivate();
            foreach (var child in transformComponent.Children().ToList()) child.gameObject.DestroyNow();
            foreach (var c in components.ToList())
                if (c is MonoBehaviour m) m.OnDestroyed();
            transformComponent.SetParentQuietly(null);
            foreach (var c in components.ToList()) c.MarkDestroyed();
            base.DestroyNow();
        }
    }
}
