/*
 * Pairs a language key with its display text, held as the base pair's key and value.
 */
using System;
using UnityEngine;

namespace DrabeVan
{
    [Serializable]
    public class LocalizationLanguageData : KeyValueObject<string, string>
    {
        public LocalizationLanguageData(string languageKey, string description)
        {
            this.key = languageKey;
            this.value = description;
        }
    }
}
