/*
 * Defines the UI string database asset with the shared instance pattern: outside play mode the
 * editor loads it by name, and during play Init registers it.
 */
using UnityEngine;

namespace Survivor
{
    [CreateAssetMenu(fileName = "StringDB_UI", menuName = "DrabeVan/LocalizationStringDB/StringDB_UI")]
    public class StringDB_UI : DrabeVan.LocalizationStringDatabase
    {
        private static string databaseName = "StringDB_UI";
        private static DrabeVan.LocalizationStringDatabase _instance = null;
        public static DrabeVan.LocalizationStringDatabase instance
        {
            get
            {
                if (!Application.isPlaying && _instance == null)
                {
                    _instance = DrabeVan.LocalizationStringDatabase.GetStringDBInstanceOnEditor(databaseName);
                }
                return _instance;
            }
        }

        /// <summary>
        /// In play mode, instance returns null until this runs.
        /// </summary>
        public override void Init()
        {
            _instance = this;
        }
    }
}
