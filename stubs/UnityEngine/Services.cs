// Stand-in for the Unity engine's static services: Time, Input, Screen, Application, Debug,
// PlayerPrefs (kept in a file beside the program), Resources, SceneManager, Analytics, the
// coroutine waits and the WWW web request (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is fixed at one sixtieth of a second in this stub, unlike Unity, where it is the
        /// measured duration of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60; } }

        /// <summary>
        /// This counts frames at a fixed 60 per second in this stub, so 120 frames read as 2
        /// seconds however long they really took, unlike Unity, which measures elapsed time.
        /// </summary>
        public static float time { get { return Engine.frameCount / 60f; } }

        public static float timeSinceLevelLoad { get { return time - Engine.levelLoadTime; } }
    }

    /// <summary>The host sets touches, keys and acceleration for the next frame.</summary>
    public static class Input
    {
        static Touch[] nextTouches = new Touch[0];
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];

        public static Vector3 acceleration { get; set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static void SetTouches(params Touch[] touches) { nextTouches = touches; }

        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        internal static void NextFrame()
        {
            touches = nextTouches;
            nextTouches = new Touch[0];
            keysDown.Clear();
            keysDown.UnionWith(nextKeys);
            nextKeys.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 480;

        public static int height { get; private set; } = 800;

        /// <summary>The device's own resolution.</summary>
        public static Resolution currentResolution { get { return new Resolution { width = 480, height = 800 }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Only the stored width and height change and the call is logged; fullscreen is
            // ignored, whereas Unity changes the actual screen mode.
            Screen.width = width;
            Screen.height = height;
            Debug.Log("Screen.SetResolution " + width + "x" + height);
        }
    }

    /// <summary>The host stands in for a phone: Android, unless it is started with --platform.</summary>
    public static class Application
    {
        public static bool isQuitting { get; private set; }

        public static RuntimePlatform platform { get; set; }

        public static void Quit()
        {
            // Unity ends the player here, while this stub only sets a flag and logs a line, so
            // code after the call keeps running.
            isQuitting = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// This stub only logs the address, where Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Kept in PlayerPrefs.txt beside the program, so choices survive a restart.</summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] pair = line.Split('\t');
                            values[pair[0]] = pair[1];
                        }
                    }
                }
                return values;
            }
        }

        static string Get(string key) { string value; return Values.TryGetValue(key, out value) ? value : null; }

        static void Set(string key, string value)
        {
            Values[key] = value;
            var lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            // Every Set rewrites the whole file at once, where Unity keeps changes in memory and
            // writes them on PlayerPrefs.Save or at quit.
            File.WriteAllLines(path, lines);
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key) == null ? defaultValue : int.Parse(Get(key)); }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key) == null ? defaultValue : float.Parse(Get(key), CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
    }

    public static class Resources
    {
        /// <summary>The prefab that the host registered under that name, or null.</summary>
        public static Object Load(string path) { return Engine.Resource(path); }

        /// <summary>All live components of the type: prefabs and inactive ones too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Component { return Engine.FindComponents<T>(true); }
    }

    public class AsyncOperation
    {
        public float progress { get; internal set; }

        public bool isDone { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A real HTTP GET; a coroutine that yields it resumes once it has finished.</summary>
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> download;

        public WWW(string url)
        {
            try
            {
                download = client.GetStringAsync(url);
            }
            catch (Exception e)
            {
                download = Task.FromException<string>(e);
            }
        }

        /// <summary>Waits up to a frame's real time, so a quick answer comes within the frame.</summary>
        internal bool keepWaiting
        {
            get
            {
                ((IAsyncResult)download).AsyncWaitHandle.WaitOne(17);
                return !download.IsCompleted;
            }
        }

        public string error
        {
            get { return download.IsFaulted ? download.Exception.InnerException.Message : download.IsCanceled ? "timed out" : null; }
        }

        public string text { get { return download.Status == TaskStatus.RanToCompletion ? download.Result : ""; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Logs the event, so a run shows it.</summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var fields = new List<string>();
            foreach (KeyValuePair<string, object> pair in eventData)
            {
                fields.Add(pair.Key + "=" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            Debug.Log("Analytics " + customEventName + " " + string.Join(" ", fields));
        }
    }
}
