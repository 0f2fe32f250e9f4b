/*
 * Keeps the supported-language list and a set of per-category databases, and moves their text
 * between those assets and one JSON file per database inside each language folder, under a root
 * path that depends on editor or player platform. At runtime LocalizationController calls Init,
 * LoadSupportLanguages and then LoadLocalizationJsonFiles for a language. The other methods merge
 * authored entries into existing translation files, write sample files, count words or characters,
 * validate, and build a sorted table of every character in use. All file access goes through
 * LoadTextFile and WriteTextFile, which log failures and return instead of throwing, so each loop
 * skips a missing or unreadable file and carries on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace DrabeVan
{
    public class LocalizationDatabase : ScriptableObject
    {
        [SerializeField]
        private string _jsonFileRootPathForEditor = "../Localization";

        [SerializeField]
        private string _jsonFileRootPathForBuild = "./Localization";

        /// <summary>
        /// Root that holds the language folders and the language list. The editor and non-macOS
        /// players use their configured path as given, while the macOS player places the build path
        /// under Application.dataPath.
        /// </summary>
        private string jsonFileRootPath
        {
            get
            {
                if (Application.isEditor)
                {
                    return this._jsonFileRootPathForEditor;
                }

                if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    return Path.Combine(Application.dataPath, this._jsonFileRootPathForBuild);
                }
                else
                {
                    return this._jsonFileRootPathForBuild;
                }
            }
        }

        [SerializeField]
        private string _uniqueTextFilesPath = "Fonts";

        /// <summary>
        /// Folder under Application.dataPath that holds the general-characters file and the
        /// generated unique-character tables.
        /// </summary>
        private string uniqueTextFilesPath
        {
            get
            {
                return Path.Combine(Application.dataPath, this._uniqueTextFilesPath);
            }
        }

        /// <summary>
        /// Null members are left out when writing and null JSON values are skipped when reading, so
        /// a missing or null field keeps its initializer; for example, StringData.note stays
        /// string.Empty.
        /// </summary>
        public static JsonSerializerSettings GetJsonSetting()
        {
            return new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
        }

        [SerializeField]
        private string UNIQUE_GENERAL_CHARACTER_FILE = "unique_generalCharacters.txt";

        /// <summary>
        /// Forwards Init to each entry of databases; every loop in this class calls through the
        /// ILocalizableDatabase as-cast, so each entry is expected to implement it.
        /// </summary>
        public void Init()
        {
            foreach (var database in this.databases)
            {
                (database as ILocalizableDatabase).Init();
            }
        }

        /// <summary>
        /// Name without extension, so the list is read from and written to
        /// &lt;root&gt;/supportLanguage.json, beside the language folders.
        /// </summary>
        private static string SUPPORT_LANGUAGE_FILE = "supportLanguage";

        /// <summary>
        /// The main language's files are rewritten straight from the authored entries during an
        /// update; englishLanguageKey names the folder that supplies source text for the other
        /// translations.
        /// </summary>
        public string mainLanguageKey = "zht";
        public string englishLanguageKey = "eng";

        /// <summary>
        /// 這隻json檔有特殊機制所以提前處理
        /// - 如果沒有就用定義的英文檔來當原文
        /// o 沒有新增字, 就當作是通過了
        /// o 有新增字，就需要有在版本中編輯過以免更新時被jsonRefresh
        /// </summary>
        public List<string> keysOfUseOriginRef = new List<string>() { "eng", "zhs" };

        [SerializeField]
        [KeyValueObject]
        public List<LocalizationLanguageData> supportLanguages = new List<LocalizationLanguageData>();

        /// <summary>
        /// Each entry's jsonFileName names its file inside every language folder.
        /// </summary>
        [SerializeField]
        public ScriptableObject[] databases;

        private IFileSystem fileSystem;
        private IJsonConvert jsonConvert;

        /// <summary>
        /// The helpers are built in the constructor, so every instance, including one Unity loads
        /// from an asset, has them before any other method runs.
        /// </summary>
        public LocalizationDatabase()
        {
            fileSystem = new FileSystem();
            jsonConvert = new JsonDotNetLinker(GetJsonSetting());
        }

        private string GetInfoMsgForUpdate()
        {
            var builder = new StringBuilder();
            builder.AppendLine("更新翻譯檔流程:");
            builder.AppendLine("- 平時開發時依照 新增刪除修改改變LocalizationStatsu");
            builder.AppendLine("- 打版本時同時用工具生成Json，送給翻譯人員翻譯");
            builder.AppendLine("- 建立基礎唯一字符表,變動可以考慮重建TMPFontAsset");
            builder.AppendLine("- UpdateLocalizationStatus，方便下次開發用");
            return builder.ToString();
        }

        [ContextMenu(nameof(UpdateAllJson))]
        private void UpdateAllJson()
        {
            foreach (var language in this.supportLanguages)
            {
                this.CleanLocalization();
                this.UpdateLocalizationJsonFiles(language.key);
            }
        }

        /// <summary>
        /// Writes a fixed set of ASCII letters, digits, punctuation and the space character;
        /// CreateUnqiueTxt reads this file as the base of every table.
        /// </summary>
        private void CreateUniqueGeneralCharactersFile()
        {
            var content = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ`1234567890-=[]\\;',./~!@#$%^&*()_+{}|:\" <>?";
            this.WriteTextFile(this.uniqueTextFilesPath, this.UNIQUE_GENERAL_CHARACTER_FILE, content, ".txt");
            Debug.Log(string.Format("Create file: {0}", Path.Combine(this.uniqueTextFilesPath, this.UNIQUE_GENERAL_CHARACTER_FILE)));
        }

        [ContextMenu(nameof(UpdateLocalizationStatus))]
        private void UpdateLocalizationStatus()
        {
            foreach (var database in this.databases)
            {
                (database as ILocalizableDatabase).ResetLocalizationStatus();
            }
        }

        /// <summary>
        /// Merges each database's authored entries into the language's existing file and writes the
        /// result back; the three branches below differ only in what becomes each entry's source
        /// text.
        /// </summary>
        private void UpdateLocalizationJsonFiles(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                Debug.LogWarning("[LocalizationDatabase] UpdateLocalizationJsonFiles fail, languageKey is null or Empty");
                return;
            }

            // Files live at <root>/<languageKey>/<jsonFileName>.json.
            var jsonDir = Path.Combine(this.jsonFileRootPath, languageKey);

            foreach (var database in this.databases)
            {
                var iDatabase = database as ILocalizableDatabase;
                var jsonFileName = iDatabase.jsonFileName;
                var jsonStr = this.LoadTextFile(jsonDir, jsonFileName, ".json");
                // No file yet: the authored entries are written as they are, each with its own
                // text as its source.
                if (jsonStr == null)
                {
                    Debug.Log($"[LocalizationDatabase] UpdateLocalizationJsonFiles json no exists: {jsonFileName}");
                    var data = iDatabase.GetLocalizationDatas();
                    var content = jsonConvert.SerializeObject(data, true);
                    this.WriteTextFile(jsonDir, jsonFileName, content);
                    continue;
                }

                // merge localization data with database's data.
                var localData = jsonConvert.DeserializeObject(jsonStr, iDatabase.GetLocalizationDataType());
                string content2 = null;
                // Main language: the file becomes an exact copy of the authored entries. The merge
                // still runs, with its result discarded, only to strip matched keys from localData
                // for the (Remove) file below.
                if (languageKey == this.mainLanguageKey)
                {
                    var data2 = iDatabase.GetLocalizationDatas();
                    content2 = jsonConvert.SerializeObject(data2, true);
                    iDatabase.UpdateLocalizationDatas(localData, null);
                }
                else if (this.keysOfUseOriginRef.Contains(languageKey))
                {
                    // Languages in keysOfUseOriginRef keep their translated text and take the
                    // authored text as their source.
                    var refData = iDatabase.UpdateLocalizationDatas(localData, null);
                    content2 = jsonConvert.SerializeObject(refData, true);
                }
                else
                {
                    // Other languages take the English file's text as each entry's source; if that
                    // file is missing, engObj stays null and the merge falls back to the authored
                    // text.
                    var engLangueLage = Path.Combine(this.jsonFileRootPath, this.englishLanguageKey);
                    var engJsonStr = this.LoadTextFile(engLangueLage, jsonFileName, ".json");
                    object engObj = null;
                    if (engJsonStr == null)
                    {
                        Debug.LogWarning($"no find english localization: {jsonFileName}");
                    }
                    else
                    {
                        engObj = jsonConvert.DeserializeObject(engJsonStr, iDatabase.GetLocalizationDataType());
                    }

                    var refData = iDatabase.UpdateLocalizationDatas(localData, engObj);
                    content2 = jsonConvert.SerializeObject(refData, true);
                }

                this.WriteTextFile(jsonDir, jsonFileName, content2);

                // When the output differs from what was read, the entries the merge did not
                // consume are saved beside it as <jsonFileName>(Remove).json; for example, a key
                // deleted from the database keeps its old translation there.
                if (content2 != jsonStr)
                {
                    var localContent = jsonConvert.SerializeObject(localData, true);
                    if (!string.IsNullOrEmpty(localContent))
                        this.WriteTextFile(jsonDir, jsonFileName + "(Remove)", localContent);
                }
            }
        }

        [ContextMenu(nameof(CreateSampleJson))]
        private void CreateSampleJson()
        {
            // Writes the current authored entries into a folder named "sample", one file per
            // database, overwriting without reading any existing file.
            this.CleanLocalization();
            this.CreateLocalizationJsonFiles("sample");
        }

        private void CreateLocalizationJsonFiles(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                return;
            }

            var jsonDir = Path.Combine(this.jsonFileRootPath, languageKey);
            foreach (var database in this.databases)
            {
                var iDatabase = database as ILocalizableDatabase;
                var jsonFileName = iDatabase.jsonFileName;
                var content = jsonConvert.SerializeObject(iDatabase.GetLocalizationDatas(), true);
                this.WriteTextFile(jsonDir, jsonFileName, content);
            }
        }

        /// <summary>
        /// Creates the folder if needed and deletes any old file before saving; errors are only
        /// logged, so the caller's loop continues.
        /// </summary>
        private void WriteTextFile(string directPath, string filename, string content, string extension = ".json")
        {
            try
            {
                if (!fileSystem.DirectoryExists(directPath))
                {
                    fileSystem.CreateDirectory(directPath);
                }

                var path = Path.Combine(directPath, filename + extension);
                if (fileSystem.FileExists(path))
                {
                    fileSystem.DeleteFile(path);
                }

                fileSystem.SaveText(path, content);
                Debug.Log($"[LocalizationDatabase] WriteTextFile Done: {path}");
            }
            catch (Exception e)
            {
                Debug.LogError($"[LocalizationDatabase] WriteTextFile ERROR: {e}");
            }
        }

        /// <summary>
        /// Hands each database its file's data through SetLocalizationDatas. The result is false
        /// when any file is missing, but the other files still load, and a database without a file
        /// keeps whatever data it held before.
        /// </summary>
        public bool LoadLocalizationJsonFiles(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                return false;
            }

            var jsonDir = Path.Combine(this.jsonFileRootPath, languageKey);

            var result = true;
            foreach (var database in this.databases)
            {
                var iDatabase = database as ILocalizableDatabase;
                var jsonFileName = iDatabase.jsonFileName;
                var jsonStr = this.LoadTextFile(jsonDir, jsonFileName, ".json");
                if (jsonStr == null)
                {
                    result = false;
                    Debug.LogWarning($"[LocalizationDatabase] LoadLocalizationJsonFiles json no exists: {jsonFileName}");
                    continue;
                }

                var data = jsonConvert.DeserializeObject(jsonStr, iDatabase.GetLocalizationDataType());
                iDatabase.SetLocalizationDatas(data);
            }

            return result;
        }

        /// <summary>
        /// Returns null for a missing folder, a missing file or any exception, and each caller
        /// treats null as a reason to skip that file.
        /// </summary>
        private string LoadTextFile(string directPath, string filename, string extension = ".json")
        {
            try
            {
                if (!fileSystem.DirectoryExists(directPath))
                {
                    Debug.LogWarning($"[LocalizationDatabase] LoadTextFile Directory no exists: {directPath}");
                    return null;
                }

                var path = Path.Combine(directPath, filename + extension);
                if (!fileSystem.FileExists(path))
                {
                    Debug.LogWarning($"[LocalizationDatabase] LoadTextFile File no exists: {path}");
                    return null;
                }

                Debug.Log($"[LocalizationDatabase] LoadTextFile Done: {path}");
                var content = fileSystem.LoadText(path);
                return content;
            }
            catch (Exception e)
            {
                Debug.LogError($"LoadTextFile ERROR: {e}");
                return null;
            }
        }

        /// <summary>
        /// Sums each database's word count for one language; the counts only go to the log, and
        /// missing files are skipped.
        /// </summary>
        public void CountWordsCountFromJsonFile(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                return;
            }

            var jsonDir = Path.Combine(this.jsonFileRootPath, languageKey);
            var totalWordCount = 0;
            foreach (var database in this.databases)
            {
                var iDatabase = database as ILocalizableDatabase;
                var jsonFileName = iDatabase.jsonFileName;
                var jsonStr = this.LoadTextFile(jsonDir, jsonFileName, ".json");
                if (jsonStr == null)
                {
                    Debug.LogWarning($"[LocalizationDatabase] CountWordsCountFromJsonFile json no exists: {jsonFileName}");
                    continue;
                }

                var data = jsonConvert.DeserializeObject(jsonStr, iDatabase.GetLocalizationDataType());
                var wordCount = iDatabase.GetWordsCount(data);
                totalWordCount += wordCount;
                Debug.LogWarningFormat("DB[{0}] WordsCount[{1}]", database.name, wordCount);
            }

            Debug.LogWarning("Total Words Count: " + totalWordCount);
        }

        /// <summary>
        /// Same walk as the word count, summing each database's character count instead.
        /// </summary>
        public void CountCharactersCountFromJsonFile(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                return;
            }

            var jsonDir = Path.Combine(this.jsonFileRootPath, languageKey);
            var totalCount = 0;
            foreach (var database in this.databases)
            {
                var iDatabase = database as ILocalizableDatabase;
                var jsonFileName = iDatabase.jsonFileName;
                var jsonStr = this.LoadTextFile(jsonDir, jsonFileName, ".json");
                if (jsonStr == null)
                {
                    Debug.LogWarning($"[LocalizationDatabase] CountCharactersCountFromJsonFile json no exists: {jsonFileName}");
                    continue;
                }

                var data = jsonConvert.DeserializeObject(jsonStr, iDatabase.GetLocalizationDataType());
                var count = iDatabase.GetCharactersCount(data);
                totalCount += count;
                Debug.LogWarningFormat("DB[{0}] Characters Count[{1}]", database.name, count);
            }

            Debug.LogWarning("Total Characters Count: " + totalCount);
        }

        /// <summary>
        /// Returns false only when a file is missing; problems inside a file are reported by each
        /// database's ValidateLocalizationDatas and do not change the result.
        /// </summary>
        public bool ValidateLocalizationJsonFiles(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                Debug.LogError("[LocalizationDatabase] ValidateLocalizationJsonFiles fail, languageKey error: " + languageKey);
                return false;
            }

            var jsonDir = Path.Combine(this.jsonFileRootPath, languageKey);

            var result = true;
            foreach (var database in this.databases)
            {
                var iDatabase = database as ILocalizableDatabase;
                var jsonFileName = iDatabase.jsonFileName;
                var jsonStr = this.LoadTextFile(jsonDir, jsonFileName, ".json");
                if (jsonStr == null)
                {
                    result = false;
                    Debug.LogError($"[LocalizationDatabase] ValidateLocalizationJsonFiles json no exists: {jsonFileName}");
                    continue;
                }

                var obj = jsonConvert.DeserializeObject(jsonStr, iDatabase.GetLocalizationDataType());
                iDatabase.ValidateLocalizationDatas(obj);
            }

            return result;
        }

        /// <summary>
        /// Writes supportLanguages to &lt;root&gt;/supportLanguage.json; a null list is written as
        /// an empty one.
        /// </summary>
        [ContextMenu(nameof(CreateSupportLanguages))]
        public void CreateSupportLanguages()
        {
            if (this.supportLanguages == null)
            {
                var content = jsonConvert.SerializeObject(new List<LocalizationLanguageData>(), true);
                var filename = SUPPORT_LANGUAGE_FILE;
                this.WriteTextFile(this.jsonFileRootPath, filename, content);
            }
            else
            {
                var content = jsonConvert.SerializeObject(this.supportLanguages, true);
                var filename = SUPPORT_LANGUAGE_FILE;
                this.WriteTextFile(this.jsonFileRootPath, filename, content);
            }
        }

        [ContextMenu(nameof(LoadSupportLanguages))]
        public void LoadSupportLanguages()
        {
            var filename = SUPPORT_LANGUAGE_FILE;
            var jsonStr = this.LoadTextFile(this.jsonFileRootPath, filename);
            if (jsonStr == null)
            {
                Debug.LogError($"[LocalizationDatabase] LoadSupportLanguages json no exists: {filename}");
                return;
            }

            this.supportLanguages = (List<LocalizationLanguageData>)jsonConvert.DeserializeObject(jsonStr, typeof(List<LocalizationLanguageData>));
        }

        /// <summary>
        /// Builds one table covering every supported key; for example, keys zht and eng produce
        /// unique_zht_eng.txt.
        /// </summary>
        public void CreateUnqiueTxtByAllLanguage()
        {
            var listLanguageKey = new List<string>();
            foreach (var langauge in this.supportLanguages)
            {
                listLanguageKey.Add(langauge.key);
            }

            this.CreateUnqiueTxt(listLanguageKey.ToArray());
        }

        /// <summary>
        /// Gathers every distinct character from the general-characters file, every language's
        /// display name and every value in the given languages' files into one HashSet, then writes
        /// them sorted.
        /// </summary>
        public void CreateUnqiueTxt(string[] languageKeys)
        {
            var filename = "unique";
            var uniqueCharacters = new HashSet<char>();

            //=================
            // 先檢查基本格式
            //=================
            var content = this.LoadTextFile(this.uniqueTextFilesPath, this.UNIQUE_GENERAL_CHARACTER_FILE, ".txt");
            if (string.IsNullOrEmpty(content))
            {
                Debug.LogWarning("[LocalizationDatabase] CreateUnqiueTxt generalChars no exists: " + this.UNIQUE_GENERAL_CHARACTER_FILE);
            }
            else
            {
                foreach (var character in content)
                {
                    uniqueCharacters.Add(character);
                }
            }

            //==================
            // 文化名稱寫在這裡
            //==================
            foreach (var setting in this.supportLanguages)
            {
                // Every display name joins the set, including those of languages not listed in
                // languageKeys.
                var content2 = setting.value;
                foreach (var character in content2)
                {
                    uniqueCharacters.Add(character);
                }
            }

            //==================
            //  迴圈多語系
            //==================
            foreach (var keyString in languageKeys)
            {
                // The output name grows with each key, so it follows the order of languageKeys:
                // ["zht","eng"] gives unique_zht_eng.
                filename += string.Format("_{0}", keyString);
                var jsonDir = Path.Combine(this.jsonFileRootPath, keyString);
                foreach (var database in this.databases)
                {
                    var iDatabase = database as ILocalizableDatabase;
                    var jsonFileName = iDatabase.jsonFileName;
                    var jsonStr = this.LoadTextFile(jsonDir, jsonFileName, ".json");
                    if (jsonStr == null)
                    {
                        Debug.LogWarning($"[LocalizationDatabase] CreateUnqiueTxt json no exists: {jsonFileName}");
                        continue;
                    }

                    var data = jsonConvert.DeserializeObject(jsonStr, iDatabase.GetLocalizationDataType());
                    iDatabase.FetchUniqueCharacters(data, ref uniqueCharacters);
                    Debug.LogFormat("FetchUniqueCharacters [{0}] Done", database.name);
                }
            }

            //=============
            // 輸出結果
            //=============
            var results = new List<char>(uniqueCharacters);
            // Characters sort by UTF-16 code value, so digits come before uppercase letters, which
            // come before lowercase letters.
            results.Sort();
            var textBuilder = new StringBuilder();
            foreach (var character in results)
            {
                textBuilder.Append(character);
            }

            // Saved as .txt in the unique-characters folder, replacing any earlier table with the
            // same name.
            this.WriteTextFile(this.uniqueTextFilesPath, filename, textBuilder.ToString(), ".txt");
            Debug.Log($"CreateUnqiueTxt DONE: {filename}");
        }

        /// <summary>
        /// Drops each database's loaded translation data.
        /// </summary>
        private void CleanLocalization()
        {
            foreach (var database in this.databases)
            {
                (database as ILocalizableDatabase).CleanLocalization();
            }
        }
    }
}
