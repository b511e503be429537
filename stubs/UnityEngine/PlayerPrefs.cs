// Stand-in for UnityEngine.PlayerPrefs and JsonUtility (Unity engine, not available here): preferences kept
// in a JSON file under persistentDataPath; ToJson writes public and [SerializeField] fields.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;
        private static string s_File;

        private static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_File != file)
                {
                    s_File = file;
                    s_Values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
                        : new Dictionary<string, object>();
                }
                return s_Values;
            }
        }

        public static string GetString(string key, string defaultValue) =>
            Values.TryGetValue(key, out var value) && value is string s ? s : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value;

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var value) && (value is double || value is float || value is long) ? System.Convert.ToSingle(value) : defaultValue;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void Save()
        {
            var values = Values;
            // Only Save writes the file here; Unity also writes preferences on application quit.
            File.WriteAllText(s_File, JsonConvert.SerializeObject(values));
        }
    }

    public static class JsonUtility
    {
        private class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(System.Type objectType)
            {
                var members = new List<MemberInfo>();
                // GetFields skips private fields declared in base classes, so an inherited private
                // [SerializeField] is left out here; Unity's ToJson writes it.
                foreach (var field in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (Object.IsSerialized(field)) members.Add(field);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                return property;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityFields() };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);
    }
}
