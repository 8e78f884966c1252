// Sign-in and economy service stand-in (plain, not the PlayFab SDK): JSON by System.Text.Json, fields included.
using System.Text.Json;

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };
        public static string SerializeObject(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
        public static T DeserializeObject<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }
}
