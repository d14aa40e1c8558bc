// Stand-in for the Unity engine's object model: objects, game objects, components, the transform tree
// and messages, kept to what the game's scripts call and what a host needs to run them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        public string name { get; set; }

        public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Components of type T on every active game object.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component =>
            All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public static void Destroy(Object obj)
        {
            // Destroying a component takes down its whole game object here, and the object leaves
            // the scene at once; Unity removes only that component, and only at the end of the
            // frame.
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.SetParent(null);
            foreach (var t in go.GetComponentsInChildren<Transform>()) All.Remove(t.gameObject);
        }

        /// <summary>Clones the game object tree with its components; references inside the tree point at the copies.</summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(source, map);
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object target && map.TryGetValue(target, out var mapped))
                            field.SetValue(component, mapped);
            copy.transform.SetParent(parent);
            // Awake goes to every copied component even when the copy is inactive; Unity calls
            // Awake only on active objects.
            foreach (var component in map.Values.OfType<Component>().ToList()) Engine.Invoke(component, "Awake");
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children.ToList()) Clone(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            All.Add(this);
        }

        /// <summary>
        /// Only sets the flag: unlike Unity, no OnEnable or OnDisable message is sent.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds first what [RequireComponent] names, then the component, and calls its Awake.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in require.Types)
                    if (GetComponent(required) == null) AddComponent(required);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // Awake runs at once even on an inactive object, where Unity waits until the object is
            // activated.
            Engine.Invoke(component, "Awake");
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>Calls the named method, private too, on every component of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // Nothing is logged when no component has the method, while Unity's default
            // SendMessage reports an error.
            foreach (var component in components.ToList()) Engine.Invoke(component, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (var component in GetComponentsInChildren<Component>()) Engine.Invoke(component, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        /// <summary>
        /// Empty here, as this stub runs no coroutines; in Unity it stops the behaviour's running
        /// coroutines.
        /// </summary>
        public void StopAllCoroutines() { }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        /// <summary>Turns add up down the tree; positions are not turned with their parent.</summary>
        public Quaternion rotation => parent == null ? localRotation
            : Quaternion.Euler(parent.rotation.x + localRotation.x, parent.rotation.y + localRotation.y, parent.rotation.z + localRotation.z);
        public Vector3 right => TransformDirection(Vector3.right);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        /// <summary>Re-parents and keeps the world position.</summary>
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }
}
