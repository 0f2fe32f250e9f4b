/*
 * Asset describing one fight: its enemy spawn entries, the stage and level window it appears in,
 * how its title is built, and a card it can unlock. FightDatabase filters these by indexOfStage,
 * fightType, minLevel and maxLevel, and FightSettingInfo places charactersSetting on tiles.
 * GetTitle builds a localized name from the enemies according to fightTitleType, and
 * GetUnlockReason wraps that name in a UI string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Survivor
{
    [CreateAssetMenu]
    public class FightSetting : ScriptableObject
    {
        /// <summary>
        /// When true, demo builds drop this fight in FightDatabase.
        /// </summary>
        public bool _isLockForDemo = false;

        /// <summary>
        /// Looked up by GetDataByStageKey; it is separate from the asset name, which FightDatabase
        /// and FightSettingInfo use instead.
        /// </summary>
        public string key = string.Empty;
        public string note = string.Empty;
        public List<FightSpawnData> charactersSetting = new List<FightSpawnData>();

        public FightTitleType fightTitleType = FightTitleType.Single;
        /// <summary>
        /// Index into charactersSetting whose enemy names the fight in Single and Group modes.
        /// </summary>
        public int useTitleIndex = 0;

        public int indexOfStage = 0;
        public FightType fightType = FightType.Story;

        // 會在某等區間內出現
        public int minLevel = 0;
        /// <summary>
        /// FightDatabase treats minLevel..maxLevel as an inclusive window, so with both at 0 the
        /// fight matches only level 0.
        /// </summary>
        public int maxLevel = 0;

        /// <summary>
        /// FightDatabase.GetDataByUnlockCardData finds the fight whose card equals a given one.
        /// </summary>
        public CardData unlockCardData = null;

        public string GetTitle()
        {
            // Stays empty when the chosen entries are out of range or lack enemy data, or when
            // fightTitleType is none of the handled cases.
            string title = string.Empty;

            switch (fightTitleType)
            {
                // 取指定index
                case FightTitleType.Single:
                    {
                        // An index equal to Count or beyond leaves the title empty; e.g. with 2
                        // entries, useTitleIndex 2 gives no title.
                        if (charactersSetting.Count <= useTitleIndex)
                            break;

                        EnemyData ed = charactersSetting[useTitleIndex].enemyData;
                        if (ed != null)
                            title = ed.GetTitle();
                    }
                    break;

                // 取前兩項
                case FightTitleType.Both:
                    {
                        // Needs at least two entries with enemies on both; the format string from
                        // StringDB_General receives their titles as arguments 0 and 1.
                        if (charactersSetting.Count < 2)
                            break;

                        EnemyData ed0 = charactersSetting[0].enemyData;
                        EnemyData ed1 = charactersSetting[1].enemyData;

                        if (ed0 != null && ed1 != null)
                        {
                            title = string.Format(
                                StringDB_General.instance.GetLocString(StringDB_General_Keys.FightSettingBoth),
                                ed0.GetTitle(),
                                ed1.GetTitle()
                            );
                        }
                    }
                    break;

                // 取指定index
                case FightTitleType.Group:
                    {
                        // Same index rule as Single, but the enemy title is wrapped in the group
                        // format string.
                        if (charactersSetting.Count > useTitleIndex)
                        {
                            EnemyData ed = charactersSetting[useTitleIndex].enemyData;
                            if (ed != null)
                            {
                                title = string.Format(
                                    StringDB_General.instance.GetLocString(StringDB_General_Keys.FightSettingGroup),
                                    ed.GetTitle()
                                );
                            }
                        }
                    }
                    break;
            }

            return title;
        }

        /// <summary>
        /// Fills the kill-to-unlock text with GetTitle, so an empty title leaves that slot blank.
        /// </summary>
        public string GetUnlockReason()
        {
            string title = GetTitle();
            return string.Format(
                StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIUnlock_ReasonKill),
                title
            );
        }

        private bool IsShowUseTitleIndex()
        {
            return fightTitleType == FightTitleType.Single;
        }

        public void Validate()
        {
        }

        /// <summary>
        /// Sums cnt across entries; e.g. entries with cnt 3 and 1 give 4. This is the requested
        /// count, which can exceed the number actually placed when tiles run out.
        /// </summary>
        public int GetCharacterAmount()
        {
            int amount = 0;
            foreach (FightSpawnData fsd in charactersSetting)
            {
                amount += fsd.cnt;
            }
            return amount;
        }

        /// <summary>
        /// True as soon as any entry's enemy prefab carries a flag of this type in either its
        /// born-with or last-one flag list.
        /// </summary>
        public bool HasUseCharacterFlagType(CharacterFlagType flagType)
        {
            foreach (FightSpawnData fsd in charactersSetting)
            {
                AIBehaviourBase aiBase = fsd.enemyData.prefab.GetComponent<AIBehaviourBase>();
                foreach (AddableCharacterFlagData acfd in aiBase.bornWithCharaFlags)
                {
                    if (acfd.flagData.HasAnyFlagType(flagType))
                        return true;
                }

                foreach (AddableCharacterFlagData acfd in aiBase.lastOneWithCharaFlags)
                {
                    if (acfd.flagData.HasAnyFlagType(flagType))
                        return true;
                }
            }

            return false;
        }

        public void ResetName()
        {
        }
    }
}
