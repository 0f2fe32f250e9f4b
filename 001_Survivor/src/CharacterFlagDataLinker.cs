/*
 * Maps in-game flag types to CharacterFlagData assets through a scene component. Each link stores
 * its type as a string picked from CharacterFlagTypeInGame and converts it back to the enum when
 * comparing. Init publishes the component as the static instance, GetData returns the matching
 * link's data or null, and OnValidate logs each link that has no data assigned.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    public class CharacterFlagDataLinker : MonoBehaviour
    {
        public static CharacterFlagDataLinker instance;
        public List<CharacterFlagDataLinkData> linkDatas = new List<CharacterFlagDataLinkData>();
        [SerializeField] public CharacterFlagDatabase database;

        private void OnValidate()
        {
            foreach (var data in linkDatas)
            {
                if (data.data == null)
                {
                    Debug.LogError("[CharacterFlagDataLinker] fail, data is null: " + data.inGameFlagType);
                }
            }
        }

        public void Init()
        {
            instance = this;
        }

        /// <summary>
        /// Searches links in list order, so when two links share a type, the earlier one wins.
        /// </summary>
        public CharacterFlagData GetData(CharacterFlagTypeInGame flagType)
        {
            foreach (var data in linkDatas)
            {
                if (data.IsCharacterFlag(flagType))
                {
                    return data.data;
                }
            }

            return null;
        }
    }

    [System.Serializable]
    public class CharacterFlagDataLinkData
    {
        [EnumSelector(typeof(CharacterFlagTypeInGame))]
        public string inGameFlagType;
        public CharacterFlagData data;

        public bool IsCharacterFlag(CharacterFlagTypeInGame checkFlagType)
        {
            return inGameFlagType.ToEnum<CharacterFlagTypeInGame>() == checkFlagType;
        }
    }
}
