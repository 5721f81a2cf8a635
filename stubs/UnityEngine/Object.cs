// Stand-in for the Unity engine's object model: UnityEngine.Object, GameObject, Component,
// Behaviour and MonoBehaviour, with Instantiate, Destroy, Find and SendMessage. The life cycle
// that drives the scripts (Awake, Start, the updates, coroutines) is run by Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;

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

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        private static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<Component>();
            GameObject copy = CloneNode(source, map, pairs);
            copy.name = source.name + "(Clone)";

            // Script fields that Unity serializes and the engine components' state are copied once
            // every object of the copy exists, so references inside it point at the copies.
            for (int i = 0; i < pairs.Count; i++)
            {
                CopyFields(pairs[i], (Component)map[pairs[i]], map);
            }

            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }

            if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }

            Engine.AwakeTree(copy);
            return (T)map[original];
        }

        private static GameObject CloneNode(GameObject source, Dictionary<object, object> map, List<Component> pairs)
        {
            GameObject copy = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;

            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }

                var added = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(added);
                map[component] = added;
                pairs.Add(component);
            }

            foreach (Transform child in source.transform.children)
            {
                CloneNode(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Scripts keep their public fields (and enabled); engine components keep all their state.
            bool script = from is MonoBehaviour;

            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour))
                {
                    continue;
                }

                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.Attributes & FieldAttributes.NotSerialized) == 0 && (!script || field.IsPublic || t == typeof(Behaviour)))
                    {
                        // For scripts only public fields are copied here, so a private field
                        // marked for serialization starts at its default in the copy, whereas
                        // Unity's Instantiate copies it; serializable class values other than
                        // arrays and generic lists are also shared by reference here instead of
                        // being duplicated as Unity does.
                        field.SetValue(to, Remap(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            // Each Material field gets its own copy in this stub, while Unity's Instantiate keeps
            // pointing at the same material asset.
            if (value is Material material)
            {
                return material.Copy();
            }

            if (value is Object o)
            {
                return map.TryGetValue(o, out object copy) ? copy : o;
            }

            if (value is Array array)
            {
                var copy = (Array)array.Clone();

                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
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

            return value;
        }

        /// <summary>
        /// Destroys a GameObject (with its children) or a component at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.doomed.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // A component or child object marks its whole root here, while Unity applies
            // DontDestroyOnLoad only to root objects or components on them.
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Component
        {
            return new List<T>(Engine.Active<T>(includeInactive)).ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Component component in Engine.Active<Component>())
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }

            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;
        internal bool keptOnLoad;

        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        /// <summary>
        /// A UI object passes typeof(RectTransform) so that its transform is a RectTransform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);

            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }

            active = value;

            if (value)
            {
                Engine.AwakeTree(this);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);

            if (component is MonoBehaviour behaviour && !asset)
            {
                Engine.behaviours.Add(behaviour);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);

            if (component is MonoBehaviour behaviour)
            {
                Engine.AwakeOne(behaviour);
            }

            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && !component.destroyed)
                {
                    return found;
                }
            }

            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();

            foreach (Component component in components)
            {
                if (component is T match && !component.destroyed)
                {
                    found.Add(match);
                }
            }

            return found.ToArray();
        }

        /// <summary>
        /// The name is matched only as a whole, so a path such as "Parent/Child", which Unity's
        /// GameObject.Find accepts, is not followed in this stub.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }

            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }

            return null;
        }

        /// <summary>
        /// Calls the named method, public or private, on every script of this object; the value is
        /// converted to the method's parameter type, or left out when the method takes none.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;

            foreach (Component component in components.ToArray())
            {
                MethodInfo method = component is MonoBehaviour ? Engine.Method(component.GetType(), methodName) : null;

                if (method == null)
                {
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();
                object[] args = new object[parameters.Length];

                if (parameters.Length == 1)
                {
                    Type type = parameters[0].ParameterType;
                    args[0] = value == null || type.IsInstanceOfType(value)
                        ? value
                        : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                }

                received = true;
                Engine.Call(component, method, args);
            }

            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool enabledState = true;

        public bool enabled
        {
            get { return enabledState; }
            // Setting enabled only stores the flag; Unity also calls OnEnable or OnDisable on the
            // script when the value changes.
            set { enabledState = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
