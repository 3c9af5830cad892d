// Stand-in internals: builds a prefab template GameObject from the stand-in's own plain prefab
// file, "<Name>.prefab.json" in the Resources folder (not a Unity format). The form, one node:
//
//   {
//     "name": "Root",                       // default: the file name
//     "active": true,                       // activeSelf, default true
//     "tag": "Untagged", "layer": 0,
//     "rect": true,                         // a RectTransform (also when the parent has one or a
//                                           // component requires one)
//     "position": [0,0,0], "rotation": [0,0,0], "scale": [1,1,1],   // local; rotation in Euler degrees
//     "anchorMin": [0.5,0.5], "anchorMax": [0.5,0.5], "pivot": [0.5,0.5],
//     "anchoredPosition": [0,0], "sizeDelta": [100,100],
//     "components": [
//       { "type": "ClassName",              // class name (or full name), any loaded assembly
//         "enabled": true,
//         "fields": {                       // serialized fields (or auto-properties) by name
//           "_count": 3, "_label": "text", "_kind": "EnumName", "_color": [1,0,0,1],
//           "_ref": "Child/Grandchild",     // GameObject/Component field: a path from the root
//                                           // ("" or "." = the root); a Component is taken
//                                           // from the object at that path
//           "_prefab": "res:Prefabs/Cell",  // "res:" = an asset loaded from Resources
//           "_sprite": "UI/icon",           // asset field (Sprite, AudioClip, Material, Font,
//                                           // TextAsset...): a Resources path
//           "_list": [ ... ],               // arrays and lists, element by element
//           "_none": null,                  // left empty (None in the inspector): not filled below
//           "m_OnClick": [                  // a UnityEvent (Button.m_OnClick, Toggle.onValueChanged,
//                                           // InputField.m_OnEndEdit...): the inspector's entries
//             { "target": "Path", "type": "ClassName", "method": "OnClickX" },   // the event's value, or none
//             { "target": "", "type": "ClassName", "method": "OnClickY", "arg": 2 } ]  // a constant
//         } } ],
//     "children": [ { ...node... } ]
//   }
//
// After the fields are set, every component's unset GameObject / stand-in component fields get
// blank children named after the field (EngineLoop.FillBlankFields). The template is an asset:
// outside every scene, never awakened; Instantiate clones it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject LoadTemplate(string file)
        {
            JObject root;
            using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                root = JObject.Load(reader);
            string defName = Path.GetFileName(file);
            defName = defName.Substring(0, defName.Length - ResourcesStore.PrefabExtension.Length);
            List<KeyValuePair<Component, JObject>> pending = new List<KeyValuePair<Component, JObject>>();
            GameObject go = BuildNode(root, null, defName, pending);
            Dictionary<Component, JObject> fieldsOf = new Dictionary<Component, JObject>();
            foreach (KeyValuePair<Component, JObject> p in pending)
            {
                SetFields(p.Key, p.Value, go);
                fieldsOf[p.Key] = p.Value;
            }
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                JObject set;
                if (!(c is Transform)) BlankFields.Fill(c, 0, fieldsOf.TryGetValue(c, out set) ? set : null);
            }
            return go;
        }

        // A component type by full name, or by class name when only one loaded type has it (write
        // the full name, e.g. "UnityEngine.UI.Text", where two do).
        internal static Type FindComponentType(string name)
        {
            Type t;
            if (s_Types.TryGetValue(name, out t)) return t;
            // Not found yet is not cached: the assembly may load later.
            Type exact = null;
            List<Type> byName = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type x in types)
                {
                    if (x == null || !typeof(Component).IsAssignableFrom(x)) continue;
                    if (x.FullName == name) exact = x;
                    else if (x.Name == name) byName.Add(x);
                }
            }
            t = exact ?? (byName.Count == 1 ? byName[0] : null);
            if (t == null && byName.Count > 1)
                Debug.LogWarning("Prefab component type '" + name + "' is ambiguous: " + string.Join(", ", byName.ConvertAll(x => x.FullName)));
            if (t != null) s_Types[name] = t;
            return t;
        }

        static GameObject BuildNode(JObject node, GameObject parent, string defName, List<KeyValuePair<Component, JObject>> pending)
        {
            string name = (string)node["name"] ?? defName;
            List<KeyValuePair<Type, JObject>> comps = new List<KeyValuePair<Type, JObject>>();
            bool rect = (bool?)node["rect"] == true || (parent != null && parent.m_Transform is RectTransform)
                || node["sizeDelta"] != null || node["anchoredPosition"] != null;
            if (node["components"] is JArray arr)
            {
                foreach (JObject c in arr)
                {
                    string typeName = (string)c["type"];
                    Type t = typeName == null ? null : FindComponentType(typeName);
                    if (t == null)
                    {
                        Debug.LogWarning("Prefab " + defName + ": no component type '" + typeName + "'");
                        continue;
                    }
                    if (t == typeof(RectTransform) || RequiresRect(t)) rect = true;
                    comps.Add(new KeyValuePair<Type, JObject>(t, c));
                }
            }
            GameObject go = new GameObject(name, rect, false);
            go.m_IsAsset = true;
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
            }
            go.m_ActiveSelf = (bool?)node["active"] ?? true;
            if (node["tag"] != null) go.tag = (string)node["tag"];
            if (node["layer"] != null) go.layer = (int)node["layer"];

            Transform tr = go.m_Transform;
            if (tr is RectTransform rt)
            {
                if (node["anchorMin"] != null) rt.anchorMin = (Vector2)ToVector(node["anchorMin"], 2);
                if (node["anchorMax"] != null) rt.anchorMax = (Vector2)ToVector(node["anchorMax"], 2);
                if (node["pivot"] != null) rt.pivot = (Vector2)ToVector(node["pivot"], 2);
                if (node["sizeDelta"] != null) rt.sizeDelta = (Vector2)ToVector(node["sizeDelta"], 2);
                if (node["anchoredPosition"] != null) rt.anchoredPosition = (Vector2)ToVector(node["anchoredPosition"], 2);
            }
            if (node["position"] != null) tr.localPosition = (Vector3)ToVector(node["position"], 3);
            if (node["rotation"] != null) tr.localRotation = Quaternion.Euler((Vector3)ToVector(node["rotation"], 3));
            if (node["scale"] != null) tr.localScale = (Vector3)ToVector(node["scale"], 3);

            foreach (KeyValuePair<Type, JObject> c in comps)
            {
                if (typeof(Transform).IsAssignableFrom(c.Key)) continue;
                Component comp = go.GetComponent(c.Key);
                if (comp == null || comp.GetType() != c.Key) comp = EngineLoop.AddComponent(go, c.Key, false);
                if (comp == null) continue;
                if (comp is Behaviour b && c.Value["enabled"] != null) b.m_Enabled = (bool)c.Value["enabled"];
                if (c.Value["fields"] is JObject fields) pending.Add(new KeyValuePair<Component, JObject>(comp, fields));
            }
            if (node["children"] is JArray children)
                foreach (JObject ch in children) BuildNode(ch, go, "GameObject", pending);
            return go;
        }

        static bool RequiresRect(Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 == typeof(RectTransform) || rc.m_Type1 == typeof(RectTransform) || rc.m_Type2 == typeof(RectTransform)) return true;
            return false;
        }

        // An asset's serialized fields from its "<Name>.asset.json" (an object of field -> value).
        internal static void SetAssetFields(Object asset, string file)
        {
            foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
            {
                FieldInfo f = SerializedFields.FindField(asset.GetType(), p.Name);
                if (f == null) Debug.LogWarning("Asset " + file + ": no field '" + p.Name + "'");
                else f.SetValue(asset, Convert(p.Value, f.FieldType, null));
            }
        }

        static void SetFields(Component comp, JObject fields, GameObject root)
        {
            foreach (JProperty p in fields.Properties())
            {
                FieldInfo f = SerializedFields.FindField(comp.GetType(), p.Name);
                if (f == null)
                {
                    Debug.LogWarning("Prefab " + root.name + ": " + comp.GetType().Name + " has no field '" + p.Name + "'");
                    continue;
                }
                try
                {
                    f.SetValue(comp, Convert(p.Value, f.FieldType, root));
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Prefab " + root.name + ": " + comp.GetType().Name + "." + p.Name + ": " + e.Message);
                }
            }
        }

        internal static object Convert(JToken tok, Type t, GameObject root)
        {
            if (tok == null || tok.Type == JTokenType.Null) return null;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) return PersistentCalls((JArray)tok, t, root);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                string s = (string)tok;
                if (s.StartsWith("res:")) return ResourcesStore.Load(s.Substring(4), t);
                Transform found = s == "" || s == "." ? root.m_Transform : root.m_Transform.Find(s);
                if (found == null)
                {
                    Debug.LogWarning("Prefab " + root.name + ": no object at '" + s + "'");
                    return null;
                }
                if (t == typeof(GameObject)) return found.gameObject;
                return found.gameObject.GetComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                string s = (string)tok;
                return ResourcesStore.Load(s.StartsWith("res:") ? s.Substring(4) : s, t);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                JArray a = (JArray)tok;
                Array arr = Array.CreateInstance(et, a.Count);
                for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], et, root), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JToken e in (JArray)tok) list.Add(Convert(e, et, root));
                return list;
            }
            if (tok is JArray && (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Color) || t == typeof(Quaternion) || t == typeof(Rect)))
            {
                Vector4 v = ToVector(tok, 4);
                if (t == typeof(Vector2)) return (Vector2)v;
                if (t == typeof(Vector3)) return (Vector3)v;
                if (t == typeof(Vector4)) return v;
                if (t == typeof(Color)) return new Color(v.x, v.y, v.z, ((JArray)tok).Count > 3 ? v.w : 1f);
                if (t == typeof(Quaternion)) return Quaternion.Euler(v.x, v.y, v.z);
                return new Rect(v.x, v.y, v.z, v.w);
            }
            if (tok is JObject o && SerializedFields.IsStandIn(t) && !t.IsValueType)
            {
                // A stand-in's serializable class (an EventTrigger entry) field by field, so an
                // event inside it takes its inspector entries.
                object value = Activator.CreateInstance(t, true);
                foreach (JProperty p in o.Properties())
                    SerializedFields.FindField(t, p.Name).SetValue(value, Convert(p.Value, SerializedFields.FindField(t, p.Name).FieldType, root));
                return value;
            }
            return tok.ToObject(t, JsonUtility.Serializer);
        }

        // An event's inspector entries: each calls a method of a component (its object's path
        // from the root, "" the root itself), with a constant "arg" where the entry gives one.
        static Events.UnityEventBase PersistentCalls(JArray entries, Type t, GameObject root)
        {
            Events.UnityEventBase ev = (Events.UnityEventBase)Activator.CreateInstance(t, true);
            foreach (JObject e in entries)
            {
                string path = (string)e["target"] ?? "";
                Transform found = path == "" || path == "." ? root.m_Transform : root.m_Transform.Find(path);
                Type type = FindComponentType((string)e["type"] ?? "");
                Component target = found == null || type == null ? null : found.gameObject.GetComponent(type);
                string method = (string)e["method"];
                object arg = null;
                if (e["arg"] != null && target != null)
                    foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                        if (m.Name == method && m.GetParameters().Length == 1) { arg = e["arg"].ToObject(m.GetParameters()[0].ParameterType); break; }
                ev.AddPersistentCall(target, method, e["arg"] != null, arg);
            }
            return ev;
        }

        static Vector4 ToVector(JToken tok, int n)
        {
            float[] f = new float[4];
            if (tok is JArray a)
            {
                for (int i = 0; i < a.Count && i < 4; i++) f[i] = (float)a[i];
            }
            else if (tok is JObject o)
            {
                string[] keys = { "x", "y", "z", "w" };
                for (int i = 0; i < 4; i++) if (o[keys[i]] != null) f[i] = (float)o[keys[i]];
            }
            return new Vector4(f[0], f[1], f[2], f[3]);
        }
    }
}
