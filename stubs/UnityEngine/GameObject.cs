// Stand-in for the game engine's GameObject: an object of the scene holding components. The
// engine's part is done here as the engine does it: AddComponent wakes the component, SetActive
// enables and disables, SendMessage calls the named method on the object's behaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool m_ActiveSelf = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (addToScene)
                EnterScene();
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
            internal set { m_ActiveSelf = value; }
        }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
                return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (parentActive && inScene)
                PropagateActive(value);
        }

        void PropagateActive(bool active)
        {
            foreach (Component comp in components.ToArray())
                if (comp is Behaviour b)
                    b.SetLive(active);
            foreach (Transform child in transform.Children())
                if (child.gameObject.activeSelf)
                    child.gameObject.PropagateActive(active);
        }

        internal void Attach(Component comp)
        {
            comp.gameObject = this;
            components.Add(comp);
        }

        internal void EnterScene()
        {
            Register();
            if (activeInHierarchy)
                PropagateActive(true);
        }

        void Register()
        {
            inScene = true;
            Engine.Register(this);
            foreach (Transform child in transform.Children())
                child.gameObject.Register();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            var comp = (Component)Activator.CreateInstance(type);
            Attach(comp);
            if (inScene && activeInHierarchy && comp is Behaviour b)
                b.SetLive(true);
            return comp;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component comp in components)
                if (type.IsInstanceOfType(comp))
                    return comp;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component comp in components)
                if (comp is T found)
                    return found;
            return default(T);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component comp in components.ToArray())
                if (comp is MonoBehaviour mb)
                    mb.Message(methodName, value);
        }

        internal void RemoveComponent(Component comp)
        {
            if (comp is Behaviour b)
                b.Kill();
            comp.destroyed = true;
            components.Remove(comp);
        }

        internal void DestroyHierarchy()
        {
            foreach (Transform child in transform.Children())
                child.gameObject.DestroyHierarchy();
            foreach (Component comp in components.ToArray())
                if (comp is Behaviour b)
                    b.Kill();
            foreach (Component comp in components)
                comp.destroyed = true;
            destroyed = true;
            transform.SetParentLocal(null);
            Engine.Unregister(this);
        }
    }
}
