/*
 * Fulfils IJsonConvert with Unity's built-in JsonUtility, which maps public and [SerializeField]
 * fields of serializable classes and structs.
 */
namespace DrabeVan
{
    using System;
    using UnityEngine;

    public class JsonUtilityLinker : IJsonConvert
    {
        /// <summary>
        /// goodToRead maps to JsonUtility's prettyPrint flag.
        /// </summary>
        public string SerializeObject(object obj, bool goodToRead)
        {
            return JsonUtility.ToJson(obj, goodToRead);
        }

        /// <summary>
        /// JsonUtility expects a JSON object at the top level, so a bare JSON array cannot be read
        /// here.
        /// </summary>
        public object DeserializeObject(string value, Type type)
        {
            return JsonUtility.FromJson(value, type);
        }

        public T DeserializeObject<T>(string value)
        {
            return JsonUtility.FromJson<T>(value);
        }
    }
}
