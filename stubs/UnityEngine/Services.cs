// Engine stand-in (plain, not Unity): log, application and device facts, PlayerPrefs, JsonUtility,
// WWW, resources, and the animation, particle and audio components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message, Object context = null) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
    }

    public static class Application
    {
        /// <summary>The version of the program; the Host sets its own assembly's.</summary>
        public static string version { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3);
        public static bool isEditor { get { return false; } }
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // Without the variable, the folder is named by the process id, so each run gets a
                // fresh one and PlayerPrefs start empty, while Unity keeps one folder per product
                // across runs.
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-stand-in-" + Environment.ProcessId);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.OSVersion.Platform + " " + Environment.MachineName; } }
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant(); }
        }
    }

    /// <summary>Kept as JSON in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static string s_File;
        static Dictionary<string, string> s_Values;

        static Dictionary<string, string> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != s_File)
                {
                    s_File = file;
                    s_Values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        static void Save() { File.WriteAllText(s_File, JsonSerializer.Serialize(s_Values)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields writes public fields and public properties but skips
        /// private fields, whereas Unity's JsonUtility writes public and [SerializeField] fields
        /// and no properties.
        /// </summary>
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    /// <summary>Performs the HTTP GET, or the POST of a form, at once; a yield on it resumes next frame.</summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url, WWWForm form = null)
        {
            this.url = url;
            try
            {
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                request.Headers.ConnectionClose = true;
                if (form != null) request.Content = new FormUrlEncodedContent(form.Fields);
                using (var response = s_Client.Send(request))
                {
                    text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                text = "";
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        public string url { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }
    }

    public static class Resources
    {
        /// <summary>The prefab that the Host registered under this name.</summary>
        public static Object Load(string path) { return Engine.Prefab(path); }
    }

    public class Animator : Behaviour
    {
        /// <summary>The parameters set so far, by name.</summary>
        public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class AudioSource : Behaviour { }

    public class AudioClip : Object { }

    public class Sprite : Object { }
}
