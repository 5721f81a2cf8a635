// Stand-in for the Unity player's frame loop (not Unity API): the host builds scenes, runs frames
// and quits through this class. It runs the scripts' messages in Unity's order: Awake, Start,
// FixedUpdate, physics, Update, coroutines, Invoke, LateUpdate, then the frame's Destroy calls
// (OnDestroy) and scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Game time of one frame (and one physics step) at a time scale of 1.
        /// </summary>
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static bool building;
        internal static double time;
        private static int frameCount;

        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Repeat> invokes = new List<Repeat>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double resumeAt;
            public int frame;
        }

        private class Repeat
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double next;
            public float rate;
        }

        /// <summary>
        /// Lists a scene in the build settings (in call order) with the host's code that builds it;
        /// a scene added again under the same name keeps its index.
        /// </summary>
        public static void AddScene(string name, Action build)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            var entry = new KeyValuePair<string, Action>(name, build);

            if (index >= 0)
            {
                scenes[index] = entry;
            }
            else
            {
                scenes.Add(entry);
            }
        }

        /// <summary>
        /// Takes an object the host built while building a scene out of it, as an asset for
        /// Instantiate: it is never updated nor found, and it is kept across loads.
        /// </summary>
        public static GameObject Prefab(GameObject gameObject)
        {
            MarkAsset(gameObject);
            objects.RemoveAll(o => o.asset);
            behaviours.RemoveAll(b => b.gameObject.asset);
            return gameObject;
        }

        private static void MarkAsset(GameObject gameObject)
        {
            gameObject.asset = true;

            foreach (Transform child in gameObject.transform.children)
            {
                MarkAsset(child.gameObject);
            }
        }

        /// <summary>
        /// Runs one frame of FrameTime game time scaled by Time.timeScale.
        /// </summary>
        public static void Step()
        {
            frameCount++;
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;

            StartPending();

            if (Time.deltaTime > 0)
            {
                ForEach("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
                StartPending();
            }

            ForEach("Update");
            RunRoutines();
            RunInvokes();
            ForEach("LateUpdate");
            Input.EndFrame();
            DestroyDoomed();
            SceneManager.LoadPending();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);

            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.awoken && !behaviour.destroyed)
                {
                    Call(behaviour, "OnApplicationQuit");
                }
            }
        }

        /// <summary>
        /// The components of that type on the scene's objects; callers take what they need before
        /// any of them adds or removes a component.
        /// </summary>
        internal static IEnumerable<T> Active<T>(bool includeInactive = false) where T : Component
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && (includeInactive || go.activeInHierarchy))
                {
                    foreach (Component component in go.components)
                    {
                        if (component is T found && !component.destroyed)
                        {
                            yield return found;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs Awake once for a script whose object is active, unless a scene is being built (the
        /// whole scene awakes after its build) or the object is an asset.
        /// </summary>
        internal static void AwakeOne(MonoBehaviour behaviour)
        {
            if (!building && !behaviour.awoken && !behaviour.gameObject.asset && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    AwakeOne(behaviour);
                }
            }

            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakeTree(child.gameObject);
            }
        }

        internal static void AwakeAll()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                AwakeOne(behaviour);
            }
        }

        private static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void StartPending()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.awoken && Runs(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
        }

        private static void ForEach(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && Runs(behaviour))
                {
                    Call(behaviour, message);
                }
            }
        }

        /// <summary>
        /// Sends a message to every awoken script of an object, enabled or not, as Unity does for
        /// collisions and triggers.
        /// </summary>
        internal static void Send(GameObject go, string message, object argument)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed)
                {
                    Call(behaviour, message, argument);
                }
            }
        }

        /// <summary>
        /// The script method of that name, public or private, taking at most one parameter.
        /// </summary>
        internal static MethodInfo Method(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);

            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name == name && method.GetParameters().Length <= 1)
                        {
                            found = method;
                            break;
                        }
                    }
                }

                methods[key] = found;
            }

            return found;
        }

        private static void Call(MonoBehaviour behaviour, string message, object argument = null)
        {
            MethodInfo method = Method(behaviour.GetType(), message);

            if (method != null)
            {
                Call(behaviour, method, method.GetParameters().Length == 1 ? new[] { argument } : new object[0]);
            }
        }

        /// <summary>
        /// An exception in a script is logged and the frame goes on, as in Unity.
        /// </summary>
        internal static void Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };

            if (Advance(routine))
            {
                routines.Add(routine);
            }

            return new Coroutine();
        }

        private static bool Advance(Routine routine)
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
                Debug.LogError(e);
                return false;
            }

            var wait = routine.body.Current as WaitForSeconds;
            routine.resumeAt = time + (wait != null ? wait.seconds : 0);
            routine.frame = frameCount;
            return true;
        }

        private static void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                // Coroutines end with their object, or when it is deactivated.
                if (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frameCount && time + 1e-6 >= routine.resumeAt && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate)
        {
            invokes.Add(new Repeat { owner = owner, method = Method(owner.GetType(), methodName), next = time + delay, rate = rate });
        }

        private static void RunInvokes()
        {
            foreach (Repeat repeat in invokes.ToArray())
            {
                if (repeat.owner.destroyed)
                {
                    invokes.Remove(repeat);
                }
                else if (time + 1e-6 >= repeat.next)
                {
                    if (Runs(repeat.owner))
                    {
                        Call(repeat.owner, repeat.method, new object[0]);
                    }

                    repeat.next += repeat.rate;

                    if (repeat.rate <= 0)
                    {
                        invokes.Remove(repeat);
                    }
                }
            }
        }

        private static void DestroyDoomed()
        {
            while (doomed.Count > 0)
            {
                Object target = doomed[0];
                doomed.RemoveAt(0);

                if (target is GameObject go)
                {
                    DestroyNow(go);
                }
                else if (target is Component component && !component.destroyed)
                {
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                }
            }

            Purge();
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }

            go.transform.parent?.children.Remove(go.transform);
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }

            foreach (Component component in go.components.ToArray())
            {
                DestroyComponent(component);
            }

            go.destroyed = true;
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken)
            {
                Call(behaviour, "OnDestroy");
            }

            component.destroyed = true;
        }

        internal static void Purge()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}
