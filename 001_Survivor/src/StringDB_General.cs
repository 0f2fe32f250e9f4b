/*
 * Pairs the general-purpose localization string database asset with its key list. It uses the same
 * pattern as the other string databases: a static instance property that loads the asset by name
 * only outside play mode, and an Init override that sets it during play. In play mode, reads of
 * instance return null until Init has run.
 */
using UnityEngine;

namespace Survivor
{
    [CreateAssetMenu(fileName = "StringDB_General", menuName = "DrabeVan/LocalizationStringDB/StringDB_General")]
    public class StringDB_General : DrabeVan.LocalizationStringDatabase
    {
        /// <summary>
        /// The editor loader searches for this name, and it equals the fileName given in
        /// CreateAssetMenu above.
        /// </summary>
        private static string databaseName = "StringDB_General";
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
        /// During play, Init is the only place that sets _instance; a second asset calling it
        /// replaces the first.
        /// </summary>
        public override void Init()
        {
            _instance = this;
        }
    }

    /// <summary>
    /// GPE_ keys mostly come as a name plus a GPE_Desc_ counterpart, including GPE_HealByLastEvent,
    /// while GPE_FinalBoss has none; each value equals its field name.
    /// </summary>
    public class StringDB_General_Keys
    {
        public static readonly string GPE_Fight = "GPE_Fight";
        public static readonly string GPE_Elite = "GPE_Elite";
        public static readonly string GPE_FinalBoss = "GPE_FinalBoss";
        public static readonly string GPE_Boss = "GPE_Boss";
        public static readonly string GPE_Store = "GPE_Store";
        public static readonly string GPE_Rest = "GPE_Rest";
        public static readonly string GPE_Meditation = "GPE_Meditation";
        public static readonly string GPE_Event = "GPE_Event";
        public static readonly string GPE_LaunchStore = "GPE_LaunchStore";
        public static readonly string GPE_Desc_Fight = "GPE_Desc_Fight";
        public static readonly string GPE_Desc_Elite = "GPE_Desc_Elite";
        public static readonly string GPE_Desc_Boss = "GPE_Desc_Boss";
        public static readonly string GPE_Desc_Store = "GPE_Desc_Store";
        public static readonly string GPE_Desc_Rest = "GPE_Desc_Rest";
        public static readonly string GPE_Desc_Meditation = "GPE_Desc_Meditation";
        public static readonly string GPE_Desc_Event = "GPE_Desc_Event";
        public static readonly string GPE_Desc_LaunchStore = "GPE_Desc_LaunchStore";
        public static readonly string GPE_HealByLastEvent = "GPE_HealByLastEvent";
        public static readonly string GPE_Desc_HealByLastEvent = "GPE_Desc_HealByLastEvent";
        public static readonly string MSG_HandCardsFull = "MSG_HandCardsFull";
        public static readonly string MSG_CantMoveByStruggling = "MSG_CantMoveByStruggling";
        public static readonly string MSG_CantMoveByFreezeMove = "MSG_CantMoveByFreezeMove";
        public static readonly string MSG_NoEnoughEnergy = "MSG_NoEnoughEnergy";
        public static readonly string MGS_Unplayable = "MGS_Unplayable";
        public static readonly string MSG_NeedReload = "MSG_NeedReload";
        public static readonly string MSG_CantAddBlock = "MSG_CantAddBlock";
        public static readonly string MSG_DisableRemoveCard = "MSG_DisableRemoveCard";
        public static readonly string MSG_DisableUnequip = "MSG_DisableUnequip";
        public static readonly string MSG_CantSwapUsedEquipment = "MSG_CantSwapUsedEquipment";
        public static readonly string MSG_AddAttPower = "MSG_AddAttPower";
        /// <summary>
        /// The trailing comment gives the key's meaning in Chinese; lookups use only the string
        /// value.
        /// </summary>
        public static readonly string KW_Increase = "KW_Increase"; //增加
        public static readonly string FightSettingBoth = "FightSettingBoth";
        public static readonly string FightSettingGroup = "FightSettingGroup";
        public static readonly string GameEvent_ConditionsNoPass = "GameEvent_ConditionsNoPass";
        public static readonly string GameDifficulty_General = "GameDifficulty_General";
        public static readonly string GameDifficulty_Rookie = "GameDifficulty_Rookie";
        public static readonly string GameDifficulty_Challenge = "GameDifficulty_Challenge";
    }
}
