// Stand-in for UnityEngine.GameObject: active state with Awake/OnEnable/OnDisable as Unity sends
// them, tag and layer, and the component queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] internal bool dontDestroyOnLoad;
        [NonSerialized] Transform transformField;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which only accepts layers 0 to 31 and logs an
        /// error for anything else.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        // A copy made by Instantiate starts outside the prefab scope and gets its messages later.
        internal GameObject(string name, bool forClone)
        {
            this.name = name;
            isPrefab = !forClone && Engine.prefabDepth > 0;
            transformField = new Transform();
            AttachComponent(transformField);
            Engine.Register(this);
        }

        public Transform transform => transformField;

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfField) return false;
                Transform p = transformField.parentField;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            if (was && !value)
            {
                // OnDisable is sent while the objects still count as active.
                Engine.Deactivate(this);
            }
            activeSelfField = value;
            if (!was && activeInHierarchy)
            {
                Engine.Activate(this);
            }
        }

        internal void AttachComponent(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = transformField;
            t.gameObjectField = this;
            t.localPositionField = old.localPositionField;
            t.localRotationField = old.localRotationField;
            t.localScaleField = old.localScaleField;
            Transform parent = old.parentField;
            if (parent != null)
            {
                int i = parent.children.IndexOf(old);
                parent.children[i] = t;
                t.parentField = parent;
            }
            foreach (var child in old.children)
            {
                child.parentField = t;
                t.children.Add(child);
            }
            old.children.Clear();
            components[components.IndexOf(old)] = t;
            transformField = t;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// A second component is added even if the type carries DisallowMultipleComponent and one
        /// is already present, unlike Unity, which warns and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            if (type == typeof(RectTransform))
            {
                if (!(transformField is RectTransform)) ReplaceTransform(new RectTransform());
                return transformField;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitDefaults(c);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(components.Where(c => !c.destroyed).OfType<T>());
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Hierarchy(this, includeInactive))
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Hierarchy(this, includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformField; t != null; t = t.parentField)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Depth first, this object first; inactive objects are skipped unless asked for.
        internal static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy) yield break;
            yield return root;
            foreach (var child in root.transformField.children.ToList())
            {
                if (child.destroyed) continue;
                foreach (var go in Hierarchy(child.gameObject, includeInactive)) yield return go;
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToList())
            {
                if (c is Behaviour b) Engine.Send(b, methodName, value);
            }
        }
    }
}
