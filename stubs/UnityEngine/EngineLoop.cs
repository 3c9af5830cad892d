// Not Unity API: the stand-in's own driver. The host and the tests run the game with it:
// EngineLoop.Step() plays one frame, Reset() empties the world for a fresh boot, RegisterScene()
// fills the scene table SceneManager loads from, ResourcesPath / PersistentDataPath are the
// settings (env UNITY_RESOURCES_PATH / UNITY_PERSISTENT_DATA_PATH), FillBlankFields() gives a
// component blank children for its unset serialized GameObject/Component fields; IsIdle tells
// when the game waits on nothing.
//
// Also the engine's internals: the object registry, the lifecycle (Awake/OnEnable/Start/Update/
// LateUpdate/OnDisable/OnDestroy called in Unity's order), coroutine and Invoke scheduling and
// the end-of-frame Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // ---- settings ---------------------------------------------------------------------------

        // Seconds of unscaled time one Step() advances (default 1/30 s).
        public static float StepSeconds { get; set; } = 1f / 30f;

        // The project's Resources folder. Default: env UNITY_RESOURCES_PATH, else the first
        // "src/Resources" found walking up from the current directory.
        public static string ResourcesPath
        {
            get { return ResourcesStore.RootPath; }
            set { ResourcesStore.RootPath = value; }
        }

        // Application.persistentDataPath. Default: env UNITY_PERSISTENT_DATA_PATH, else a folder
        // in the temporary directory.
        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
            set { Application.SetPersistentDataPath(value); }
        }

        // ---- hook for the other stand-ins ------------------------------------------------------

        // Raised by Reset() after the objects are destroyed, for the stand-ins to clear their state.
        public static event Action Resetting;

        // True when the game waits on nothing: no coroutine or Invoke pending, no scene load or
        // other operation under way, nothing posted or to be destroyed, and no other stand-in busy
        // (a tween playing, a request out, a delayed callback). Scripts that only poll in Update
        // do not count. The host stops playing frames then.
        public static bool IsIdle
        {
            get
            {
                if (s_Operations.Count > 0 || s_PendingDestroy.Count > 0 || s_Invokes.Count > 0) return false;
                foreach (Coroutine c in s_Coroutines)
                    if (!c.IsDone) return false;
                foreach (Func<bool> busy in s_BusyChecks)
                    if (busy()) return false;
                return true;
            }
        }

        static readonly List<Func<bool>> s_BusyChecks = new List<Func<bool>>();

        // For the other stand-ins: busy() tells whether that stand-in still has work coming
        // (read by IsIdle). Registered once, from the stand-in's static constructor.
        internal static void AddBusyCheck(Func<bool> busy)
        {
            s_BusyChecks.Add(busy);
        }

        // ---- state ------------------------------------------------------------------------------

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<GameObject> s_PendingActivation = new List<GameObject>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static int s_Defer;
        static float s_FixedAccumulator;
        internal static bool s_InFrame;

        class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
        }

        // ---- the frame --------------------------------------------------------------------------

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        // Plays one frame: advances the clock by StepSeconds (times Time.timeScale for the scaled
        // clock), loads a requested scene, then runs Starts, FixedUpdates, Updates, coroutines,
        // Invokes, LateUpdates, end-of-frame coroutines, and the frame's Destroys.
        public static void Step()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineLoop.Step() called from inside a frame");
            s_InFrame = true;
            try
            {
                float dt = StepSeconds;
                Time.unscaledDeltaTime = dt;
                Time.unscaledTime += dt;
                Time.realtimeSinceStartup += dt;
                Time.deltaTime = dt * Time.timeScale;
                Time.time += Time.deltaTime;
                Time.frameCount++;

                TickOperations();
                RunStarts();

                s_FixedAccumulator += Time.deltaTime;
                int fixedSteps = 0;
                // Inside FixedUpdate, Time.deltaTime is the fixed step, as in Unity.
                float frameDelta = Time.deltaTime;
                while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime && fixedSteps < 10)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    fixedSteps++;
                    Time.deltaTime = Time.fixedDeltaTime;
                    foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                        if (mb.m_Started && mb.isActiveAndEnabled) Messages.Send(mb, "FixedUpdate");
                }
                Time.deltaTime = frameDelta;
                if (fixedSteps == 10) s_FixedAccumulator = 0f;

                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Started && mb.isActiveAndEnabled) Messages.Send(mb, "Update");

                ResumeCoroutines(Coroutine.Wait.NextFrame);
                RunInvokes();

                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (mb.m_Started && mb.isActiveAndEnabled) Messages.Send(mb, "LateUpdate");

                ResumeCoroutines(Coroutine.Wait.EndOfFrame);
                RunDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList()) Call(d);
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
                CallStart(mb);
            }
        }

        internal static void CallStart(MonoBehaviour mb)
        {
            mb.m_Started = true;
            // Unity calls OnApplicationPause(false) as each object starts.
            Messages.Send(mb, "OnApplicationPause", false, true);
            if (mb.m_Destroyed || !mb.isActiveAndEnabled) return;
            MethodInfo m = Messages.FindMethod(mb.GetType(), "Start", 0);
            if (m == null) return;
            if (typeof(System.Collections.IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                System.Collections.IEnumerator routine;
                try { routine = (System.Collections.IEnumerator)m.Invoke(mb, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); return; }
                if (routine != null) mb.StartCoroutine(routine);
                return;
            }
            Messages.Send(mb, "Start");
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.IsDone) continue;
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.NextFrame:
                        if (phase == Coroutine.Wait.NextFrame && frame > c.m_WaitFrame) c.Resume();
                        break;
                    case Coroutine.Wait.Seconds:
                        if (phase == Coroutine.Wait.NextFrame && frame > c.m_WaitFrame && Time.time >= c.m_WaitUntil) c.Resume();
                        break;
                    case Coroutine.Wait.Operation:
                        if (phase == Coroutine.Wait.NextFrame && c.m_Operation.isDone) c.Resume();
                        break;
                    case Coroutine.Wait.EndOfFrame:
                        if (phase == Coroutine.Wait.EndOfFrame) c.Resume();
                        break;
                }
            }
        }

        // ---- Invoke -----------------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            if (Messages.FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, time) });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.Owner == (object)owner && (method == null || e.Method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.Due) continue;
                s_Invokes.Remove(e);
                Messages.Send(e.Owner, e.Method);
            }
        }

        // ---- registry ---------------------------------------------------------------------------

        internal static void RegisterGameObject(GameObject go)
        {
            go.m_SceneHandle = SceneTable.ActiveHandle;
            s_GameObjects.Add(go);
            if (go.m_Transform.m_Parent == null) s_Roots.Add(go);
        }

        internal static void AddRoot(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed || !s_GameObjects.Contains(go)) return;
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject r in s_Roots)
            {
                if (r == (object)go) return i;
                if (r.m_SceneHandle == go.m_SceneHandle) i++;
            }
            return 0;
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            if (index < 0) index = 0;
            if (index > s_Roots.Count) index = s_Roots.Count;
            s_Roots.Insert(index, go);
        }

        internal static IEnumerable<GameObject> AllSceneGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
                if (!go.m_Destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindSceneObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllSceneGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }

        // ---- components and activation ----------------------------------------------------------

        internal static Component AddComponent(GameObject go, Type type, bool activate)
        {
            if (go.m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) return MakeRectTransform(go);
                return go.m_Transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t, activate);

            Component c = Cloner.Construct(type, go);
            if (c is MonoBehaviour) SerializedFields.FillEmpty(c);
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb && !go.m_IsAsset) s_Behaviours.Add(mb);
            if (activate && c is MonoBehaviour mb2) RefreshBehaviour(mb2);
            return c;
        }

        // Unity swaps a GameObject's Transform for a RectTransform, keeping its place.
        static RectTransform MakeRectTransform(GameObject go)
        {
            if (go.m_Transform is RectTransform existing) return existing;
            Transform old = go.m_Transform;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (Transform ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.localPosition = old.m_LocalPosition;
            go.m_Transform = rt;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            old.m_Destroyed = true;
            return rt;
        }

        // Holds back Awake/OnEnable while a scene or a clone is being put together.
        internal static void BeginDefer() { s_Defer++; }

        internal static void EndDefer()
        {
            if (--s_Defer > 0) return;
            while (s_PendingActivation.Count > 0)
            {
                GameObject[] pending = s_PendingActivation.ToArray();
                s_PendingActivation.Clear();
                foreach (GameObject go in pending) RefreshActivation(go);
            }
        }

        // Brings the scripts of go's subtree in line with its active state: Awake (once) and
        // OnEnable when it is active, OnDisable (and the end of its coroutines) when it is not.
        internal static void RefreshActivation(GameObject go)
        {
            if (go == null || go.m_IsAsset) return;
            if (s_Defer > 0)
            {
                if (!s_PendingActivation.Contains(go)) s_PendingActivation.Add(go);
                return;
            }
            Walk(go);
        }

        static void Walk(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) UpdateState(mb);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_Parent == go.m_Transform) Walk(ch.m_GameObject);
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.m_GameObject == null || b.m_GameObject.m_IsAsset) return;
            if (s_Defer > 0)
            {
                if (!s_PendingActivation.Contains(b.m_GameObject)) s_PendingActivation.Add(b.m_GameObject);
                return;
            }
            UpdateState(mb);
        }

        static void UpdateState(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            GameObject go = mb.m_GameObject;
            if (go.activeInHierarchy)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Messages.Send(mb, "Awake");
                    if (mb.m_Destroyed || !go.activeInHierarchy) return;
                }
                if (mb.m_Enabled && !mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = true;
                    Messages.Send(mb, "OnEnable");
                }
                else if (!mb.m_Enabled && mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Send(mb, "OnDisable");
                }
            }
            else
            {
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (!go.activeInHierarchy) mb.StopAllCoroutines();
            }
        }

        // ---- destroy ----------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (KeyValuePair<Object, float> p in s_PendingDestroy.ToArray())
                {
                    if (p.Value > Time.time) continue;
                    s_PendingDestroy.Remove(p);
                    DestroyNow(p.Key);
                    again = true;
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj)) return;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Messages.Send(mb, "OnDisable"); }
                    if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                    CancelInvoke(mb, null);
                    s_Behaviours.Remove(mb);
                }
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            List<GameObject> subtree = new List<GameObject>();
            Collect(go, subtree);
            // OnDisable for what was enabled, then OnDestroy for what was awakened.
            foreach (GameObject g in subtree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_OnEnableCalled && !mb.m_Destroyed)
                    {
                        mb.m_OnEnableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
            foreach (GameObject g in subtree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        CancelInvoke(mb, null);
                        s_Behaviours.Remove(mb);
                    }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
                s_GameObjects.Remove(g);
                s_Roots.Remove(g);
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GameObject, into);
        }

        // ---- scenes -----------------------------------------------------------------------------

        // Registers a scene the code can load by name: build creates the scene's root objects
        // (with the inspector values the code reads). Build index = order of registration, from 0.
        public static void RegisterScene(string name, Action build)
        {
            SceneTable.Register(name, build);
        }

        internal static void AddOperation(AsyncOperation op) { s_Operations.Add(op); }

        static void TickOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                bool done;
                try { done = op.m_Tick == null || op.m_Tick(op); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (done)
                {
                    s_Operations.Remove(op);
                    op.Complete();
                }
            }
        }

        // Gives each unset serialized field (public or [SerializeField], not [HideInInspector]) of
        // type GameObject or of an engine / stand-in component type a blank child object named
        // after the field, holding that component, so the code finds something there (the blank
        // components' own such fields are filled too, two levels deep). Fields of the game's own
        // script types are left null.
        public static void FillBlankFields(Component component)
        {
            BlankFields.Fill(component, 0);
        }

        // ---- reset ------------------------------------------------------------------------------

        // Destroys every object (OnDisable/OnDestroy run), drops coroutines, invokes and pending
        // operations, clears the scene table and loaded scenes, the Resources cache, the clock and
        // the sceneLoaded / logMessageReceived subscribers, and turns logging back on: a fresh boot.
        // PlayerPrefs are reloaded from their file; the settings (StepSeconds, paths) are kept.
        public static void Reset()
        {
            s_Defer = 0;
            s_PendingActivation.Clear();
            // OnDestroy code can make new objects (a singleton's getter): those go too.
            for (int pass = 0; pass < 5 && s_GameObjects.Count > 0; pass++)
            {
                foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
                foreach (GameObject go in s_GameObjects.ToArray()) DestroyNow(go);
            }
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Operations.Clear();
            s_FixedAccumulator = 0f;
            Time.ResetClock();
            SceneTable.Reset();
            ResourcesStore.ClearCache();
            Application.ResetState();
            Input.ResetState();
            Debug.ResetState();
            PlayerPrefs.Reload();
            Raise(Resetting);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
