// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform, the serializer's attributes): objects,
// components and their messages, which Host drives; Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        private string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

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

        /// <summary>
        /// This method is empty here, while Unity keeps the target through scene loads. Destroy
        /// below casts to GameObject, so passing a Component throws InvalidCastException here;
        /// Unity removes only that component. Instantiate likewise needs a GameObject, because a
        /// Component ends in a NullReferenceException here, where Unity clones the component's
        /// whole object and returns the clone's component.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// At the end of the frame the object and its children get OnDisable and OnDestroy, leave
        /// the hierarchy and compare equal to null.
        /// </summary>
        public static void Destroy(Object obj) { Host.destroyed.Add((GameObject)obj); }

        /// <summary>
        /// Clones the object with its children; references inside the tree point at the clones.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)(Object)(original as GameObject).cloneTree(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>
    /// Both attributes drop their text here; Unity's HeaderAttribute and TooltipAttribute keep it
    /// in public header and tooltip fields.
    /// </summary>
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool mActiveSelf = true;

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted here; in Unity, setting a tag that is not defined in the project
        /// throws.
        /// </summary>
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

        /// <summary>
        /// The first active object of that name, or at that path ("a/b", from a root if it starts
        /// with '/').
        /// </summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var o in Host.objects)
                if (o.name == path[0] && o.activeInHierarchy && (!rooted || o.transform.parent == null))
                {
                    var found = path.Length == 1 ? o.transform : o.transform.Find(path[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
            return null;
        }

        public bool activeInHierarchy
        {
            get { return !mDestroyed && mActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)addComponent(typeof(T), true); }

        /// <summary>
        /// As Unity's serializer leaves them, the public and [SerializeField] string and List
        /// fields are never null; a RectTransform takes the Transform's place.
        /// </summary>
        private Component addComponent(Type type, bool wake)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t) { t.replace(transform); transform = t; }
            else components.Add(component);
            foreach (var f in serializedFields(type))
                if (f.GetValue(component) == null && (f.FieldType == typeof(string) || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(component, f.FieldType == typeof(string) ? "" : Activator.CreateInstance(f.FieldType));
            if (wake && activeInHierarchy) component.awake();
            return component;
        }

        private static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        /// <summary>The clones wake once the whole tree is built and its references are set.</summary>
        internal GameObject cloneTree()
        {
            var map = new Dictionary<Object, Object>();
            var clone = cloneObjects(null, map);
            clone.name = name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component)
                    foreach (var f in serializedFields(pair.Key.GetType()))
                        f.SetValue(pair.Value, remap(f.GetValue(pair.Key), map));
            if (clone.activeInHierarchy) clone.transform.activeChanged(true);
            return clone;
        }

        private GameObject cloneObjects(Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, mActiveSelf = mActiveSelf };
            if (parent != null) copy.transform.attach(parent);
            foreach (var c in components)
            {
                var made = c is Transform && !(c is RectTransform) ? copy.transform : copy.addComponent(c.GetType(), false);
                if (c is Behaviour b) ((Behaviour)made).mEnabled = b.mEnabled;
                map[c] = made;
            }
            map[this] = copy;
            foreach (var child in transform.children) child.gameObject.cloneObjects(copy.transform, map);
            return copy;
        }

        private static object remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object o && map.TryGetValue(o, out mapped)) return mapped;
            if (!(value is IList list) || !value.GetType().IsGenericType) return value;
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in list) copy.Add(remap(item, map));
            return copy;
        }

        /// <summary>Host, at the end of the frame: see Object.Destroy.</summary>
        internal void destroyNow()
        {
            if (mDestroyed) return;
            if (activeInHierarchy) transform.activeChanged(false);
            if (transform.parent != null) transform.parent.children.Remove(transform);
            markDestroyed();
        }

        private void markDestroyed()
        {
            foreach (var c in components)
            {
                if (c is Behaviour b && b.mAwoken) Host.send(b, "OnDestroy");
                c.mDestroyed = true;
            }
            mDestroyed = true;
            Host.objects.Remove(this);
            foreach (var child in transform.children) child.gameObject.markDestroyed();
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.mDestroyed) return t;
            return default(T);
        }

        /// <summary>The first on this object or its children, depth first, among active objects.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual void awake() { }

        internal virtual void activeChanged(bool active) { }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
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

    public partial class MonoBehaviour : Behaviour
    {
        internal bool mStarted;
    }

    /// <summary>Positions and rotations are kept relative to the parent (no scale).</summary>
    public class Transform : Component, IEnumerable
    {
        private Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 mLocalPosition;
        [SerializeField] private Quaternion mLocalRotation = Quaternion.identity;

        /// <summary>The object's scripts, then its active children's, see the hierarchy change.</summary>
        internal override void activeChanged(bool active)
        {
            foreach (var c in gameObject.components.ToArray())
                if (c != this) c.activeChanged(active);
            foreach (var child in children.ToArray())
                if (child.gameObject.activeSelf) child.activeChanged(active);
        }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.position + mParent.rotation * mLocalPosition; }
            set { mLocalPosition = mParent == null ? value : Quaternion.inverse(mParent.rotation) * (value - mParent.position); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.inverse(mParent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>Degrees about the object's own axes.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) { mLocalRotation = mLocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

        /// <summary>Turns forward towards the point, up towards the world's up.</summary>
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.lookRotation(worldPosition - position, Vector3.up); }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Keeps the world pose (worldPositionStays) or the local one; scripts see the object
        /// become active or inactive if the move changes that.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            bool wasActive = gameObject.activeInHierarchy;
            if (mParent != null) mParent.children.Remove(this);
            mParent = null;
            if (parent != null) attach(parent);
            if (worldPositionStays) { this.position = position; this.rotation = rotation; }
            if (gameObject.activeInHierarchy != wasActive) activeChanged(!wasActive);
        }

        internal void attach(Transform parent)
        {
            mParent = parent;
            parent.children.Add(this);
        }

        /// <summary>Takes the place of the object's old Transform, keeping its pose, parent and children.</summary>
        internal void replace(Transform old)
        {
            mLocalPosition = old.mLocalPosition;
            mLocalRotation = old.mLocalRotation;
            mParent = old.mParent;
            if (mParent != null) mParent.children[mParent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var child in children) child.mParent = this;
            gameObject.components[gameObject.components.IndexOf(old)] = this;
        }

        public int childCount { get { return children.Count; } }

        /// <summary>The child of that name, or at that path ("a/b"), active or not.</summary>
        public Transform Find(string name)
        {
            Transform found = this;
            foreach (var part in name.Split('/'))
            {
                var parent = found;
                found = null;
                foreach (var child in parent.children)
                    if (child.name == part) { found = child; break; }
                if (found == null) return null;
            }
            return found;
        }

        /// <summary>The children as they are when the loop starts.</summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    /// <summary>
    /// Here rect is a plain public field that any code can overwrite, unlike Unity's read-only
    /// rect, which Unity computes from the anchors, pivot and size.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>Set by the host's layout (see Canvas.willRenderCanvases).</summary>
        public Rect rect;
    }
}
