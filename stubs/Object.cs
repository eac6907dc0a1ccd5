// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour,
// Transform): only what the game's scripts, the example and the tests use. The engine's part in
// running them (messages, coroutines, Instantiate, Destroy) is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }

    /// <summary>Marks a private field that Instantiate copies, as Unity serializes it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            // Gives only the bare name, while Unity's Object.ToString adds the type in
            // parentheses, as in "Cube (UnityEngine.GameObject)".
            return name;
        }

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Engine.QueueDestroy(obj);
        }

        /// <summary>Every component of type T on an active object of the running scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched here, so asking for GameObject finds nothing, while
            // Unity returns the active GameObjects themselves.
            var found = new List<T>();
            foreach (var go in Engine.objects)
            {
                if (go.activeInHierarchy)
                    foreach (var component in go.components)
                        if (component is T match)
                            found.Add(match);
            }
            return found.ToArray();
        }

        /// <summary>Copies a GameObject and all its children, as Engine.Instantiate describes.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here: passing a component fails the cast, while
            // Unity copies that component's GameObject and returns the matching component on the
            // copy.
            return (T)(Object)Engine.Instantiate((GameObject)(Object)original);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool template;
        bool active = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components) : this(name, false, components)
        {
        }

        internal GameObject(string name, bool template, Type[] components)
        {
            this.name = name;
            this.template = template;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in components)
            {
                if (type != typeof(RectTransform))
                    AddComponent(type);
            }
        }

        public bool activeSelf { get { return active; } }

        /// <summary>False for a template (prefab) and everything under it: they are kept out of the scene.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.active || t.gameObject.destroyed || (t.parent == null && t.gameObject.template))
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Engine.Activated(this);
            else if (was && !now)
                Engine.Deactivated();
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                if (activeInHierarchy)
                    Engine.Wake(behaviour);
            }
            return component;
        }

        /// <summary>The first component of type T (or a subtype), or null.</summary>
        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                    return found;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the named IEnumerator method of this behaviour as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            // Only the method-name form exists here, while Unity can also start a coroutine from
            // an IEnumerator.
            return Engine.StartCoroutine(this, methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// The parent can only be read here, while Unity's parent also has a setter, so reparent
        /// through SetParent.
        /// </summary>
        public Transform parent { get { return parentTransform; } }

        /// <summary>
        /// Only the two-argument form exists here, while Unity also has SetParent(Transform), which
        /// keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        /// <summary>Turns forward (+z) toward the point, keeping up as near +y as it can.</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
                rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
    }
}
