// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): objects, components and their messages, which Host drives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;

        public string name { get; set; } = "";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.mDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.mDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && this == null; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool mActiveSelf = true;

        public Transform transform { get; private set; }

        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Host.register(this);
        }

        public bool activeSelf { get { return mActiveSelf; } }

        /// <summary>
        /// Activating wakes and enables the scripts that become active in the hierarchy;
        /// deactivating disables them.
        /// </summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            mActiveSelf = value;
            if (parentActive) transform.activeChanged(value);
        }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            foreach (var o in Host.objects)
                if (o.name == name && o.activeInHierarchy) return o;
            return null;
        }

        public bool activeInHierarchy
        {
            get { return !mDestroyed && mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) component.awake();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.mDestroyed) return t;
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual void awake() { }

        internal virtual void activeChanged(bool active) { }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;
        internal bool mAwoken;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (mAwoken && gameObject.activeInHierarchy) Host.send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return mEnabled && !mDestroyed && gameObject.activeInHierarchy; } }

        internal override void activeChanged(bool active)
        {
            if (!active) { if (mAwoken && mEnabled) Host.send(this, "OnDisable"); }
            else if (!mAwoken) awake();
            else if (mEnabled) Host.send(this, "OnEnable");
        }

        internal override void awake()
        {
            if (mAwoken) return;
            mAwoken = true;
            Host.send(this, "Awake");
            if (mEnabled) Host.send(this, "OnEnable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;
    }

    public class Transform : Component
    {
        private Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>The object's scripts, then its active children's, see the hierarchy change.</summary>
        internal override void activeChanged(bool active)
        {
            foreach (var c in gameObject.components.ToArray())
                if (c != this) c.activeChanged(active);
            foreach (var child in children.ToArray())
                if (child.gameObject.activeSelf) child.activeChanged(active);
        }

        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (mParent != null) mParent.children.Remove(this);
                mParent = value;
                if (value != null) value.children.Add(this);
            }
        }
    }
}
