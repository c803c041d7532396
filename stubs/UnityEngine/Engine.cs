// Stand-in for the Unity engine's player loop. Not an engine API: the host (example/) calls
// RegisterScene, RegisterResource, Prefab and Frame, as the engine's player would run a build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> resources = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static List<Routine> routines = new List<Routine>();
        static readonly List<GameObject> toDestroy = new List<GameObject>();
        static List<Action> nextFrame = new List<Action>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static AsyncOperation pendingLoad;
        static string pendingScene;
        static int currentScene;

        internal static bool building;
        internal static string activeScene = "";
        internal static int frameCount;
        internal static float levelLoadTime;

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Makes the object a prefab and lets Resources.Load find it by name.</summary>
        public static void RegisterResource(string name, GameObject prefab)
        {
            resources[name] = Prefab(prefab);
        }

        /// <summary>Takes the object out of the scene: no messages, not found, only cloned.</summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.isPrefab = true;
            return gameObject;
        }

        internal static GameObject Resource(string name)
        {
            GameObject prefab;
            return resources.TryGetValue(name, out prefab) ? prefab : null;
        }

        internal static void Register(GameObject gameObject)
        {
            gameObject.scene = currentScene;
            objects.Add(gameObject);
        }

        /// <summary>Input, Start, physics, Update, coroutines, LateUpdate, destroys, scene load.</summary>
        public static void Frame()
        {
            frameCount++;
            Input.NextFrame();
            List<Action> actions = nextFrame;
            nextFrame = new List<Action>();
            actions.ForEach(action => action());
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && behaviour.awoken)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            Physics();
            SendToStarted("Update");
            RunCoroutines();
            SendToStarted("LateUpdate");
            foreach (GameObject gameObject in toDestroy.ToArray())
            {
                DestroyNow(gameObject);
            }
            toDestroy.Clear();
            LoadPendingScene();
        }

        /// <summary>For the other stand-ins: runs the action at the start of the next frame.</summary>
        internal static void OnNextFrame(Action action) { nextFrame.Add(action); }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (gameObject.activeInHierarchy && !gameObject.IsPrefab)
                {
                    behaviours.AddRange(gameObject.components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c));
                }
            }
            return behaviours;
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, message);
                }
            }
        }

        /// <summary>Calls the message method, public or not, of the class or a base class.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            string key = behaviour.GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = Array.Find(type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                            m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + key + "\n" + e.InnerException.StackTrace);
            }
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        internal static void Wake(GameObject root)
        {
            foreach (GameObject gameObject in root.transform.Hierarchy())
            {
                if (gameObject.activeInHierarchy && !gameObject.IsPrefab)
                {
                    foreach (Component component in gameObject.components.ToArray())
                    {
                        if (component is MonoBehaviour && !((MonoBehaviour)component).awoken)
                        {
                            Awake((MonoBehaviour)component);
                        }
                    }
                }
            }
        }

        internal static GameObject Find(string name)
        {
            return objects.Find(o => o.name == name && o.activeInHierarchy && !o.IsPrefab);
        }

        internal static T[] FindComponents<T>(bool all) where T : Component
        {
            var found = new List<T>();
            foreach (GameObject gameObject in objects)
            {
                if (all || (gameObject.activeInHierarchy && !gameObject.IsPrefab))
                {
                    found.AddRange(gameObject.components.FindAll(c => c is T).ConvertAll(c => (T)c));
                }
            }
            return found.ToArray();
        }

        /// <summary>Clones the object with its children and components; references inside the
        /// original point at the clone's parts.</summary>
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position = null)
        {
            var map = new Dictionary<Object, Object>();
            foreach (GameObject part in original.transform.Hierarchy())
            {
                GameObject copy = (GameObject)part.Copy();
                map[part] = copy;
                foreach (Component component in part.components)
                {
                    Component componentCopy = (Component)component.Copy();
                    if (componentCopy is MonoBehaviour)
                    {
                        ((MonoBehaviour)componentCopy).awoken = ((MonoBehaviour)componentCopy).started = false;
                    }
                    map[component] = componentCopy;
                }
            }
            foreach (Object copy in map.Values)
            {
                Relink(copy, map);
            }
            GameObject clone = (GameObject)map[original];
            clone.name = original.name + "(Clone)";
            clone.isPrefab = clone.persistent = false;
            clone.transform.SetParent(null);
            clone.transform.SetParent(parent);
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
            }
            foreach (GameObject part in clone.transform.Hierarchy())
            {
                Register(part);
            }
            if (!building)
            {
                Wake(clone);
            }
            return clone;
        }

        static void Relink(Object copy, Dictionary<Object, Object> map)
        {
            for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(copy);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                    {
                        field.SetValue(copy, mapped);
                    }
                    else if (value is IList && !(value is Array && !typeof(Object).IsAssignableFrom(value.GetType().GetElementType())))
                    {
                        IList list = (IList)value;
                        IList listCopy = value is Array ? Array.CreateInstance(value.GetType().GetElementType(), list.Count)
                                : (IList)Activator.CreateInstance(value.GetType());
                        for (int i = 0; i < list.Count; i++)
                        {
                            object item = list[i] is Object && map.ContainsKey((Object)list[i]) ? map[(Object)list[i]] : list[i];
                            if (value is Array)
                            {
                                listCopy[i] = item;
                            }
                            else
                            {
                                listCopy.Add(item);
                            }
                        }
                        field.SetValue(copy, listCopy);
                    }
                }
            }
        }

        internal static void Destroy(GameObject gameObject)
        {
            if (gameObject != null && !toDestroy.Contains(gameObject))
            {
                toDestroy.Add(gameObject);
            }
        }

        static void DestroyNow(GameObject root)
        {
            foreach (GameObject gameObject in root.transform.Hierarchy())
            {
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (component is MonoBehaviour && ((MonoBehaviour)component).awoken && !gameObject.destroyed)
                    {
                        Send((MonoBehaviour)component, "OnDestroy");
                    }
                }
                gameObject.destroyed = true;
                objects.Remove(gameObject);
            }
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
            root.transform.SetParent(null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Step(routine))
            {
                routines.Add(routine);
            }
        }

        static bool Step(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + routine.owner.GetType().Name);
                return false;
            }
            if (routine.body.Current is WaitForSeconds)
            {
                routine.resumeAt = Time.time + ((WaitForSeconds)routine.body.Current).seconds;
            }
            return true;
        }

        static void RunCoroutines()
        {
            List<Routine> running = routines;
            routines = new List<Routine>();
            foreach (Routine routine in running)
            {
                object waitingOn = routine.body.Current;
                if (routine.owner.gameObject.destroyed || !routine.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Only WaitForSeconds and WWW hold a coroutine back here. Any other yielded value,
                // including a Coroutine from a nested StartCoroutine, resumes it on the next
                // frame, whereas Unity waits for a yielded coroutine to finish.
                bool ready = waitingOn is WaitForSeconds ? Time.time >= routine.resumeAt
                        : !(waitingOn is WWW) || !((WWW)waitingOn).keepWaiting;
                if (!ready || Step(routine))
                {
                    routines.Add(routine);
                }
            }
        }

        /// <summary>Rigidbodies move by their velocity; boxes that start to overlap raise
        /// OnTriggerEnter2D (either is a trigger) or OnCollisionEnter2D on both objects.</summary>
        static void Physics()
        {
            // Bodies move by velocity times the frame's deltaTime once per frame, with no gravity,
            // drag or separation. Unity steps dynamic Rigidbody2D bodies on the fixed timestep,
            // pulls them down with a default gravity scale of 1 and pushes solid colliders apart.
            foreach (Rigidbody2D body in FindComponents<Rigidbody2D>(false))
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            BoxCollider2D[] boxes = FindComponents<BoxCollider2D>(false);
            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
            {
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (a.gameObject == b.gameObject || !Overlap(a, b))
                    {
                        continue;
                    }
                    touching.Add((a, b));
                    // Pairs that were already touching last frame are skipped, so each overlap
                    // raises only an enter message. Unity also sends stay and exit messages, which
                    // never come here.
                    if (contacts.Contains((a, b)))
                    {
                        continue;
                    }
                    // Any two overlapping boxes raise messages here, while Unity raises trigger
                    // and collision messages only when at least one of the pair has a Rigidbody2D.
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendToAll(a.gameObject, "OnTriggerEnter2D", b);
                        SendToAll(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        SendToAll(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                        SendToAll(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }
            contacts = touching;
        }

        static void SendToAll(GameObject gameObject, string message, object arg)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour)
                {
                    Send((MonoBehaviour)component, message, arg);
                }
            }
        }

        internal static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            // Boxes are centred on the transform position at their given size, ignoring the
            // collider offset and the transform's scale and rotation, all of which Unity applies.
            Vector3 distance = a.transform.position - b.transform.position;
            return Math.Abs(distance.x) < (a.size.x + b.size.x) / 2 && Math.Abs(distance.y) < (a.size.y + b.size.y) / 2;
        }

        /// <summary>Null and an error for a scene that the host did not register.</summary>
        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            pendingScene = name;
            pendingLoad = new AsyncOperation();
            return pendingLoad;
        }

        /// <summary>Progress rises over three frames; the next one swaps the scenes.</summary>
        static void LoadPendingScene()
        {
            if (pendingLoad == null)
            {
                return;
            }
            if (pendingLoad.progress < 0.9f)
            {
                pendingLoad.progress = Math.Min(0.9f, pendingLoad.progress + 0.3f);
                return;
            }
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (gameObject.transform.parent == null && gameObject.scene != 0 && !gameObject.persistent && !gameObject.destroyed)
                {
                    DestroyNow(gameObject);
                }
            }
            AsyncOperation load = pendingLoad;
            pendingLoad = null;
            building = true;
            currentScene++;
            sceneBuilders[pendingScene]();
            building = false;
            activeScene = pendingScene;
            levelLoadTime = Time.time;
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (gameObject.scene == currentScene && gameObject.transform.parent == null)
                {
                    Wake(gameObject);
                }
            }
            load.progress = 1f;
            load.isDone = true;
        }
    }
}
