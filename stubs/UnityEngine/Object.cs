// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour,
// Transform): plain C# objects that the Engine stand-in runs. No native engine behind them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal Object Copy() { return (Object)MemberwiseClone(); }

        public static GameObject Instantiate(GameObject original) { return Engine.Clone(original, null); }

        /// <summary>The clone keeps its local position under the new parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) { return Engine.Clone(original, parent); }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored in this stub, unlike Unity, which gives the clone
            // that rotation.
            return Engine.Clone(original, null, position);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { Engine.Destroy(obj as GameObject); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            gameObject.transform.root.gameObject.persistent = true;
        }

        /// <summary>Components of active objects of the loaded scenes.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.FindComponents<T>(false);
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool isActive = true, isPrefab, persistent, destroyed;
        internal int scene;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.components.Add(new Transform { owner = this });
            Engine.Register(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return isActive; } }

        public bool activeInHierarchy
        {
            get { return isActive && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsPrefab { get { return transform.root.gameObject.isPrefab; } }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            isActive = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.Wake(this);
            }
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Adds the [RequireComponent] types first where none is there yet.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null && !require.type.IsAbstract)
                {
                    AddComponent(require.type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            if (component is Transform)
            {
                transform.ReplaceWith((Transform)component);
                return component;
            }
            components.Add(component);
            if (component is MonoBehaviour && !Engine.building && !IsPrefab && activeInHierarchy)
            {
                Engine.Awake((MonoBehaviour)component);
            }
            return component;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>(false);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>The object's own and its children's; inactive children only when included.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var found = new List<T>(components.FindAll(c => c is T).ConvertAll(c => (T)c));
            foreach (Transform child in transform.children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T component = t.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>An active object of the loaded scenes with that name, or null.</summary>
        public static GameObject Find(string name) { return Engine.Find(name); }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T GetComponentInParent<T>() where T : Component { return owner.GetComponentInParent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield now, then once a frame after Update.</summary>
        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
    }

    /// <summary>World position is the parent's position plus localPosition; no rotation or scale.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        /// <summary>
        /// This is always the identity in this stub and has no setter, unlike Unity, where a
        /// Transform keeps its own rotation that can be read and set.
        /// </summary>
        public Quaternion localRotation { get { return Quaternion.identity; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>Setting it keeps the world position.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                SetParent(value);
                position = worldPosition;
            }
        }

        internal void SetParent(Transform value)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = value;
            if (value != null)
            {
                value.children.Add(this);
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public Transform GetChild(int index) { return children[index]; }

        public void Translate(Vector3 translation) { position += translation; }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return gameObject;
            foreach (Transform child in children.ToArray())
            {
                foreach (GameObject gameObject in child.Hierarchy())
                {
                    yield return gameObject;
                }
            }
        }

        /// <summary>A RectTransform takes the place of the plain Transform, as in the engine.</summary>
        internal void ReplaceWith(Transform replacement)
        {
            replacement.localPosition = localPosition;
            replacement.children = children;
            children.ForEach(child => child.parentTransform = replacement);
            replacement.parentTransform = parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
            }
            gameObject.components[0] = replacement;
        }
    }

    /// <summary>
    /// This stub's constructor takes a single type, while Unity's attribute also has constructors
    /// that take two or three required types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) { this.type = type; }
    }
}
