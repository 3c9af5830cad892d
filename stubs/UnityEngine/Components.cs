// Stand-in for Unity's built-in components (no rendering, no audio output): Camera (plain
// orthographic screen/world maths), Canvas, CanvasGroup, Renderer/SpriteRenderer/MeshRenderer/
// TrailRenderer/SpriteMask, Animator, AudioSource. They hold the values the code sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1,
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1,
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Cameras = new List<Camera>();

        public Camera() { s_Cameras.Add(this); }

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                s_Cameras.RemoveAll(c => c.m_Destroyed);
                foreach (Camera c in s_Cameras)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera") && !c.gameObject.m_IsAsset) return c;
                return null;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        // Orthographic projection: the camera's position is the screen centre, orthographicSize
        // is half the screen height in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float unitsPerPixel = 2f * orthographicSize / Math.Max(1, Screen.height);
            return new Vector3(local.x / unitsPerPixel + Screen.width / 2f, local.y / unitsPerPixel + Screen.height / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Math.Max(1, Screen.height);
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
            return transform.TransformPoint(local);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Math.Max(1, Screen.width), position.y / Math.Max(1, Screen.height), position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) { return ScreenToViewportPoint(WorldToScreenPoint(position)); }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }

        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        Material m_Material;
        Material[] m_SharedMaterials = new Material[0];

        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = sharedMaterial != null ? new Material(sharedMaterial) : new Material(new Shader { name = "Default" });
                return m_Material;
            }
            set { m_Material = value; }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : m_Material; }
            set { m_SharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials { get { return m_SharedMaterials; } set { m_SharedMaterials = value ?? new Material[0]; } }
        public Material[] materials { get { return m_SharedMaterials; } set { m_SharedMaterials = value ?? new Material[0]; } }
    }

    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2,
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2,
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Vector2 m_Size = Vector2.one;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null && drawMode == SpriteDrawMode.Simple) m_Size = new Vector2(value.rect.width / 100f, value.rect.height / 100f);
            }
        }

        public Color color { get; set; } = Color.white;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        public SpriteDrawMode drawMode { get; set; }
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public int positionCount { get; private set; }

        public void Clear() { positionCount = 0; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
        public bool isCustomRangeActive { get; set; }
    }

    public struct AnimatorClipInfo
    {
        public float weight { get; set; }
    }

    // Holds the parameters and the state the code sets; no animation is played.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public string currentStateName { get; private set; } = "";

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { currentStateName = stateName; }

        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return m_Triggers.Contains(name); }

        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public int GetInteger(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public void Rebind() { m_Parameters.Clear(); m_Triggers.Clear(); currentStateName = ""; }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get; set; } = 1f;
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPaused { get; private set; }
        public float time { get; set; }

        bool m_Playing;

        // Playing until the clip's length has passed (unscaled), unless looping.
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || isPaused) return false;
                if (!loop && clip != null && Time.unscaledTime - m_StartTime >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = true;
            isPaused = false;
            m_StartTime = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Pause()
        {
            if (m_Playing) isPaused = true;
        }

        public void UnPause() { isPaused = false; }

        public void Stop()
        {
            m_Playing = false;
            isPaused = false;
        }
    }
}
