// Stand-in for the Unity engine's runtime services (not part of the game): Time, Debug, Application, Resources, SceneManager, JsonUtility, attributes.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>A frame lasts 1/60 s exactly; inside FixedUpdate the clock reads the fixed step's time.</summary>
        public static float time => (float)(Engine.InFixedUpdate ? Engine.FixedTime : Engine.Frame / 60.0);
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => Engine.Frame;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");
        public static void LogError(object message) => Console.WriteLine($"Error: {message}");
    }

    public static class Application
    {
        static string _persistentDataPath;

        public static bool isPlaying => true;

        /// <summary>A folder that exists and can be written; a run may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                _persistentDataPath ??= Path.Combine(Path.GetTempPath(), "standin-persistent-data");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set => _persistentDataPath = value;
        }
    }

    public static class Resources
    {
        /// <summary>The stand-in has no Resources folder, so nothing is found by path.</summary>
        public static T Load<T>(string path) where T : Object => null;

        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Engine.AllObjects.OfType<T>().Where(o => !o._destroyed).ToArray();
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty };

        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.Known(sceneName)) Engine.PendingScene = sceneName;
        }
    }
}

namespace UnityEngine.LowLevel
{
    /// <summary>Only named by a using in the scripts.</summary>
    internal static class PlayerLoopNamespace { }
}

namespace UnityEngine.Scripting
{
    /// <summary>Only named by a using static in the scripts.</summary>
    public static class GarbageCollector { }
}
