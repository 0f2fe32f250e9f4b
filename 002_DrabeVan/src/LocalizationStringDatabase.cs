/*
 * Holds one category's authored text entries as an asset and serves them by key. Lookups read the
 * translation loaded from JSON when there is one, and the authored list otherwise. The explicit
 * ILocalizableDatabase members are what LocalizationDatabase calls to export copies, merge
 * authored entries into an older file, install loaded data, count, collect characters and
 * validate. The loaded list is NonSerialized, so it is never saved into the asset, and setting it
 * to null switches lookups back to the authored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrabeVan
{
    public abstract class LocalizationStringDatabase : ScriptableObject, ILocalizableDatabase
    {
        public List<StringData> datas = new List<StringData>();

        /// <summary>
        /// Active translation; it stays null until SetLocalizationDatas or validation fills it, and
        /// CleanLocalization resets it.
        /// </summary>
        [NonSerialized]
        private List<StringData> localization;

        /// <summary>
        /// Base name of this database's file inside every language folder.
        /// </summary>
        [SerializeField]
        public string jsonFileName;

        public string generateClassPath;
        public string generateNameSpace;
        public string generateClassName;

        public abstract void Init();

        public static LocalizationStringDatabase GetStringDBInstanceOnEditor(string dbName)
        {
            return null;
        }

        /// <summary>
        /// Passes the distinct keys, together with the target path, class name and namespace, to
        /// GenerateClassUtility.
        /// </summary>
        [ContextMenu(nameof(GenerateLocalizationKeyClass))]
        private void GenerateLocalizationKeyClass()
        {
            var datas = this.datas.Select(arg => arg.key).ToList().Distinct().ToArray();
            GenerateClassUtility.GenerateConstValueClass(datas,
                this.generateClassPath,this.generateClassName, this.generateNameSpace
                ,false);
        }

        private void CleanLocalizationTemp()
        {
            this.localization = null;
        }

        public void ResetLocalizationStatus()
        {
        }

        /// <summary>
        /// Returns the first entry with the key from the active list; a missing key logs a warning
        /// and gives an empty string.
        /// </summary>
        public string GetLocString(string key)
        {
            StringData data = null;

            if (this.localization != null)
            {
                data = this.localization.Find(obj => obj.key == key);
            }
            else
            {
                data = this.datas.Find(obj => obj.key == key);
            }
            
            if (data == null)
            {
                Debug.LogWarning("[LocalizationStringDatabase] GetString fail: " + key);
                return string.Empty;
            }
            else
            {
                return data.value;
            }
        }

        /// <summary>
        /// Entries sharing a key form a variant set; GetRandomOne picks among the matches, and no
        /// match gives an empty string.
        /// </summary>
        public string GetLocStringsRandom(string key)
        {
            List<StringData> datas = null;

            if (this.localization != null)
            {
                datas = this.localization.FindAll(obj => obj.key == key);
            }
            else
            {
                datas = this.datas.FindAll(obj => obj.key == key);
            }

            if (datas == null || datas.Count <= 0)
            {
                Debug.LogWarning("[GetLocStringRandom] GetStringList fail: " + key);
                return string.Empty;
            }

            return datas.GetRandomOne().value;
        }

        /// <summary>
        /// Returns every value stored under the key, in list order; when nothing matches the list
        /// is empty.
        /// </summary>
        public List<string> GetStringGroup(string groupKey)
        {
            List<StringData> datas = null;

            if (this.localization != null)
            {
                datas = this.localization.FindAll(obj => obj.key == groupKey);
            }
            else
            {
                datas = this.datas.FindAll(obj => obj.key == groupKey);
            }

            if (datas == null)
            {
                Debug.LogWarning("[LocalizationStringDatabase] GetStringList fail: " + groupKey);
                return new List<string>();
            }
            else
            {
                return datas.Select(arg => arg.value).ToList();
            }
        }

        string ILocalizableDatabase.jsonFileName
        {
            get
            {
                return this.jsonFileName;
            }
        }

        Type ILocalizableDatabase.GetLocalizationDataType()
        {
            return typeof(List<StringData>);
        }

        /// <summary>
        /// Copies each authored entry with an empty note and its own text as source, so serializing
        /// the result leaves the asset untouched.
        /// </summary>
        object ILocalizableDatabase.GetLocalizationDatas()
        {
            var localization = new List<StringData>();
            foreach (var data in this.datas)
            {
                localization.Add(new StringData(data.key, data.value, data.isChanged, data.value));
            }
            return localization;
        }

        void ILocalizableDatabase.SetLocalizationDatas(object data)
        {
            this.localization = (List<StringData>)data;
        }

        /// <summary>
        /// For each authored entry, the first old entry with the same key keeps its translated text
        /// and note and takes the authored isChanged. Its source is the English text for that key
        /// when an English list is given and contains it, and the authored text otherwise. Example:
        /// with authored A and B and an old list of A="x" and C, the result has A="x" and B with
        /// its authored text, and oldObj is left holding C.
        /// </summary>
        object ILocalizableDatabase.UpdateLocalizationDatas(object oldObj, object engObj)
        {
            var newData = new List<StringData>();

            var oldData = (List<StringData>)oldObj;

            List<StringData> engData = null;
            if (engObj != null)
            {
                engData = (List<StringData>)engObj;
            }

            foreach (var data in this.datas)
            {
                var target = oldData.Find(obj => obj.key == data.key);

                if (target != null)
                {
                    var valueOrign = data.value;
                    // using Eng-odering as valueOrign.
                    if (engData != null)
                    {
                        var engvalue = engData.Find(o => o.key == data.key);
                        if (engvalue != null)
                        {
                            valueOrign = engvalue.value;
                            // Matched English entries are consumed too, so duplicate keys take
                            // successive English texts.
                            engData.Remove(engvalue);
                        }
                    }

                    // SUCESS: 完成修改,沿用原本的翻譯
                    var attach = new StringData(data.key, target.value, target.note, data.isChanged, valueOrign);
                    newData.Add(attach);
                    // Removing the match pairs duplicate keys in order, so the second authored A
                    // meets the second old A, and it leaves in oldObj only the keys the database
                    // no longer has.
                    oldData.Remove(target);
                }
                else
                {
                    // SUCESS: 新增的格式，用舊格式的key建立新格式
                    newData.Add(new StringData(data.key, data.value, data.isChanged, data.value));
                }
            }

            return newData;
        }

        void ILocalizableDatabase.CleanLocalization()
        {
            this.localization = null;
        }

        /// <summary>
        /// Splits on single spaces, so "Open the door" counts 3 and text without spaces counts 1;
        /// null values are skipped.
        /// </summary>
        int ILocalizableDatabase.GetWordsCount(object serializeData)
        {
            var data = (List<StringData>)serializeData;
            var result = 0;
            var c = new char[] { ' ' };
            foreach (var obj in data)
            {
                if (obj.value == null) continue;
                result += obj.value.Split(c).Length;
            }

            return result;
        }

        /// <summary>
        /// Counts UTF-16 code units per value, skipping null values.
        /// </summary>
        int ILocalizableDatabase.GetCharactersCount(object serializeData)
        {
            var data = (List<StringData>)serializeData;
            var result = 0;

            foreach (var obj in data)
            {
                if (obj.value == null) continue;
                result += obj.value.Length;
            }

            return result;
        }

        /// <summary>
        /// Adds every character of every value to the shared set, which keeps growing across
        /// databases and languages.
        /// </summary>
        void ILocalizableDatabase.FetchUniqueCharacters(object serializeData, ref HashSet<char> uniqueCharacters)
        {
            var datas = (List<StringData>)serializeData;

            foreach (var obj in datas)
            {
                var content1 = obj.value;
                foreach (var character in content1)
                {
                    uniqueCharacters.Add(character);
                }
            }
        }

        /// <summary>
        /// Installs the file's data as the active translation, then logs an error for each authored
        /// entry whose key is empty or has no non-empty text in that data; the data stays active
        /// afterwards.
        /// </summary>
        void ILocalizableDatabase.ValidateLocalizationDatas(object serializeData)
        {
            this.localization = (List<StringData>)serializeData;

            Debug.LogFormat("Validate stringDB[{0}] Start", this.name);
            foreach (var d in this.datas)
            {
                var key = d.key;
                if (string.IsNullOrEmpty(key))
                {
                    Debug.LogErrorFormat("[ValidateLocalizationDatas] fail key, DB[{0}] key[{1}]", this.name, key);
                }

                if (string.IsNullOrEmpty(this.GetLocString(key)))
                {
                    Debug.LogErrorFormat("[ValidateLocalizationDatas] fail no key or desc, DB[{0}] key[{1}]", this.name, key);
                }
            }

            Debug.LogFormat("Validate stringDB[{0}] Done", this.name);
        }
    }

    [Serializable]
    public class StringData
    {
        /// <summary>
        /// Text the translation was made from: after a merge, the English text or the authored
        /// text, as chosen in UpdateLocalizationDatas.
        /// </summary>
        [HideInInspector]
        public string _valueOrign;

        /// <summary>
        /// Carried over from the authored entry on export and merge; GetColor shows entries that
        /// have it set in light red.
        /// </summary>
        public bool isChanged;

        /// <summary>
        /// Text up to the first newline, or the whole value when it has none.
        /// </summary>
        private string GetValueFirstLine()
        {
            return this.value.Split(new char[] { '\n' }).First();
        }

        private Color GetColor()
        {
            if (this.isChanged)
            {
                return new Color(255f / 255f, 204f / 255f, 204f / 255f, 1f);
            }
            return Color.white;
        }

        /// <summary>
        /// With null values ignored, these string.Empty defaults survive JSON that omits these
        /// fields or sets them to null.
        /// </summary>
        public string key = string.Empty;
        [TextArea]
        public string value = string.Empty;
        [HideInInspector]
        public string note = string.Empty;

        /// <summary>
        /// Lets Json.NET create an entry and then fill in its fields.
        /// </summary>
        public StringData()
        { }

        public StringData(string key, string value, string note, bool isChanged, string valueOrign)
        {
            this.key = key;
            this.value = value;
            this.note = note;
            this.isChanged = isChanged;
            this._valueOrign = valueOrign;
        }

        public StringData(string key, string value, bool isChanged, string valueOrign)
        {
            this.key = key;
            this.value = value;
            this.note = string.Empty;
            this.isChanged = isChanged;
            this._valueOrign = valueOrign;
        }
    }
}
