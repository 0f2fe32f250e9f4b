/*
 * Asset storing every FightSetting and choosing which fight to run. The GetDatas overloads filter
 * datas by type, stage, level window or character flag, and the two pickers build on them.
 * GetFightSetting narrows by stage, level and type, drops demo-locked fights in demo builds, and
 * prefers fights the stage progress has not yet recorded. GetBossFigthSetting prefers bosses with
 * an enemy the player has not seen. Both return a uniformly random pick from what is left, or null
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Survivor
{
    [CreateAssetMenu]
    public class FightDatabase : ScriptableDatabase<FightSetting>
    {
        public List<FightSetting> GetDatas(FightType fightType)
        {
            // FindAll builds a new list, so callers may remove from the result without changing
            // datas.
            List<FightSetting> rs = datas.FindAll(obj =>
                obj.fightType == fightType);

            return rs;
        }

        public List<FightSetting> GetDatas(int indexOfStage, FightType fightType)
        {
            List<FightSetting> rs = datas.FindAll(obj =>
                obj.indexOfStage == indexOfStage &&
                obj.fightType == fightType);

            return rs;
        }

        public List<FightSetting> GetDatas(int indexOfStage, int levelOfStage, FightType fightType)
        {
            // The level window is inclusive on both ends: a setting with minLevel 2 and maxLevel 4
            // matches levels 2, 3 and 4.
            List<FightSetting> rs = datas.FindAll(obj =>
                obj.indexOfStage == indexOfStage && obj.fightType == fightType &&
                obj.minLevel <= levelOfStage && levelOfStage <= obj.maxLevel);

            return rs;
        }

        public List<FightSetting> GetDatas(CharacterFlagType checkCharacterFlagType)
        {
            // Each setting answers through HasUseCharacterFlagType, which reads the
            // AIBehaviourBase of every enemy prefab it spawns.
            List<FightSetting> rs = datas.FindAll(obj =>
                obj.HasUseCharacterFlagType(checkCharacterFlagType));

            return rs;
        }

        public FightSetting GetDataByStageKey(string stageKey)
        {
            // Matches the key field, not the asset name; returns the first match, or null if there
            // is none.
            FightSetting rs = datas.Find(obj => obj.key == stageKey);

            return rs;
        }

        public FightSetting GetDataByUnlockCardData(CardData cardData)
        {
            // The null check stops settings that have no unlock card from matching a null cardData
            // argument.
            FightSetting rs = datas.Find(o => o.unlockCardData != null && o.unlockCardData == cardData);

            return rs;
        }

        /// <summary>
        /// Edits the caller's list in place, removing fights flagged _isLockForDemo; walking
        /// backwards keeps the remaining indices valid while removing. The return value only
        /// reports whether there was a non-empty list to work on.
        /// </summary>
        private bool RemoveLockForDemo(ref List<FightSetting> datas)
        {
            if (datas == null || datas.Count <= 0)
                return false;

            for (int i = datas.Count - 1; i >= 0; i--)
            {
                FightSetting fs = datas[i];
                if (fs._isLockForDemo)
                {
                    // 是試玩要鎖住的, 移除
                    datas.Remove(fs);
                    Debug.Log("GetBossFigthSettingInfo Remove by Demo: " + fs.key);
                }
            }
            return true;
        }

        public FightSetting GetFightSetting(int idxOfStage, int lvOfStage, FightType fightType, GameProgressEventsOfStage gpe = null, bool isDemo = false)
        {
            // GetDatas returns a fresh list, so the removals below never touch the database.
            List<FightSetting> datas = GetDatas(idxOfStage, lvOfStage, fightType);
            if (datas == null || datas.Count <= 0)
            {
                Debug.LogErrorFormat("GetFightSetting can't found setting stage[{0}], lv[{1}]", idxOfStage, lvOfStage);
                return null;
            }

            if (isDemo)
            {
                RemoveLockForDemo(ref datas);
                if (datas == null || datas.Count <= 0)
                {
                    Debug.LogError("GetFightSetting after remove demo lock, no target: " + idxOfStage);
                    return null;
                }
            }

            // The snapshot is taken after the demo filter, so the fallback below never brings back
            // demo-locked fights.
            List<FightSetting> prepareFightDatas = new List<FightSetting>(datas);
            if (gpe != null)
            {
                // Drops fights whose asset name the stage progress already contains; this compares
                // name, not key.
                datas.RemoveAll(obj => gpe.ContainFight(obj.name));
            }

            if (datas.Count <= 0)
            {
                Debug.LogWarning("GetFightSetting prepareFightDatas.count is zero");
                // If every candidate was already fought, fall back to the full snapshot so a fight
                // is still returned; e.g. with 3 candidates that were all fought, the pick is
                // among those 3.
                datas = prepareFightDatas;
            }

            // The int overload of Random.Range excludes its max, so index lies in 0..Count-1.
            int index = UnityEngine.Random.Range(0, datas.Count);
            return datas[index];
        }

        public FightSetting GetBossFigthSetting(int idxOfStage, UnlockedInfo unlockedInfo = null, bool isDemo = false)
        {
            // Boss lookup ignores the stage level; only stage index and the Boss type filter.
            List<FightSetting> datas = GetDatas(idxOfStage, FightType.Boss);
            if (datas == null || datas.Count <= 0)
            {
                Debug.LogError("GetBossFigthSetting can't found setting of stage: " + idxOfStage);
                return null;
            }

            if (isDemo)
            {
                RemoveLockForDemo(ref datas);
                if (datas == null || datas.Count <= 0)
                {
                    Debug.LogError("GetBossFigthSetting after remove demo lock, no target: " + idxOfStage);
                    return null;
                }
            }

            // 看UnlockInfo/遊戲進度 決定BOSS優先
            if (unlockedInfo != null)
            {
                // A boss is prioritised when any of its spawn entries names an enemy that
                // unlockedInfo has not seen; entries with no enemy data are skipped.
                List<FightSetting> prioDatas = new List<FightSetting>();

                // 放進優先考慮清單
                foreach (FightSetting fs in datas)
                {
                    bool isPrio = false;
                    foreach (FightSpawnData fsd in fs.charactersSetting)
                    {
                        if (fsd == null ||
                            fsd.enemyData == null)
                            continue;

                        if (!unlockedInfo.IsHaveSeen(fsd.enemyData))
                        {
                            isPrio = true;
                            break;
                        }
                    }

                    if (isPrio)
                        prioDatas.Add(fs);
                }

                // 有優先考慮的就用那個, 沒有則照舊
                if (prioDatas != null &&
                    prioDatas.Count > 0)
                {
                    // E.g. with 4 bosses of which 1 has an unseen enemy, that one is always
                    // chosen; with none unseen, the full list is used below.
                    Debug.Log("GetBossFigthSettingInfo, 從優先列表選一個: " + prioDatas.Count);
                    int index2 = UnityEngine.Random.Range(0, prioDatas.Count);
                    return prioDatas[index2];
                }
            }
            
            {
                // Reached when unlockedInfo is null or every boss's enemies have been seen.
                int index = UnityEngine.Random.Range(0, datas.Count);
                return datas[index];
            }
        }
    }
}
