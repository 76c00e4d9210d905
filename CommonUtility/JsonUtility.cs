/*
 * Converts objects to JSON text and back using Newtonsoft.Json's default settings.
 */
using Newtonsoft.Json;

namespace CommonUtility
{
    /// <summary>Newtonsoft.Json honours [DataContract]/[DataMember(Name)]/[IgnoreDataMember].</summary>
    public static class JsonUtility
    {
        public static string SerializeToJson<T>(T data) => JsonConvert.SerializeObject(data);
        public static T DeserializeToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
