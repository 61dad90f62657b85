// Stand-in for the engine's legacy Input manager: the host holds keys and sets axes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        E = 101,
        Q = 113,
        R = 114,
        T = 116,
        W = 119,
        Y = 121
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        // True only during the frame the key went down.
        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        // "Vertical" and "Horizontal", in -1..1; 0 until the host sets them.
        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        // Host-side: press a key (GetKeyDown holds until the end of the next frame).
        public static void Hold(KeyCode key)
        {
            if (s_Held.Add(key))
            {
                s_Down.Add(key);
            }
        }

        // Host-side: release a key.
        public static void Release(KeyCode key)
        {
            s_Held.Remove(key);
        }

        // Host-side: set an axis value.
        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        // Host-side: Host.Step calls this at the end of each frame.
        internal static void EndFrame()
        {
            s_Down.Clear();
        }

        // Host-side: Host.Clear releases everything.
        internal static void Clear()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Axes.Clear();
        }
    }
}
