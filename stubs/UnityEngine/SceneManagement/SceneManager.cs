// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): a scene
// is built by the Action the host registered for its name (EngineLoop.RegisterScene); loading
// one destroys the roots not kept by DontDestroyOnLoad, builds the new roots (their Awake and
// OnEnable run once all exist), raises sceneLoaded; their Start runs before the frame's Updates.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public string name { get { return SceneTable.NameOf(m_Handle); } }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(SceneTable.ActiveHandle); }

        // Loads at the start of the next frame, as Unity does.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneTable.Request(SceneTable.IndexOf(sceneName), sceneName, mode, false);
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            SceneTable.Request(sceneBuildIndex, null, mode, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return SceneTable.Request(SceneTable.IndexOf(sceneName), sceneName, mode, true);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return SceneTable.Request(sceneBuildIndex, null, mode, true);
        }

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> h = sceneLoaded;
            if (h == null) return;
            foreach (Action<Scene, LoadSceneMode> d in h.GetInvocationList())
            {
                try { d(s, mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void ClearHandlers()
        {
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    // The scene table behind SceneManager (stand-in internals).
    internal static class SceneTable
    {
        class Entry { public string Name; public Action Build; }
        class Loaded { public int Handle; public string Name; }

        static readonly List<Entry> s_Registered = new List<Entry>();
        static readonly List<Loaded> s_Loaded = new List<Loaded>();
        static int s_NextHandle = 1;
        // Until a scene is loaded, objects go to an untitled scene, as in an empty player.
        internal static int ActiveHandle = 0;
        internal const int DontDestroyOnLoadHandle = -1;

        internal static void Register(string name, Action build)
        {
            foreach (Entry e in s_Registered)
                if (e.Name == name) { e.Build = build; return; }
            s_Registered.Add(new Entry { Name = name, Build = build });
        }


        internal static int IndexOf(string name)
        {
            for (int i = 0; i < s_Registered.Count; i++)
                if (s_Registered[i].Name == name || s_Registered[i].Name.EndsWith("/" + name)) return i;
            return -1;
        }

        internal static string NameOf(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return "DontDestroyOnLoad";
            foreach (Loaded l in s_Loaded) if (l.Handle == handle) return l.Name;
            return "";
        }

        internal static AsyncOperation Request(int index, string name, LoadSceneMode mode, bool async)
        {
            if (index < 0 || index >= s_Registered.Count)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            int frames = 0;
            op.m_Tick = o =>
            {
                // A synchronous load happens on the next frame; an async one waits a frame more
                // and for allowSceneActivation.
                frames++;
                if (async && frames == 1) return false;
                if (!o.allowSceneActivation) return false;
                Load(index, mode);
                return true;
            };
            EngineLoop.AddOperation(op);
            return async ? op : null;
        }

        static void Load(int index, LoadSceneMode mode)
        {
            Entry e = s_Registered[index];
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in EngineLoop.s_Roots.ToArray())
                {
                    // Kept: DontDestroyOnLoad roots, and objects flagged DontSave (HideAndDontSave).
                    if (go.m_DontDestroyOnLoad || (go.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
                    {
                        go.m_SceneHandle = DontDestroyOnLoadHandle;
                        continue;
                    }
                    EngineLoop.DestroyNow(go);
                }
                s_Loaded.Clear();
            }
            Loaded loaded = new Loaded { Handle = s_NextHandle++, Name = e.Name };
            s_Loaded.Add(loaded);
            if (mode == LoadSceneMode.Single || ActiveHandle == 0) ActiveHandle = loaded.Handle;
            int saveActive = ActiveHandle;
            ActiveHandle = loaded.Handle;
            EngineLoop.BeginDefer();
            try
            {
                if (e.Build != null) e.Build();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            finally
            {
                EngineLoop.EndDefer();
                ActiveHandle = saveActive;
            }
            Scene scene = new Scene(loaded.Handle);
            SceneManager.RaiseLoaded(scene, mode);
        }

        internal static void Reset()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
            s_NextHandle = 1;
            ActiveHandle = 0;
            SceneManager.ClearHandlers();
        }
    }
}
