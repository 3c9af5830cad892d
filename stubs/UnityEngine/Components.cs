// Stand-in for Unity's built-in components (no rendering, no audio output): Camera (plain
// orthographic screen/world maths), Canvas (a root canvas laid over its camera's view),
// CanvasGroup, Renderer/SpriteRenderer/MeshRenderer/TrailRenderer/SpriteMask, Animator,
// AudioSource. They hold the values the code sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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

        public float orthographicSize { get; set; } = 5f;

        // Orthographic projection: the camera's position is the screen centre, orthographicSize
        // is half the screen height in world units. As in Unity, the view follows the camera's
        // position and rotation, not its scale.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float unitsPerPixel = UnitsPerPixel;
            return new Vector3(local.x / unitsPerPixel + Screen.width / 2f, local.y / unitsPerPixel + Screen.height / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = UnitsPerPixel;
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
            return transform.position + transform.rotation * local;
        }

        internal float UnitsPerPixel { get { return 2f * orthographicSize / Math.Max(1, Screen.height); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        Camera m_WorldCamera;

        // Screen Space - Camera: a root canvas given a camera is laid over that camera's view, as
        // Unity drives its RectTransform: the screen's size in canvas units (scale factor 1),
        // centred on the camera and scaled so that a canvas unit is a pixel of the screen.
        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set
            {
                m_WorldCamera = value;
                if (value == null || (transform.parent != null && transform.parent.gameObject.GetComponentsInParent<Canvas>(true).Length > 0)) return;
                RectTransform rt = (RectTransform)transform;
                rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                rt.SetPositionAndRotation(value.transform.position, value.transform.rotation);
                Vector3 parentScale = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
                float scale = value.UnitsPerPixel;
                rt.localScale = new Vector3(scale / parentScale.x, scale / parentScale.y, scale / parentScale.z);
            }
        }

        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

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
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        // No trail points are recorded here, so there is nothing to clear.
        public void Clear() { }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
    }

    public struct AnimatorClipInfo
    {
        public float weight { get; set; }
    }

    // Holds the parameters and the state the code sets; no animation is played.
    public class Animator : Behaviour
    {
        readonly HashSet<string> m_Triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;
        // The state last played (no clips run here).
        internal string currentStateName { get; private set; } = "";

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { currentStateName = stateName; }

        // No clips are held: one full-weight entry while a state has been played, none before.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return currentStateName.Length == 0 ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { weight = 1f } };
        }

        public void SetTrigger(string name) { m_Triggers.Add(name); }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPaused { get; private set; }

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

        public void Pause()
        {
            if (m_Playing) isPaused = true;
        }

        public void Stop()
        {
            m_Playing = false;
            isPaused = false;
        }
    }
}
