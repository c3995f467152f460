// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform). Plain C#: just enough for the game's own code to run
// as it would in the engine. The life cycle itself is driven by Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mirrors Unity's object classes in plain C# and hands the life cycle (Awake, coroutines,
    /// destruction, cloning) to Engine; several members keep fewer checks than Unity's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// No == operator or bool conversion is defined, so a destroyed object is still not null here;
    /// in Unity a destroyed object compares equal to null and tests false.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>Acts at the end of the frame; null does nothing.</summary>
        public static void Destroy(Object obj)
        {
            Engine.ScheduleDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.ScheduleDestroy(obj, t);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject gameObject)
                return Engine.Clone(gameObject);
            // A null original ends in a NullReferenceException here; Unity throws an
            // ArgumentException instead.
            Component component = (Component)original;
            GameObject copy = Engine.Clone(component.gameObject);
            return copy.components[component.gameObject.components.IndexOf(component)];
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject == null)
                return;
            if (gameObject.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            gameObject.sceneName = Engine.DontDestroyScene;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal string sceneName;
        internal bool activeFlag = true;

        /// <summary>
        /// Any string is accepted; Unity throws when the tag is not defined in its tag manager.
        /// </summary>
        public string tag = "Untagged";

        /// <summary>A new object is a root of the scene being built or shown.</summary>
        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Engine.ActiveScene)
        {
        }

        internal GameObject(string name, string scene)
        {
            this.name = name;
            sceneName = scene;
            transformComponent = new Transform();
            Attach(transformComponent);
            Engine.roots.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        /// <summary>Active itself, under active parents, in a loaded scene (a prefab is not).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                    return false;
                for (Transform t = transformComponent; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeFlag)
                        return false;
                    if (t.parent == null)
                        return t.gameObject.sceneName != null;
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
                return;
            activeFlag = value;
            Engine.HierarchyChanged(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            if (component.UsesRectTransform && !(transformComponent is RectTransform))
                UseRectTransform();
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
                Engine.Awaken(behaviour);
            return component;
        }

        private void UseRectTransform()
        {
            RectTransform rect = new RectTransform();
            rect.CopyFrom(transformComponent);
            components[components.IndexOf(transformComponent)] = rect;
            rect.owner = this;
            transformComponent = rect;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T match && !c.destroyed)
                    return match;
            }
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T match && !c.destroyed)
                    found.Add(match);
            }
            return found.ToArray();
        }

        /// <summary>Self first, then descendants; active objects only.</summary>
        public T GetComponentInChildren<T>() where T : class
        {
            if (!activeInHierarchy)
                return null;
            T own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in transformComponent.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive) where T : class
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transformComponent.children)
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        /// <summary>Active objects only, in every loaded scene.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in Engine.LiveObjects())
            {
                if (gameObject.name == name && gameObject.activeInHierarchy)
                    return gameObject;
            }
            return null;
        }

        /// <summary>Active objects only, in every loaded scene.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws a
            // UnityException.
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject gameObject in Engine.LiveObjects())
            {
                if (gameObject.tag == tag && gameObject.activeInHierarchy)
                    found.Add(gameObject);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        internal virtual bool UsesRectTransform
        {
            get { return false; }
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transformComponent; }
        }

        /// <summary>A component's name is its object's name.</summary>
        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so turning it on or off sends nothing; in Unity, enabled is a property
        /// whose changes send OnEnable and OnDisable.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && !destroyed && owner.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine to its first yield; refused on an inactive object, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
            localEulerAngles = other.localEulerAngles;
            parentTransform = other.parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (Transform child in children)
                child.parentTransform = this;
        }

        /// <summary>World position: the parents' offsets added up (the game uses no rotation or scale with it).</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent)
        {
            if (newParent == parentTransform)
                return;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Engine.roots.Remove(owner);
            // localPosition is kept as it is; Unity's SetParent keeps the world position by
            // default and changes localPosition to do so.
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                // An unparented object joins the active scene here; in Unity it stays in the scene
                // it was already in.
                owner.sceneName = Engine.ActiveScene;
                Engine.roots.Add(owner);
            }
            Engine.HierarchyChanged(owner);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException from the list here; Unity
            // throws a UnityException.
            return children[index];
        }

        /// <summary>Direct children by name, inactive ones included.</summary>
        public Transform Find(string n)
        {
            // A name holding '/' is compared whole here; Unity's Transform.Find reads it as a path
            // down through the children.
            foreach (Transform child in children)
            {
                if (child.name == n)
                    return child;
            }
            return null;
        }

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
