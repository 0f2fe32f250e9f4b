/*
 * Holds plain configuration data: a stage prefab paired with its post-processing profile, and an
 * asset describing a starting character's prefab, hit points, item and card lists, trinket slots
 * and left/right equipment with optional card info. Reset empties the card and equipment data but
 * leaves prefab, designNote, hp, hpMax and both isUse flags untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Survivor
{
    [Serializable]
    public class GameStageSettingGroup
    {
        public GameObject stagePrefab;
        public PostProcessProfile profile;
    }

    [CreateAssetMenu()]
    public class StartCharacterSetting : ScriptableObject
    {
        public GameObject prefab;
        [TextArea]
        public string designNote = string.Empty;

        public int hp = 70;
        public int hpMax = 70;

        public List<CardData> itemPack = new List<CardData>();

        public List<CardData> cardsOfStartAct = new List<CardData>();
        public List<CardData> cardsOfStartLeft = new List<CardData>();
        public List<CardData> cardsOfStartRight = new List<CardData>();

        /// <summary>
        /// A slot array of fixed length in which an empty slot is a null entry. Reset swaps in a
        /// fresh all-null array instead of clearing this one, so any reference to the old array
        /// keeps its contents.
        /// </summary>
        public CardData[] trinketCardDatas = new CardData[ConstValue.TRINKET_EQUIP_MAX];



        public CardData leftEquipment;
        public bool isUseLeftInfo = false;
        public CardInfo leftInfo;

        public CardData rightEquipment;
        public bool isUseRightInfo = false;
        public CardInfo rightInfo;


        public void Reset()
        {
            leftEquipment = null;
            leftInfo = null;

            rightEquipment = null;
            rightInfo = null;

            itemPack.Clear();

            cardsOfStartAct.Clear();
            cardsOfStartLeft.Clear();
            cardsOfStartRight.Clear();

            //主角飾品裝備欄位
            trinketCardDatas = new CardData[ConstValue.TRINKET_EQUIP_MAX];
        }
    }
}
