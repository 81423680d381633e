// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// not Unity. Objects live in one in-memory world that EngineLoop steps; messages are found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the world holds; a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Only the same reference counts as equal here, so a destroyed object's Equals(null) is
        /// false, while Unity's Equals treats it as null, as == does.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Deep-copies the original's object with its children and components; references inside
        /// the copy are pointed at the copies. The copy keeps its local position under parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (Object o in map.Values)
            {
                if (o is Component component)
                {
                    RemapFields(component, map);
                }
            }
            copy.transform.SetParentLocal(parent);
            copy.UpdateActivation();
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, where Unity's Instantiate adds "(Clone)" to it.
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.eulerAngles = source.transform.eulerAngles;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                foreach (FieldInfo field in SerializedFields(component.GetType()))
                {
                    field.SetValue(clone, field.GetValue(component));
                }
                if (component is Behaviour b)
                {
                    ((Behaviour)clone).enabledValue = b.enabledValue;
                }
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParentLocal(copy.transform);
            }
            return copy;
        }

        private static void RemapFields(Component component, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                field.SetValue(component, Remap(field.GetValue(component), map));
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Events.UnityEvent)
            {
                // Listeners added at run time are not copied, as in Unity.
                return Activator.CreateInstance(value.GetType());
            }
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other value, including an instance of a plain serializable class, is shared by
            // reference between original and copy here, where Unity's Instantiate gives the copy
            // its own instance.
            return value;
        }

        /// <summary>
        /// The fields Unity copies, from the component's own type down to Component.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Unity's rule for a field it saves and copies: public and not NonSerialized, or
        /// SerializeField.
        /// </summary>
        internal static bool IsSerialized(FieldInfo field)
        {
            // Readonly fields and fields of types Unity cannot serialize, such as dictionaries,
            // also pass this check, though Unity neither saves nor copies them.
            return (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute))) || field.IsDefined(typeof(SerializeField));
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineLoop.pendingDestroy.Add(obj);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string can be set as the tag here, while Unity throws for a tag that is not defined
        /// in the project.
        /// </summary>
        public string tag = "Untagged";
        internal bool activeSelfValue = true;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelfValue = value;
            UpdateActivation();
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable to the behaviours of this object and its children
        /// whose activity in the hierarchy changed.
        /// </summary>
        internal void UpdateActivation()
        {
            foreach (Component component in components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    behaviour.UpdateRunning();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.UpdateActivation();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour)
            {
                behaviour.UpdateRunning();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Inactive objects are searched too, while Unity's GetComponentInChildren without
        /// arguments returns only components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// A component goes by its object's name.
        /// </summary>
        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    /// <summary>
    /// A component that can be switched on and off; runs its messages while enabled and active.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;
        internal bool running;
        internal bool started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                enabledValue = value;
                UpdateRunning();
            }
        }

        internal void UpdateRunning()
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                if (running)
                {
                    running = false;
                    EngineLoop.StopCoroutines(this);
                    SendMessage("OnDisable");
                }
                return;
            }
            if (!awoken)
            {
                awoken = true;
                EngineLoop.behaviours.Add(this);
                SendMessage("Awake");
            }
            bool run = enabledValue && gameObject.activeInHierarchy;
            if (run != running)
            {
                running = run;
                SendMessage(run ? "OnEnable" : "OnDisable");
            }
        }

        internal void SendMessage(string method)
        {
            EngineLoop.Call(this, method);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.PendingInvoke { Target = this, Method = methodName, Due = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.invokes.RemoveAll(i => i.Target == this && i.Method == methodName);
        }
    }
}
