// Stand-in for Unity's UnityEngine.GameObject (no rendering): a node with a Transform and
// components, active state (activeSelf / activeInHierarchy), tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene node that keeps its Transform first in its component list, works out activation by
    /// walking the parent chain, and skips components marked destroyed when looking them up.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        // A template loaded from Resources: not part of any scene, never awakened.
        internal bool m_IsAsset;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            bool rect = false;
            if (components != null)
                foreach (Type t in components)
                    if (t == typeof(RectTransform)) rect = true;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.RegisterGameObject(this);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Builds a GameObject without registering it in a scene (templates and clones in the
        // making); the caller registers it.
        internal GameObject(string name, bool rect, bool register)
        {
            base.name = name;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (register) EngineLoop.RegisterGameObject(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        // Active by its own and its parents' activeSelf: what the component searches go by, so a
        // prefab template (which is in no scene) can be searched as its instances would be.
        internal bool ActiveChain
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here, and null or empty becomes Untagged; Unity instead throws
            // for a tag that is not defined in the tag manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// Any int is kept here, while Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineLoop.RefreshActivation(this);
        }

        // ---- components -------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineLoop.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)m_Transform.FindInChildren(typeof(T), includeInactive);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            m_Transform.CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            m_Transform.CollectInParent(list, includeInactive);
            return list.ToArray();
        }
    }
}
