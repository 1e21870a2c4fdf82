// Stand-in for the Unity engine (UnityEngine): math types, time, application, preferences, log,
// Resources, and the plain components the scripts use (camera, canvas, 2D physics, animator, audio).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Unity's Lerp clamps t to 0..1, but this one does not, so (0,0,0) to (10,0,0) at t = 1.1
        /// gives x = 11.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 position => new Vector2(x, y);
        public Vector2 size => new Vector2(width, height);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI, Deg2Rad = PI / 180f;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed repeats the same sequence on every run, unlike Unity, which seeds its
        /// generator differently at each start.
        /// </summary>
        static System.Random s_random = new System.Random(7);
        public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);
        /// <summary>The int form excludes max.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_random.Next(min, max);
    }

    public static class Time
    {
        internal static double m_time;
        public static float time => (float)m_time;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => Host.FrameTime;
        public static int frameCount { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity starts this at SleepTimeout.SystemSetting, not NeverSleep.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.NeverSleep;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Log }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action<string> deepLinkActivated;

        /// <summary>Always false: this is a player, so every purchase path runs for real.</summary>
        public static bool isEditor => false;
        /// <summary>Set by the host.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string absoluteURL = "";

        /// <summary>The host hands a deep link in, as the device does when the app is opened by one.</summary>
        public static void ActivateDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(message);
            // The stack trace is always empty here, where Unity passes the trace of the logging
            // call.
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// A null message prints an empty line here, where Unity logs the text Null.
        /// </summary>
        public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);
        public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
    }

    /// <summary>Kept from one run to the next in prefs.json beside the build output, as a device keeps them.</summary>
    public static class PlayerPrefs
    {
        static string s_file = Path.Combine(AppContext.BaseDirectory, "prefs.json");
        static Dictionary<string, JsonElement> s_values = File.Exists(s_file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_file)) : new Dictionary<string, JsonElement>();
        public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out JsonElement v) ? v.GetString() : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out JsonElement v) ? v.GetInt32() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);

        static void Set(string key, object value)
        {
            s_values[key] = JsonSerializer.SerializeToElement(value);
            // Each Set rewrites the whole file at once, where Unity writes preferences to disk on
            // PlayerPrefs.Save or when the application quits.
            File.WriteAllText(s_file, JsonSerializer.Serialize(s_values));
        }
    }

    public sealed class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Text assets and audio clips from the shipped Resources/ folder; prefabs from the layouts.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(TextAsset))
                return new[] { ".json", ".txt" }.Where(e => File.Exists(file + e)).Select(e => new TextAsset { name = path, text = File.ReadAllText(file + e) }).FirstOrDefault() as T;
            if (typeof(T) == typeof(AudioClip))
                return File.Exists(file + ".wav") ? AudioClip.FromWav(File.ReadAllBytes(file + ".wav"), path) as T : null;
            GameObject prefab = Host.Prefab(path);
            return prefab == null ? null : prefab as T ?? prefab.GetComponent<T>();
        }
    }

    public sealed class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Host.FindComponent<Camera>();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG header; nothing is decoded further.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPG data, which Unity's LoadImage decodes, returns false here. Width and height are
            // read big-endian, so bytes 00 00 01 00 give 256.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// The rect and pivot are ignored, where Unity cuts the sprite from that rect of the
        /// texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class AudioClip : Object
    {
        public float length;

        /// <summary>The clip's length, read from a WAV header; null for data that is not a WAV.</summary>
        internal static AudioClip FromWav(byte[] data, string name)
        {
            if (data.Length < 12 || System.Text.Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return null;
            int byteRate = 0;
            for (int i = 12; i + 8 <= data.Length; i += 8 + BitConverter.ToInt32(data, i + 4))
            {
                string chunk = System.Text.Encoding.ASCII.GetString(data, i, 4);
                if (chunk == "fmt ") byteRate = BitConverter.ToInt32(data, i + 16);
                if (chunk == "data" && byteRate > 0) return new AudioClip { name = name, length = (float)BitConverter.ToInt32(data, i + 4) / byteRate };
            }
            return null;
        }
    }

    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
        public bool loop;
        public float time;
        bool m_playing;

        public bool isPlaying => m_playing;
        public void Play() { time = 0; m_playing = true; }
        public void Stop() { m_playing = false; }

        void Update()
        {
            if (!m_playing) return;
            time += Time.deltaTime;
            if (clip == null || time >= clip.length)
            {
                if (loop && clip != null && clip.length > 0) time -= clip.length;
                else m_playing = false;
            }
        }
    }

    public enum ForceMode2D { Impulse }

    /// <summary>Gravity, damping and motion each fixed step, moving the transform. A body enters
    /// the simulation at rest each time its object becomes active.</summary>
    public class Rigidbody2D : MonoBehaviour
    {
        public bool isKinematic;
        public float drag, gravityScale = 1;
        public Vector2 velocity;
        public float angularVelocity;

        /// <summary>
        /// Velocity gains the whole force, as Unity's Impulse gives a body of mass 1, since this
        /// stub has no mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;

        void OnEnable()
        {
            velocity = Vector2.zero;
            angularVelocity = 0;
        }

        void FixedUpdate()
        {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            velocity = (velocity + new Vector2(0, -9.81f * gravityScale * dt)) * (1 / (1 + drag * dt));
            // Each step moves the local position, where Unity simulates the body in world space,
            // so the two differ under a rotated or scaled parent.
            transform.localPosition += (Vector3)(velocity * dt);
            transform.localEulerAngles += new Vector3(0, 0, angularVelocity * dt);
        }
    }

    /// <summary>An event of an animation clip: the clip started by trigger calls functionName on
    /// the animator's object after time seconds. The layouts fill these in.</summary>
    [Serializable]
    public class AnimationEvent
    {
        /// <summary>
        /// Unity's AnimationEvent has no trigger field. There the animator's state machine decides
        /// which clip, and so which events, a trigger starts.
        /// </summary>
        public string trigger, functionName;
        public float time;
    }

    public class Animator : MonoBehaviour
    {
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public void SetTrigger(string name)
        {
            foreach (var e in events.Where(e => e.trigger == name)) StartCoroutine(Fire(e));
        }

        System.Collections.IEnumerator Fire(AnimationEvent e)
        {
            yield return new WaitForSeconds(e.time);
            foreach (var c in gameObject.m_components.OfType<MonoBehaviour>().ToList()) Host.Send(c, e.functionName);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }
}

namespace UnityEngine.Monetization { }
