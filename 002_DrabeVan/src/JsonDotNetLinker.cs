/*
 * Fulfils IJsonConvert with Newtonsoft's JsonConvert. Every call is given the settings chosen when
 * the instance was built.
 */
namespace DrabeVan
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// NuGet & com.jillejr.newtonsoft.json-for-unity
    /// </summary>
    public class JsonDotNetLinker : IJsonConvert
    {
        /// <summary>
        /// Shared by every call on this instance; the parameterless constructor uses a default
        /// JsonSerializerSettings.
        /// </summary>
        private JsonSerializerSettings settings;

        public JsonDotNetLinker()
        {
            settings = new JsonSerializerSettings();
        }

        public JsonDotNetLinker(JsonSerializerSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// goodToRead switches from compact output to indented output.
        /// </summary>
        public string SerializeObject(object obj, bool goodToRead)
        {
            var format = Formatting.None;
            if (goodToRead)
            {
                format = Formatting.Indented;
            }
            return JsonConvert.SerializeObject(obj, format, settings);
        }

        /// <summary>
        /// The target type is given at run time, for callers that only know it as a Type.
        /// </summary>
        public object DeserializeObject(string value, Type type)
        {
            return JsonConvert.DeserializeObject(value, type, settings);
        }

        public T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, settings);
        }
    }
}
