// Stand-in for Unity's device-facing statics (no screen, no input device): Screen (settable size,
// dpi), Input (no device: nothing is pressed but a tap a caller asks for), SystemInfo (a device id kept under
// Application.persistentDataPath), QualitySettings, RectTransformUtility, KeyCode, SleepTimeout.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // A portrait phone screen unless the host sets another size.
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }

    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106,
        K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116,
        U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    // No input device: there are no touches; a mouse button or a key is down only in the frame
    // after a caller's PressMouseButton or PressKey (a player's tap or key press).
    public static class Input
    {
        static int s_Button = -1;
        static int s_PressFrame = -1;
        static KeyCode s_Key;
        static int s_KeyFrame = -1;

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return 0; } }

        public static bool GetKeyDown(KeyCode key) { return key == s_Key && Time.frameCount == s_KeyFrame; }
        public static bool GetMouseButtonDown(int button) { return button == s_Button && Time.frameCount == s_PressFrame; }

        // The button goes down in the next frame the loop plays, and only in that frame.
        public static void PressMouseButton(int button)
        {
            s_Button = button;
            s_PressFrame = Time.frameCount + 1;
        }

        public static void PressKey(KeyCode key)
        {
            s_Key = key;
            s_KeyFrame = Time.frameCount + 1;
        }

        internal static void ResetState() { s_Button = s_PressFrame = s_KeyFrame = -1; }
    }

    public static class SystemInfo
    {
        // A random id made once and kept in a file beside the PlayerPrefs under
        // Application.persistentDataPath, so it lasts like a device's id (PlayerPrefs.DeleteAll
        // does not change it).
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = System.IO.Path.Combine(Application.persistentDataPath, "device_id.txt");
                if (System.IO.File.Exists(path))
                {
                    string kept = System.IO.File.ReadAllText(path).Trim();
                    if (kept.Length > 0) return kept;
                }
                string id = Guid.NewGuid().ToString("N");
                System.IO.File.WriteAllText(path, id);
                return id;
            }
        }

    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RectTransformUtility
    {
        // Without a camera the point is taken in world space (an overlay canvas's world space is
        // the screen), as Unity does.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 local = rect.InverseTransformPoint(world);
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }

    }
}
