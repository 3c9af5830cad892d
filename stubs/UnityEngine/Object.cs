// Stand-in for Unity's UnityEngine.Object (no rendering): instance ids, names, Unity's "fake null"
// (a destroyed object compares equal to null and is false as a bool), Destroy at the end of the
// frame, DestroyImmediate, Instantiate (clones a hierarchy with its serialized fields),
// DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61,
    }

    public class Object
    {
        static int s_nextInstanceId = 0;

        internal int m_InstanceID;
        string m_Name;
        // Set once the object is destroyed: from then on it compares equal to null.
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
        }

        public virtual string name
        {
            get { return m_Name ?? ""; }
            set { m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }

        internal static bool IsNullOrDestroyed(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x), yNull = IsNullOrDestroyed(y);
            if (xNull && yNull) return true;
            if (xNull || yNull) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNullOrDestroyed(exists); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // A copy of a plain asset (material, sprite, ...) with its own instance id.
        internal Object CloneShallow()
        {
            Object o = (Object)MemberwiseClone();
            o.m_InstanceID = System.Threading.Interlocked.Increment(ref s_nextInstanceId);
            return o;
        }

        // ---- Destroy ----------------------------------------------------------------------------

        // Takes effect at the end of the current frame (or t seconds of game time later).
        public static void Destroy(Object obj, float t)
        {
            if (IsNullOrDestroyed(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored in this stub, so any object is destroyed at once;
            // Unity refuses to destroy an asset unless the argument is true and logs an error
            // instead.
            if (IsNullOrDestroyed(obj)) return;
            EngineLoop.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNullOrDestroyed(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component c) go = c.gameObject;
            if (go == null) return;
            // Unity keeps the whole root of the object.
            GameObject root = go.transform.root.gameObject;
            root.m_DontDestroyOnLoad = true;
            root.m_SceneHandle = SceneTable.DontDestroyOnLoadHandle;
        }

        // ---- Instantiate ------------------------------------------------------------------------

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        // ---- Find -------------------------------------------------------------------------------

        // The first active, enabled object of the type in the loaded scenes.
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindSceneObjects(type, false)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(EngineLoop.FindSceneObjects(type, false)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in EngineLoop.FindSceneObjects(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }
    }
}
