// Stand-in for the Unity engine loop: scene building and loading, the message life cycle
// (Awake, Start, Update, LateUpdate, OnDestroy, OnApplicationPause) called by reflection,
// coroutines, deferred destruction, Instantiate and the record of side effects. The host's side
// drives it through StandIn.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the Awake, Start, Update, LateUpdate, OnDestroy and OnApplicationPause messages,
    /// coroutines, deferred destruction and scene loads, and does so only when the host calls
    /// Frame; unlike Unity, it sends no OnEnable, OnDisable or FixedUpdate.
    /// </summary>
    internal static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static string ActiveScene = "Untitled";
        internal static readonly List<string> loadedScenes = new List<string>();

        private static int building;
        private static readonly List<MonoBehaviour> deferredAwake = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static string pendingScene;
        private static bool pendingAdditive;
        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        /// <summary>Actions the stand-ins queue for the start of the next frame (store and ad callbacks).</summary>
        internal static readonly List<Action> nextFrame = new List<Action>();

        /// <summary>Called by Reset so each stand-in can clear its own static state.</summary>
        internal static event Action Resetting;

        internal static void Reset()
        {
            roots.Clear();
            sceneBuilders.Clear();
            loadedScenes.Clear();
            ActiveScene = "Untitled";
            building = 0;
            deferredAwake.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            nextFrame.Clear();
            Time.Reset();
            Input.Reset();
            Resetting?.Invoke();
        }

        #region Objects

        /// <summary>Every object of the loaded scenes and of DontDestroyOnLoad, parents before children.</summary>
        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
            {
                if (root.sceneName != null && !root.destroyed)
                    Collect(root, all);
            }
            return all;
        }

        private static void Collect(GameObject gameObject, List<GameObject> all)
        {
            all.Add(gameObject);
            foreach (Transform child in gameObject.transform.children)
                Collect(child.gameObject, all);
        }

        internal static List<T> LiveComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in LiveObjects())
                found.AddRange(gameObject.GetComponents<T>());
            return found;
        }

        /// <summary>After SetActive or a new parent: wakes what became active, stops the coroutines of what did not.</summary>
        internal static void HierarchyChanged(GameObject gameObject)
        {
            List<GameObject> subtree = new List<GameObject>();
            Collect(gameObject, subtree);
            foreach (GameObject member in subtree)
            {
                bool active = member.activeInHierarchy;
                foreach (MonoBehaviour behaviour in member.GetComponents<MonoBehaviour>())
                {
                    // An object becoming active gets only its first Awake here, and one becoming
                    // inactive only loses its coroutines; Unity also sends OnEnable and OnDisable
                    // on each such change.
                    if (active)
                        Awaken(behaviour);
                    else
                        StopCoroutines(behaviour);
                }
            }
        }

        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (behaviour.awoken)
                return;
            if (building > 0)
            {
                if (!deferredAwake.Contains(behaviour))
                    deferredAwake.Add(behaviour);
                return;
            }
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        /// <summary>Builds objects with Awake held back until the whole build is done, as a scene loads.</summary>
        internal static void Build(Action builder)
        {
            building++;
            try
            {
                builder();
            }
            finally
            {
                building--;
            }
            if (building > 0)
                return;
            List<MonoBehaviour> waiting = new List<MonoBehaviour>(deferredAwake);
            deferredAwake.Clear();
            foreach (MonoBehaviour behaviour in waiting)
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    Awaken(behaviour);
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CloneTree(original, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Value is Component component && !(component is Transform))
                        Remap(component, map);
                }
                HierarchyChanged(copy);
            });
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name, ActiveScene);
            copy.tag = original.tag;
            copy.activeFlag = original.activeFlag;
            map[original] = copy;
            if (original.transform is RectTransform rect)
            {
                RectTransform copyRect = new RectTransform();
                copyRect.sizeDelta = rect.sizeDelta;
                copy.components[0] = copyRect;
                copyRect.owner = copy;
                copy.transformComponent = copyRect;
            }
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            map[original.transform] = copy.transform;
            if (parent != null)
            {
                roots.Remove(copy);
                parent.children.Add(copy.transform);
                copy.transform.parentTransform = parent;
            }
            foreach (Component component in original.components)
            {
                if (component is Transform || component.destroyed)
                    continue;
                // Every field is copied, private and unserialized ones included; Unity's
                // Instantiate carries over only serialized fields, so its copies start other
                // fields from their initializers.
                Component clone = (Component)CopyMembers(component);
                clone.destroyed = false;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.awoken = false;
                    behaviour.started = false;
                }
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static object CopyMembers(object source)
        {
            return memberwiseClone.Invoke(source, null);
        }

        /// <summary>References inside the copied tree point at the copy; events are not carried over.</summary>
        private static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value == null)
                        continue;
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(component, null);
                    }
                    else if (value is Object reference)
                    {
                        if (map.TryGetValue(reference, out Object mapped))
                            field.SetValue(component, mapped);
                    }
                    else if (value is Array array && typeof(Object).IsAssignableFrom(field.FieldType.GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is Object item && map.TryGetValue(item, out Object mappedItem))
                                copy.SetValue(mappedItem, i);
                        }
                        field.SetValue(component, copy);
                    }
                    else if (value is IList list && field.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                    {
                        IList copy = (IList)Activator.CreateInstance(field.FieldType);
                        foreach (object item in list)
                            copy.Add(item is Object o && map.TryGetValue(o, out Object mappedItem) ? mappedItem : item);
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj == null || obj.destroyed)
                return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroyed)
                return;
            if (obj is GameObject gameObject)
            {
                List<GameObject> subtree = new List<GameObject>();
                Collect(gameObject, subtree);
                foreach (GameObject member in subtree)
                {
                    foreach (Component component in member.components.ToArray())
                        DestroyComponent(component);
                    member.destroyed = true;
                }
                if (gameObject.transform.parent != null)
                    gameObject.transform.parent.children.Remove(gameObject.transform);
                else
                    roots.Remove(gameObject);
            }
            else if (obj is Transform transform)
            {
                // A Transform passed here takes its whole GameObject with it; Unity refuses to
                // destroy a Transform component and logs an error instead.
                DestroyNow(transform.gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.destroyed)
                return;
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour);
                if (behaviour.awoken)
                    Send(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }

        #endregion

        #region Messages

        private static MethodInfo FindMessage(Type type, string message, int parameters)
        {
            string key = type.FullName + "." + message;
            if (messageCache.TryGetValue(key, out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == message && method.GetParameters().Length == parameters)
                    {
                        found = method;
                        break;
                    }
                }
            }
            messageCache[key] = found;
            return found;
        }

        /// <summary>Calls a message as Unity does: an exception is logged and the game goes on.</summary>
        internal static object Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Runs an action of the host's (a button press, a store callback) with the same error handling.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> running = new List<MonoBehaviour>();
            foreach (GameObject gameObject in LiveObjects())
            {
                if (!gameObject.activeInHierarchy)
                    continue;
                foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (behaviour.enabled && behaviour.awoken)
                        running.Add(behaviour);
                }
            }
            return running;
        }

        #endregion

        #region Frames

        internal static void Frame(float step)
        {
            Time.Advance(step);

            List<Action> queued = new List<Action>(nextFrame);
            nextFrame.Clear();
            foreach (Action action in queued)
                Guard(action);

            foreach (MonoBehaviour behaviour in Running())
            {
                if (behaviour.started || !behaviour.isActiveAndEnabled)
                    continue;
                behaviour.started = true;
                if (Send(behaviour, "Start") is IEnumerator routine && behaviour.gameObject.activeInHierarchy)
                    StartCoroutine(behaviour, routine);
            }
            foreach (MonoBehaviour behaviour in Running())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                    Send(behaviour, "Update");
            }
            RunCoroutines();
            foreach (MonoBehaviour behaviour in Running())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                    Send(behaviour, "LateUpdate");
            }
            EndOfFrame();
            Input.EndFrame();
        }

        private static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> pending in pendingDestroy.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    pendingDestroy.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadNow(scene, pendingAdditive);
            }
        }

        internal static void RequestScene(string name, bool additive)
        {
            Record("scene", "LoadScene " + name + (additive ? " (additive)" : string.Empty));
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pendingScene = name;
            pendingAdditive = additive;
        }

        internal static void LoadNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject root in roots.ToArray())
                {
                    if (root.sceneName != null && root.sceneName != DontDestroyScene)
                        DestroyNow(root);
                }
                loadedScenes.Clear();
                pendingDestroy.RemoveAll(p => p.Key.destroyed);
            }
            loadedScenes.Add(name);
            ActiveScene = name;
            Record("scene", "Loaded " + name);
            Build(sceneBuilders[name]);
        }

        internal static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour behaviour in Running())
                Send(behaviour, "OnApplicationPause", paused);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == owner)
                {
                    coroutine.done = true;
                    coroutines.Remove(coroutine);
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.done || coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                if (coroutine.Ready())
                    coroutine.Advance();
                if (coroutine.done)
                    coroutines.Remove(coroutine);
            }
        }

        #endregion

        #region Record

        internal static void Record(string kind, string text)
        {
            StandIn.Host.Events.Add(new StandIn.HostEvent(kind, text));
            StandIn.Host.Echo?.WriteLine("[" + kind + "] " + text);
        }

        #endregion
    }
}
