// Stand-in for the Unity engine's runtime services (Time, Application, Debug, PlayerPrefs, Input,
// yield instructions, SceneManager): only what the game's scripts, the example and the tests use.
// Engine.cs advances time, input and scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        /// <summary>Scaled seconds since the start; it stands still while timeScale is 0.</summary>
        public static float time { get { return (float)now; } }
        /// <summary>The frame's scaled time; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// Keeps values in memory; Save writes them to PlayerPrefs.txt in the working directory, which
    /// is read back when the program starts.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static PlayerPrefs()
        {
            if (!File.Exists(FileName))
                return;
            foreach (var line in File.ReadAllLines(FileName))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                if (parts[1] == "int")
                    values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else
                    values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return values.TryGetValue(key, out var value) && value is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in values)
            {
                string type = pair.Value is int ? "int" : "float";
                lines.Add(pair.Key + "\t" + type + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FileName, lines);
        }
    }

    public enum KeyCode
    {
        C,
        E,
        UpArrow,
        DownArrow
    }

    /// <summary>Keys come from the host through Engine.Press, Hold and Release.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key) || down.Contains(key);
        }

        /// <summary>True only in the frame after the key was pressed.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>Resumes a coroutine once the given seconds of scaled time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Holds a coroutine back while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, the running scene goes and the named one is built.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}
