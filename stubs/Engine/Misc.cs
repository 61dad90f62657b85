// Stand-in for the engine's small static services: Time, Debug, Application, Gizmos, scene loading
// and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        // The host runs one fixed step a frame, so both are the same.
        public static float deltaTime => fixedDeltaTime;
        public static float timeScale = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);

        // Drawn only in the editor's scene view; the host has none.
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Application
    {
        // Host-side: the loop stops once the player has asked to quit.
        public static bool QuitRequested { get; internal set; }

        public static void Quit() => QuitRequested = true;
    }

    // Recorded for the host's editor part, in world space.
    public static class Gizmos
    {
        public struct Drawing
        {
            public string Kind;
            public Vector3 From;
            public Vector3 To;
            public Color Color;
        }

        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        // Host-side: what was drawn since the last Host.DrawGizmos.
        public static readonly List<Drawing> Drawings = new List<Drawing>();

        public static void DrawLine(Vector3 from, Vector3 to) => Add("Line", matrix.MultiplyPoint(from), matrix.MultiplyPoint(to));

        public static void DrawWireCube(Vector3 center, Vector3 size) => Add("WireCube", matrix.MultiplyPoint(center), size);

        public static void DrawSphere(Vector3 center, float radius) => Add("Sphere", matrix.MultiplyPoint(center), new Vector3(radius, radius, radius));

        static void Add(string kind, Vector3 from, Vector3 to) => Drawings.Add(new Drawing { Kind = kind, From = from, To = to, Color = color });
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class InspectorNameAttribute : Attribute
    {
        public InspectorNameAttribute(string displayName)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();

        // Host-side: the builder stands in for the scene file of that name.
        public static void AddScene(string name, Action build) => s_Builders[name] = build;

        public static void LoadScene(string sceneName)
        {
            if (!s_Builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Host.Load(build);
        }
    }
}
