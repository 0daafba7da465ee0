// Stand-in for the game server's JSON helper (PlayFab.Json); it hands on to System.Text.Json.
using System.Text.Json;

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T DeserializeObject<T>(string json, object jsonSerializerStrategy = null) => JsonSerializer.Deserialize<T>(json, options);
        public static string SerializeObject(object json) => JsonSerializer.Serialize(json, options);
    }
}
