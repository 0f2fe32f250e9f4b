/*
 * Scene component that gives the game one localization database. Init publishes it as the static
 * instance, initializes the database and loads the language list. ResetLanguage then loads that
 * language's JSON files and notifies every registered callback. The current key is serialized, so
 * ResetCurrentLanguage reloads whichever key was set in the inspector or chosen last.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrabeVan
{
    public class LocalizationController : MonoBehaviour
    {
        public static LocalizationController instance;

        [SerializeField]
        private LocalizationDatabase database;
        [SerializeField]
        private string currentLanguageKey;

        public delegate void OnUpdateLanguage();

        /// <summary>
        /// Starts with an empty handler, so invoking it needs no null check, even after every
        /// subscriber has unregistered.
        /// </summary>
        event OnUpdateLanguage onUpdateLanguage = () => { };

        private IEnumerable<string> GetValueDropdown()
        {
            return this.database.supportLanguages.Select(arg => arg.key);
        }

        public void Init()
        {
            instance = this;
            this.database.Init();
            this.database.LoadSupportLanguages();
        }

        public void RegisterOnUpdateLanguage(OnUpdateLanguage callback)
        {
            // Removing first keeps a callback from being added twice, so registering again still
            // fires it once per language change.
            this.onUpdateLanguage -= callback;
            this.onUpdateLanguage += callback;
        }

        public void UnRegisterOnUpdateLanguage(OnUpdateLanguage callback)
        {
            this.onUpdateLanguage -= callback;
        }

        public void ResetCurrentLanguage()
        {
            this.ResetLanguage(this.currentLanguageKey);
        }

        /// <summary>
        /// The key is stored before loading, so GetCurrentLanguageKey reports it even when some of
        /// its files are missing.
        /// </summary>
        public void ResetLanguage(string setLangueage)
        {
            this.currentLanguageKey = setLangueage;
            this.database.LoadLocalizationJsonFiles(this.currentLanguageKey);
            this.onUpdateLanguage();
        }

        public List<LocalizationLanguageData> GetSupportLanguages()
        {
            return new List<LocalizationLanguageData>(this.database.supportLanguages);
        }

        public string GetCurrentLanguageKey()
        {
            return this.currentLanguageKey;
        }

        /// <summary>
        /// Searches the list in order for the current key's display text; a key that is not in the
        /// list gives an empty string.
        /// </summary>
        public string GetCurrentLanguageValue()
        {
            foreach (var obj in this.database.supportLanguages)
            {
                if (obj.key == this.currentLanguageKey)
                {
                    return obj.value;
                }
            }
            return string.Empty;
        }
    }
}
