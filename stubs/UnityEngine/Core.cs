// Stands in for the Unity engine's object model: Object (with Unity's null), GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject, the coroutine yield types and the attributes the
// scripts use. The life cycle itself runs in UnityStandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed one equals null and is false as a bool.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        public override string ToString() => name;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => (other == null || other is Object) && this == (other as Object);

        public override int GetHashCode() => base.GetHashCode();

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

        // Destroys at the end of the frame.
        public static void Destroy(Object obj) => Engine.Destroy(obj, false);

        public static void DestroyImmediate(Object obj) => Engine.Destroy(obj, true);

        // Keeps the object's root across scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!ReferenceEquals(go, null)) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        // The first live component of that type on an active object.
        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);
    }

    /// <summary>
    /// An object in a scene (or a prefab): a Transform plus components.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeField = true;
        internal bool prefabRoot;
        internal bool keepOnLoad;
        internal bool dying;
        private Transform _transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Attach(new Transform());
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform => _transform;
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeField;
        public bool activeInHierarchy => activeChain && !isPrefab;

        internal bool activeChain => activeField && (_transform.parent == null || _transform.parent.gameObject.activeChain);
        internal bool isPrefab => _transform.root.gameObject.prefabRoot;

        public void SetActive(bool value)
        {
            if (activeField == value || destroyed) return;
            bool wasActive = activeInHierarchy;
            activeField = value;
            Engine.ActivityChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds what [RequireComponent] names first (not abstract types). Awake runs at once on an
        // active object, outside a scene build or an Instantiate.
        public Component AddComponent(Type componentType)
        {
            if (destroyed) return null;
            if (componentType == typeof(RectTransform)) return MakeRectTransform();
            if (typeof(Transform).IsAssignableFrom(componentType)) return _transform;
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!require.type.IsAbstract && GetComponent(require.type) == null) AddComponent(require.type);
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            if (component is Transform t) _transform = t;
            Engine.components.Add(component);
            Engine.TryAwake(component);
        }

        // Replaces the plain Transform, as adding a RectTransform does in Unity.
        private RectTransform MakeRectTransform()
        {
            if (_transform is RectTransform rect) return rect;
            rect = new RectTransform { owner = this, awoken = true };
            rect.TakeOver(_transform);
            components[components.IndexOf(_transform)] = rect;
            _transform.destroyed = true;
            _transform = rect;
            Engine.components.Add(rect);
            return rect;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (!c.destroyed && c is T found) return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            Collect(this, found, true, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        // This object and its children, depth first; inactive ones only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeChain) Collect(this, found, includeInactive, true);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found, bool includeInactive, bool deep)
        {
            foreach (var c in go.components)
            {
                if (!c.destroyed && c is T t) found.Add(t);
            }
            if (!deep) return;
            foreach (var child in go._transform.children)
            {
                if (includeInactive || child.gameObject.activeField) Collect(child.gameObject, found, includeInactive, true);
            }
        }

        // Calls the method of that name, public or private, on every component that has one.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                received |= !c.destroyed && Engine.Call(c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    /// <summary>
    /// Part of a GameObject. Its messages (Awake, Start, Update, OnDestroy, ...) are found by name.
    /// </summary>
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;
        internal bool awakeQueued;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            owner.SendMessage(methodName, value, options);
    }

    /// <summary>
    /// A component that can be switched off; a disabled one gets no Start or Update.
    /// </summary>
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>
    /// Base of the game's scripts; runs coroutines, which end with it or with its object's
    /// deactivation.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    /// <summary>
    /// A data asset; Instantiate gives a field-by-field copy.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    /// <summary>
    /// Base of what a coroutine can wait on.
    /// </summary>
    public class YieldInstruction { }

    /// <summary>
    /// Resumes a coroutine after the given seconds of scaled time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// A running coroutine; yielding it waits until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double resumeAt;
        internal int stepFrame;
        internal bool done;
    }

    /// <summary>
    /// A scene load; done once the next frame has applied it.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary>
    /// Marks a private field as saved with the object, so Instantiate copies it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>
    /// Hides a field from the editor; no effect here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>
    /// AddComponent adds the named component first when it is missing (not for abstract types).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}
