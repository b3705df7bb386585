// Stand-in for the game engine: the player loop that a host steps one frame at a time (life-cycle messages,
// fixed steps, coroutines, delayed calls, destruction, time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Phase
        {
            FixedUpdate,
            Coroutines,
            EndOfFrame
        }

        private sealed class ScheduledInvoke
        {
            public MonoBehaviour target;
            public string methodName;
            public double time;
        }

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<ScheduledInvoke> invokes = new List<ScheduledInvoke>();
        private static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<GameObject> deferred = new List<GameObject>();
        private static readonly HashSet<GameObject> deferredSet = new HashSet<GameObject>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        private static int deferDepth;
        private static bool quitNotified;

        /// <summary>Seconds that one Step advances time by (unscaled).</summary>
        public static float FrameStep { get; set; } = 1f / 60f;

        /// <summary>Set by Application.Quit; the host stops stepping.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Raised after each fixed step's FixedUpdate calls, for the physics stand-in.</summary>
        public static event Action AfterFixedUpdate;

        public static void Step()
        {
            SceneManager.ProcessPending();
            Time.frameCount++;
            Time.frameUnscaledDeltaTime = FrameStep;
            Time.frameDeltaTime = FrameStep * Time.timeScale;
            Time.unscaledTimeValue += FrameStep;
            Time.scaledTime += Time.frameDeltaTime;
            RunTimedDestroys();
            RunStarts();
            // Fixed steps run until fixed time catches up with scaled time, with no cap, and the
            // frame delta above is not clamped either; Unity clamps a frame's delta to
            // Time.maximumDeltaTime, so a large FrameStep or timeScale gives more FixedUpdate
            // calls per frame here than Unity would.
            while (Time.fixedDeltaTime > 0f && Time.fixedTimeValue + Time.fixedDeltaTime <= Time.scaledTime + 1e-9)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    RunMessage("FixedUpdate");
                    AfterFixedUpdate?.Invoke();
                    RunCoroutines(Phase.FixedUpdate);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
                FlushDestroys();
            }
            RunStarts();
            RunMessage("Update");
            FlushDestroys();
            RunInvokes();
            RunCoroutines(Phase.Coroutines);
            FlushDestroys();
            RunMessage("LateUpdate");
            FlushDestroys();
            RunCoroutines(Phase.EndOfFrame);
            FlushDestroys();
            Input.EndFrame();
            if (QuitRequested && !quitNotified)
            {
                quitNotified = true;
                foreach (Behaviour behaviour in behaviours.ToArray())
                {
                    if (!behaviour.isDestroyed)
                    {
                        Call(behaviour, "OnApplicationQuit");
                    }
                }
            }
        }

        /// <summary>
        /// Destroys every object and clears scenes, time, coroutines, the quit flag and the vendor
        /// stand-ins' state, as a new process has them (for tests).
        /// </summary>
        public static void Reset()
        {
            // Again while the destroyed ones' OnDestroy made new objects (a pool's delayed release).
            for (int count = -1; count != GameObjects.Count; )
            {
                count = GameObjects.Count;
                foreach (GameObject go in GameObjects.ToArray())
                {
                    if (!go.isDestroyed && go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            GameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            timedDestroys.Clear();
            pendingDestroys.Clear();
            deferred.Clear();
            deferredSet.Clear();
            deferDepth = 0;
            QuitRequested = false;
            FrameStep = 1f / 60f;
            quitNotified = false;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Application.Reset();
            Screen.SetResolution(1920, 1080, true);
            Rewired.ReInput.Reset();
            FMODUnity.RuntimeManager.Reset();
            I2.Loc.LocalizationManager.Reset();
            Steamworks.SteamClient.Shutdown();
            Steamworks.SteamUserStats.Reset();
        }

        internal static void Register(GameObject go)
        {
            GameObjects.Add(go);
            if (deferDepth > 0)
            {
                deferred.Add(go);
                deferredSet.Add(go);
            }
        }

        /// <summary>Holds Awake/OnEnable of the objects made until the matching EndDefer (fields are set first).</summary>
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
            {
                return;
            }
            GameObject[] made = deferred.ToArray();
            deferred.Clear();
            deferredSet.Clear();
            foreach (GameObject go in made)
            {
                if (!go.isDestroyed && go.activeInHierarchy)
                {
                    foreach (Component component in go.components.ToArray())
                    {
                        if (component is Behaviour behaviour && go.activeInHierarchy)
                        {
                            Activate(behaviour);
                        }
                    }
                }
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is Behaviour behaviour)
            {
                behaviours.Add(behaviour);
                if (!deferredSet.Contains(component.gameObject) && component.gameObject.activeInHierarchy)
                {
                    Activate(behaviour);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (deferredSet.Contains(behaviour.gameObject))
            {
                return;
            }
            if (behaviour.enabled)
            {
                Activate(behaviour);
            }
            else
            {
                Deactivate(behaviour);
            }
        }

        internal static void HierarchyActiveChanged(GameObject root, bool nowActive)
        {
            List<GameObject> affected = new List<GameObject>();
            CollectActive(root, affected);
            foreach (GameObject go in affected)
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (!(component is Behaviour behaviour) || deferredSet.Contains(go))
                    {
                        continue;
                    }
                    if (nowActive && go.activeInHierarchy)
                    {
                        Activate(behaviour);
                    }
                    else if (!nowActive)
                    {
                        Deactivate(behaviour);
                        if (behaviour is MonoBehaviour script)
                        {
                            StopCoroutines(script, null);
                        }
                    }
                }
            }
        }

        internal static void ScriptableCreated(ScriptableObject instance)
        {
            Call(instance, "Awake");
            Call(instance, "OnEnable");
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
            }
            else if (!obj.destroyPending)
            {
                obj.destroyPending = true;
                pendingDestroys.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    obj.destroyPending = false;
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                    break;
                case ScriptableObject scriptable:
                    Call(scriptable, "OnDisable");
                    Call(scriptable, "OnDestroy");
                    obj.isDestroyed = true;
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObjects)
            {
                if (go.isDestroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component component in go.components)
                {
                    if (!component.isDestroyed && type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (coroutine.owner == owner && (routine == null || coroutine.routine == routine))
                {
                    coroutine.Stop();
                }
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string methodName, float delay)
        {
            invokes.Add(new ScheduledInvoke { target = target, methodName = methodName, time = Time.timeAsDouble + delay });
        }

        /// <summary>Calls the named method (any visibility, no or one parameter) if the script has one.</summary>
        internal static bool CallMessage(Object target, string methodName, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, true);
            if (method == null)
            {
                return false;
            }
            Invoke(target, method, method.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        private static void Call(Object target, string methodName)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, false);
            if (method == null)
            {
                return;
            }
            object result = Invoke(target, method, null);
            // Any message whose method returns IEnumerator is started as a coroutine, Awake and
            // Update included; Unity does this for Start and some event messages, but Awake and
            // Update cannot be coroutines there.
            if (result is IEnumerator routine && target is MonoBehaviour script && !script.isDestroyed && script.gameObject.activeInHierarchy)
            {
                StartCoroutine(script, routine);
            }
        }

        private static object Invoke(Object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName, bool allowArgument)
        {
            if (methods.TryGetValue((type, methodName, allowArgument), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(Behaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = method.GetParameters().Length;
                    if (method.Name == methodName && (count == 0 || (allowArgument && count == 1)) && !method.ContainsGenericParameters)
                    {
                        found = method;
                        break;
                    }
                }
            }
            methods[(type, methodName, allowArgument)] = found;
            return found;
        }

        private static void Activate(Behaviour behaviour)
        {
            if (behaviour.isDestroyed)
            {
                return;
            }
            if (!behaviour.awakeCalled)
            {
                behaviour.awakeCalled = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableCalled && !behaviour.isDestroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableCalled = true;
                Call(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(Behaviour behaviour)
        {
            if (behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                Call(behaviour, "OnDisable");
            }
        }

        private static void CollectActive(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    CollectActive(child.gameObject, list);
                }
            }
        }

        private static void CollectAll(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectAll(child.gameObject, list);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                HierarchyActiveChanged(go, false);
            }
            List<GameObject> all = new List<GameObject>();
            CollectAll(go, all);
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            foreach (GameObject member in all)
            {
                foreach (Component component in member.components.ToArray())
                {
                    DestroyComponent(component);
                }
                member.isDestroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour)
            {
                Deactivate(behaviour);
                if (behaviour.awakeCalled)
                {
                    Call(behaviour, "OnDestroy");
                }
                if (behaviour is MonoBehaviour script)
                {
                    StopCoroutines(script, null);
                    invokes.RemoveAll(i => i.target == script);
                }
            }
            component.isDestroyed = true;
        }

        private static void FlushDestroys()
        {
            if (pendingDestroys.Count == 0)
            {
                return;
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            GameObjects.RemoveAll(go => go.isDestroyed);
            behaviours.RemoveAll(b => b.isDestroyed);
        }

        private static void RunTimedDestroys()
        {
            foreach (KeyValuePair<Object, double> entry in timedDestroys.ToArray())
            {
                if (entry.Value <= Time.timeAsDouble + 1e-6)
                {
                    timedDestroys.Remove(entry);
                    if (entry.Key)
                    {
                        ScheduleDestroy(entry.Key, 0f);
                    }
                }
            }
        }

        private static void RunStarts()
        {
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.startCalled && behaviour.enableCalled && !behaviour.isDestroyed)
                {
                    behaviour.startCalled = true;
                    Call(behaviour, "Start");
                }
            }
            FlushDestroys();
        }

        private static void RunMessage(string methodName)
        {
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.startCalled && behaviour.enableCalled && !behaviour.isDestroyed)
                {
                    Call(behaviour, methodName);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (ScheduledInvoke invoke in invokes.ToArray())
            {
                if (invoke.time <= Time.timeAsDouble + 1e-6)
                {
                    invokes.Remove(invoke);
                    if (invoke.target && !CallMessage(invoke.target, invoke.methodName, null))
                    {
                        Debug.LogError("Trying to Invoke method: " + invoke.target.GetType().Name + "." + invoke.methodName + " couldn't be called.");
                    }
                }
            }
        }

        private static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.IsReady(phase))
                {
                    coroutine.MoveNext();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
