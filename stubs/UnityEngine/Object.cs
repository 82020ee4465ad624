// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform.
// Objects, their hierarchy, their lifecycle (through Engine) and Instantiate; no rendering and no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Unity delays destruction until after the current frame's updates; this stub acts at
        /// once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.SetActive(false);
                gameObject.transform.SetParent(null);
                Engine.Forget(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                    Engine.Disable(behaviour);
                component.gameObject.components.Remove(component);
                Engine.behaviours.Remove(component as MonoBehaviour);
                component.destroyed = true;
            }
            else if ((object)obj != null)
                obj.destroyed = true;
        }

        // Copies the GameObject with its children and components; references inside the copy point at the copy.
        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, original.transform.position, Quaternion.identity);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, null, map);

            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component))
                    continue;

                // Only public fields are copied, where Unity copies every serialized field,
                // private ones marked for serialization included.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    object value = field.GetValue(pair.Key);
                    if (value is Object o && map.ContainsKey(o))
                        value = map[o];
                    field.SetValue(pair.Value, value);
                }
            }

            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is GameObject gameObject)
                    ((GameObject)pair.Value).activeSelf = gameObject.activeSelf;
            }

            copy.transform.position = position;

            if (Engine.loaded && copy.activeInHierarchy)
                Engine.Propagate(copy, true, true);

            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, where Unity names the root of a clone with
            // (Clone) appended.
            GameObject copy = new GameObject(original.name, original.transform.GetType());
            copy.activeSelf = false;
            copy.transform.SetParent(parent);
            map[original] = copy;
            map[original.transform] = copy.transform;

            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                    map[component] = copy.AddComponent(component.GetType());
            }

            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, copy.transform, map);

            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // A GameObject made with typeof(RectTransform) among its components has a RectTransform for its transform.
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            activeSelf = true;
            transform = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);

            foreach (Type type in componentTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                    return found;
            }

            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.Find(x => type.IsInstanceOfType(x));
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);

            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);

                if (Engine.loaded && activeInHierarchy)
                    Engine.Enable(behaviour);
            }

            return component;
        }

        // Runs OnEnable or OnDisable on every behaviour below whose activeInHierarchy changes.
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;

            activeSelf = value;

            if (Engine.loaded && (transform.parent == null || transform.parent.gameObject.activeInHierarchy))
                Engine.Propagate(this, value, true);
        }

        public static GameObject Find(string name)
        {
            // Only whole names match here; Unity also takes a path with slashes and walks the
            // hierarchy.
            return Engine.objects.Find(x => x.name == name && x.activeInHierarchy);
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

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        // Runs to the first yield at once; the rest runs in the frames after, until the GameObject goes inactive.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // There is no check that the GameObject is active, where Unity refuses to start a
            // coroutine on an inactive one and logs an error.
            Coroutine coroutine = new Coroutine();
            coroutine.owner = this;
            coroutine.stack.Push(routine);
            Engine.coroutines.Add(coroutine);
            Engine.Resume(coroutine);
            return coroutine;
        }
    }

    // Positions add up along the parents; there is no rotation.
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Vector3 position
        {
            // A parent's scale does not touch the child's offset here, unlike Unity, where it
            // multiplies it.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// The local position is kept, so the world position moves; Unity's SetParent keeps the
        /// world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if ((object)parentTransform != null)
                parentTransform.children.Remove(this);

            parentTransform = newParent;

            if ((object)newParent != null)
                newParent.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    // The anchored position is the local position, as with centred anchors.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
