// Stand-in for UnityEngine.GameObject and Component: components, activation down the tree with
// Awake/OnEnable/OnDisable as Unity calls them, tags, layers, Find and GetComponent(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad;
        internal bool isAsset;
        private Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool rectTransform, bool register)
        {
            this.name = name;
            ownTransform = rectTransform ? new RectTransform() : new Transform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
            if (register)
            {
                Engine.Register(this);
            }
        }

        public Transform transform { get { return ownTransform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws a
        /// UnityException when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which accepts only layers 0
        /// to 31 and reports an error for other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfFlag; } }

        private int activeVersion = -1;
        private bool activeCached;

        public bool activeInHierarchy
        {
            get
            {
                if (activeVersion != Engine.hierarchyVersion)
                {
                    Transform parent = ownTransform.parent;
                    activeCached = !isDestroyed && activeSelfFlag && (parent == null ? !isAsset : parent.gameObject.activeInHierarchy);
                    activeVersion = Engine.hierarchyVersion;
                }
                return activeCached;
            }
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            Engine.hierarchyVersion++;
            if (!wasActive && activeInHierarchy)
            {
                ActivateTree();
            }
            else if (wasActive && !activeInHierarchy)
            {
                DeactivateTree();
            }
        }

        // Awake (once) and OnEnable for every active object of this tree, parents first.
        internal void ActivateTree()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    mb.OnActivated();
                }
            }
            foreach (Transform child in ownTransform.Children())
            {
                child.gameObject.ActivateTree();
            }
        }

        internal void DeactivateTree()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.OnDeactivated();
                }
            }
            foreach (Transform child in ownTransform.Children())
            {
                if (child.gameObject.activeSelfFlag)
                {
                    child.gameObject.DeactivateTree();
                }
            }
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = ownTransform;
            replacement.gameObject = this;
            replacement.TakeHierarchyFrom(old);
            components[components.IndexOf(old)] = replacement;
            ownTransform = replacement;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(ownTransform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return ownTransform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            // This stub adds a second instance even when the type is marked
            // [DisallowMultipleComponent] and one is already present, unlike Unity, which refuses
            // to add it and returns null.
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.OnActivated();
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => type.IsInstanceOfType(c) && !c.isDestroyed).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentsInChildren(typeof(T), includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (Transform child in ownTransform.Children())
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = ownTransform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null && t.gameObject.activeInHierarchy)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        // Finds an active object by name, or by a path of names ("Parent/Child").
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool matches = true;
                for (int i = path.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = t != null && t.name == path[i];
                }
                if (matches && (path[0].Length > 0 || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllGameObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Engine.SendMessage(c, methodName, value);
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string tag) { return owner.tag == tag; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (value == enabledFlag)
                {
                    return;
                }
                enabledFlag = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }

        internal virtual void OnEnabledChanged()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
