/*
 * Defines the murmur string database asset and its list of keys. It uses the same editor-time lazy
 * load and play-time Init registration as the other databases.
 */
using UnityEngine;

namespace Survivor
{
    [CreateAssetMenu(fileName = "StringDB_Murmur", menuName = "DrabeVan/LocalizationStringDB/StringDB_Murmur")]
    public class StringDB_Murmur : DrabeVan.LocalizationStringDatabase
    {
        private static string databaseName = "StringDB_Murmur";
        private static DrabeVan.LocalizationStringDatabase _instance = null;
        public static DrabeVan.LocalizationStringDatabase instance
        {
            get
            {
                // Outside play mode, the first read finds the asset by databaseName. During play
                // this branch is skipped, and only Init fills _instance.
                if (!Application.isPlaying && _instance == null)
                {
                    _instance = DrabeVan.LocalizationStringDatabase.GetStringDBInstanceOnEditor(databaseName);
                }
                return _instance;
            }
        }

        public override void Init()
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Values mirror field names. Several keys come in a base and a Large form, such as NicePlay
    /// and NicePlayLarge, and each form is a separate lookup string.
    /// </summary>
    public class StringDB_Murmur_Keys
    {
        public static readonly string RoundStart = "RoundStart";
        public static readonly string NicePlay = "NicePlay";
        public static readonly string NicePlayLarge = "NicePlayLarge";
        public static readonly string KeepEscape = "KeepEscape";
        public static readonly string KeepEscapeLarge = "KeepEscapeLarge";
        public static readonly string StopKeepEscape = "StopKeepEscape";
        public static readonly string GiveReward = "GiveReward";
        public static readonly string UnderAttack = "UnderAttack";
        public static readonly string UnderAttackLarge = "UnderAttackLarge";
        public static readonly string FinalBossEnter = "FinalBossEnter";
        public static readonly string IntroduceFinalBoss = "IntroduceFinalBoss";
        public static readonly string IntroduceFinalBossTheEnd = "IntroduceFinalBossTheEnd";
        public static readonly string AtmosphereRate_Good = "AtmosphereRate_Good";
        public static readonly string AtmosphereRate_VeryGood = "AtmosphereRate_VeryGood";
    }
}
