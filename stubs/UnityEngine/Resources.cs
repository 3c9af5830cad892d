// Stand-in for Unity's UnityEngine.Resources: assets come from the project's
// own Resources folder (src/Resources; see EngineLoop.ResourcesPath). A text file (.txt, .json,
// .xml, .bytes, .csv, ...) loads as a TextAsset; a prefab is a "<Name>.prefab.json" file in the
// stand-in's own form (see PrefabLoader) built into a template GameObject that Instantiate
// clones; a sprite, audio clip, material, font or texture that has no file is a blank placeholder
// named after its path, never null. An asset of another kind (a ScriptableObject's in Unity, such
// as Spine's SkeletonDataAsset) is "<Name>.asset.json": its serialized fields, as in a prefab's
// "fields"; with no file it is a blank one.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return ResourcesStore.Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)ResourcesStore.Load(path, typeof(T)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in ResourcesStore.LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        // Nothing is held that could be unloaded; the operation completes on the next frame.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_Tick = o => true;
            EngineLoop.AddOperation(op);
            return op;
        }
    }

    internal static class ResourcesStore
    {
        static string s_Root;
        static bool s_RootResolved;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>();

        internal static readonly string[] TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".bmp", ".gif" };
        internal const string PrefabExtension = ".prefab.json";
        const string AssetExtension = ".asset.json";

        internal static string RootPath
        {
            get
            {
                if (!s_RootResolved)
                {
                    s_RootResolved = true;
                    string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                    s_Root = !string.IsNullOrEmpty(env) ? env : (FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory));
                }
                return s_Root;
            }
            set
            {
                s_Root = value;
                s_RootResolved = true;
                ClearCache();
            }
        }

        static string FindUp(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "src", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
            s_Templates.Clear();
        }

        static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static string FullPath(string rel)
        {
            string root = RootPath;
            return root == null ? null : Path.Combine(root, rel.Replace('/', Path.DirectorySeparatorChar));
        }

        static string FindFile(string rel, string[] extensions)
        {
            string full = FullPath(rel);
            if (full == null) return null;
            foreach (string ext in extensions)
                if (File.Exists(full + ext)) return full + ext;
            return null;
        }

        static bool IsPrefabType(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        static bool IsPlaceholderType(Type t)
        {
            return typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t)
                || typeof(Material).IsAssignableFrom(t) || typeof(Font).IsAssignableFrom(t) || typeof(Shader).IsAssignableFrom(t);
        }

        internal static Object Load(string path, Type type)
        {
            string rel = Normalize(path);
            if (type == null) type = typeof(Object);
            string key = type.FullName + "|" + rel;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
            Object result = LoadUncached(rel, type);
            if (result != null) s_Cache[key] = result;
            return result;
        }

        static Object LoadUncached(string rel, Type type)
        {
            if (type == typeof(Object) || IsPrefabType(type))
            {
                string prefab = FindFile(rel, new[] { PrefabExtension });
                if (prefab != null)
                {
                    GameObject template;
                    if (!s_Templates.TryGetValue(prefab, out template) || !template)
                    {
                        template = PrefabLoader.LoadTemplate(prefab);
                        s_Templates[prefab] = template;
                    }
                    if (type == typeof(Object) || type == typeof(GameObject)) return template;
                    return template.GetComponent(type);
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string text = FindFile(rel, TextExtensions);
                if (text != null) return new TextAsset(File.ReadAllBytes(text)) { name = Path.GetFileName(rel) };
                if (type == typeof(TextAsset)) return null;
            }
            // Unity returns null for a path with no asset. Here these types always get a
            // placeholder, so a missing file cannot be detected by a null check.
            if (IsPlaceholderType(type)) return Placeholder(type, rel);
            if (type != typeof(Object) && !type.IsAbstract)
            {
                Object asset = Placeholder(type, rel);
                string file = FindFile(rel, new[] { AssetExtension });
                if (file != null) PrefabLoader.SetAssetFields(asset, file);
                return asset;
            }
            if (type == typeof(Object))
            {
                if (FindFile(rel, ImageExtensions) != null) return Placeholder(typeof(Sprite), rel);
                if (FindFile(rel, AudioExtensions) != null) return Placeholder(typeof(AudioClip), rel);
            }
            return null;
        }

        // A blank asset named after the last part of its path.
        internal static Object Placeholder(Type type, string rel)
        {
            Object o;
            if (type == typeof(Sprite)) o = new Sprite();
            else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D();
            else if (type == typeof(AudioClip)) o = new AudioClip();
            else if (type == typeof(Material)) o = new Material(new Shader { name = "Default" });
            else if (type == typeof(Shader)) o = new Shader();
            else if (type == typeof(Font)) o = new Font();
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = LastPart(rel);
            return o;
        }

        static string LastPart(string rel)
        {
            int i = rel.LastIndexOf('/');
            return i < 0 ? rel : rel.Substring(i + 1);
        }

        internal static List<Object> LoadAll(string path, Type type)
        {
            List<Object> list = new List<Object>();
            string rel = Normalize(path);
            string dir = FullPath(rel);
            if (dir == null || !Directory.Exists(dir)) return list;
            string root = Path.GetFullPath(RootPath);
            List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                string name = Path.GetFileName(f);
                string relFile = Path.GetRelativePath(root, f).Replace(Path.DirectorySeparatorChar, '/');
                string ext;
                Type kind;
                if (name.EndsWith(PrefabExtension, StringComparison.OrdinalIgnoreCase)) { ext = PrefabExtension; kind = typeof(GameObject); }
                else
                {
                    ext = Path.GetExtension(name).ToLowerInvariant();
                    if (Array.IndexOf(TextExtensions, ext) >= 0) kind = typeof(TextAsset);
                    else if (Array.IndexOf(AudioExtensions, ext) >= 0) kind = typeof(AudioClip);
                    else if (Array.IndexOf(ImageExtensions, ext) >= 0) kind = typeof(Sprite);
                    else continue;
                }
                string assetPath = relFile.Substring(0, relFile.Length - ext.Length);
                Object o;
                if (kind == typeof(GameObject))
                {
                    if (type != typeof(Object) && !IsPrefabType(type)) continue;
                    o = Load(assetPath, type == typeof(Object) ? typeof(GameObject) : type);
                }
                else
                {
                    if (!type.IsAssignableFrom(kind) && !(kind == typeof(Sprite) && typeof(Texture).IsAssignableFrom(type))) continue;
                    o = Load(assetPath, type == typeof(Object) ? kind : type);
                }
                if (o != null) list.Add(o);
            }
            return list;
        }
    }
}
