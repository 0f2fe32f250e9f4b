/*
 * Abstracts JSON serialization both ways; goodToRead, off by default, asks for more readable
 * output.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DrabeVan
{
    public interface IJsonConvert
    {
        string SerializeObject(object obj, bool goodToRead = false);
        object DeserializeObject(string value, Type type);
        T DeserializeObject<T>(string value);
    }
}
