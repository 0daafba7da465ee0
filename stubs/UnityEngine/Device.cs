// Stand-in for the engine's device, storage and media parts (UnityEngine): input, screen,
// settings, player prefs, logging, JSON, web requests, cameras, rendering and sound, as far as
// src/ uses them. The settings are environment variables, which the README names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum TouchPhase { Began, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        // Set by the host for one frame.
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Setting("GAME_DATA_DIR", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BlocksGame"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// A fixed version string, whereas Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static NetworkReachability internetReachability => Setting("GAME_OFFLINE", "0") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only prints the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in Device";
        public static string deviceUniqueIdentifier => Application.Setting("GAME_DEVICE_ID", "device-" + Environment.MachineName);
    }

    public static class PlayerPrefs
    {
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Load() => System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, JsonElement>();

        static void Set(string key, object value)
        {
            Dictionary<string, JsonElement> all = Load();
            all[key] = JsonSerializer.SerializeToElement(value);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(all));
        }

        static JsonElement? Get(string key) => Load().TryGetValue(key, out JsonElement e) ? e : (JsonElement?)null;

        public static int GetInt(string key, int defaultValue = 0) => Get(key)?.GetInt32() ?? defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key)?.GetSingle() ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Ignores its arguments and returns an empty sprite, unlike Unity, which builds a sprite
        /// from that region of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    // A web request; no network is reached: the image it brings is a blank texture.
    public class WWW
    {
        public WWW(string url) { Console.WriteLine("[www] " + url); }
        public bool isDone { get; internal set; }
        public Texture2D texture => new Texture2D(100, 100);
        public void Dispose() { }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Specular", "3DModelsUI" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
    }

    public class Camera : Behaviour
    {
        const float fieldOfView = 60f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = 2f * p.x / Screen.width - 1f, ny = 2f * p.y / Screen.height - 1f;
            Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1f) * Screen.width / 2f, (l.y / (l.z * TanHalf) + 1f) * Screen.height / 2f, l.z);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a shader, even for an unknown name, whereas Unity returns null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Ignores the value, unlike Unity, which sets the named property on the material.
        /// </summary>
        public void SetFloat(string name, float value) { }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial => sharedMaterials.FirstOrDefault();
        /// <summary>
        /// Returns the shared material itself; in Unity, reading material gives the renderer its
        /// own copy of the material.
        /// </summary>
        public Material material
        {
            get => sharedMaterial;
            set => sharedMaterials = new[] { value };
        }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value.ToArray(); }
    }

    public class MeshRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute, ignoreListenerVolume;
        public float volume = 1f;
        /// <summary>
        /// Both calls do nothing here, so no sound plays; in Unity they play the clip.
        /// </summary>
        public void Play() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }
}
