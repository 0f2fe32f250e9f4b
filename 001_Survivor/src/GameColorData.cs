using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// 遊戲用色彩資料庫
    /// </summary>
    public class GameColorData : ScriptableObject
    {
        #region 共通變數/ Values
        private static string objectName = "GameColorData";
        private static GameColorData _instance = null;
        public static GameColorData instance
        {
            get
            {
                if (!Application.isPlaying && _instance == null)
                    _instance = GetInstanceOnEditor(objectName);

                return _instance;
            }
        }
        #endregion

        #region 共通方法/ Methods
        public static GameColorData GetInstanceOnEditor(string objName)
        {
        #if UNITY_EDITOR
            return (GameColorData)AssetBundleManager.LoadEditorAssetAtPath(AssetBundleConfig.spriteConfig.spriteFolderPath + objName + ".asset", typeof(GameColorData));
        #else
            return null;
        #endif
        }

        public void Init()
        {
            _instance = this;
        }
        #endregion

        public Color COLOR_CARD_DEF = new Color(0.652f, 0.652f, 0.652f, 1);
        public Color COLOR_CARD_LEFT = new Color(0.729f, 0.542f, 0.542f, 1);
        public Color COLOR_CARD_RIGHT = new Color(0.49f, 0.59f, 0.69f, 1);

        public Color COLOR_INCREASE_LEFT = new Color(0.717f, 0.572f, 0.572f, 1);
        public Color COLOR_INCREASE_RIGHT = new Color(0.566f, 0.656f, 0.745f, 1);

        public Color COLOR_CARD_RARE_DEF_LEFT = new Color(0.729f, 0.542f, 0.542f, 1);
        public Color COLOR_CARD_RARE_DEF_RIGHT = new Color(0.49f, 0.59f, 0.69f, 1);
        public Color COLOR_CARD_RARE_DEF = new Color(0.1792f, 0.1792f, 0.1792f, 1);
        public Color COLOR_CARD_RARE_RARE = new Color(0.25f, 0.16f, 0.30f, 1);
        public Color COLOR_CARD_RARE_SUPER = new Color(0.283f, 0.283f, 0.054f, 1);

        public Color COLOR_MOVE = new Color(0.182f, 0.51f, 0.821f, 1);
        public Color COLOR_ATTACK = new Color(0.764f, 0f, 0f, 1);
        public Color COLOR_DEFEND = new Color(0f, 1f, 0.7f, 1);
        public Color COLOR_HEAL = new Color(0f, 0.78f, 0.13f);
        public Color COLOR_USECARD = new Color(0f, 1f, 0f);

        public Color COLOR_SLOT_TRINKET_CHARM = new Color(0.7f, 0.7f, 0f);
        public Color COLOR_SLOT_TRINKET = new Color(0.5f, 0.5f, 0.5f);

        public Color COLOR_NUMBER_UP = new Color(0.5f, 1, 0f);
        public Color COLOR_NUMBER_DOWN = new Color(0.651f, 0f, 0f, 1);
        public Color COLOR_NUMBER_RELOAD = new Color(0.651f, 0f, 0f, 1);
        public Color COLOR_NUMBER_HEMORRHAGE = new Color(0.651f, 0f, 0f, 1);

        public Color COLOR_CHARA_HERO = new Color(0.8f, 0.8f, 0f);
        public Color COLOR_CHARA_ITEM = new Color(0.8f, 0.8f, 0.8f);
        public Color COLOR_CHARA_ENEMY = new Color(0.7843137f, 0.3921569f, 0.3921569f);
        public Color COLOR_TILE = new Color(0.2f, 0.2f, 0.2f, 0.3f);

        public Color COLOR_AI_ATTACK_SELECT = new Color(0.5f, 0f, 0.5f);
        public Color COLOR_AI_SINGING_SELECT = new Color(0.25f, 0f, 0.25f);
        public Color COLOR_ACTION_ORDER = new Color(1f, 0.5f, 0f);

        public Color GetEnermySymbolColor()
        {
            // 基礎色加個隨機
            Color color = COLOR_CHARA_ENEMY;
            color.g += UnityEngine.Random.Range(-0.1f, 0.1f);
            color.b += UnityEngine.Random.Range(-0.1f, 0.1f);
            color.a = 1;

            return color;
        }

        public Color DMG_NUMBER_UNDERATTACk = new Color(1f, 0f, 0f);
        public Color DMG_NUMBER_BLOCKLOST = new Color(0.13f, 0.88f, 0.68f);
        public Color DMG_NUMBER_BURNATTACK = new Color(1f, 0.38f, 0f);

        public Color SYMBOL_ADD = new Color(1f, 0.92f, 0.016f);
        public Color SYMBOL_SUB = new Color(0.5f, 0.5f, 0.5f);
        public Color SYMBOL_AIACT = new Color(1, 0f, 0f);
        public Color SYMBOL_TILE = new Color(0.8f, 0.8f, 0f);


        // 關鍵字抬頭的顏色
        public Color KW_TITLE_GENERAL = new Color(0.73f, 0.73f, 0f);    // 一般敵人/物品角色
        public Color KW_TITLE_CARDFLAG = new Color(0.8f, 0.5f, 0.2f);   // 卡片狀態
        public Color KW_TITLE_CHARACTERFLAG = new Color(0.8f, 0.5f, 0.2f);     // 角色狀態
        public Color KW_TITLE_INCREASE = new Color(0.75f, 0.41f, 0.68f);
        public Color KW_TITLE_AIACT = new Color(0.8f, 0.15f, 0.15f);    // AI表現
        public Color KW_TITLE_TILE = new Color(0.8f, 0.15f, 0.15f);     // Tile類
        public Color KW_TITLE_TRINKET = new Color(0.8f, 0.15f, 0.15f);  // 飾品類
        public Color KW_TITLE_MISSION = new Color(0.8f, 0.15f, 0.15f);  // 任務類

        // 角色狀況Murmur
        public Color MURMUR_BAD = new Color(1,0,0);
        public Color MURMUR_LITTLEBAD = new Color(0.95f,0.5f,0.45f);
        public Color MURMUR_NORMAL = new Color(0.85f,0.85f,0.85f);
        public Color MURMUR_GOOD = new Color(0.85f,0.85f,0.45f);
        public Color MURMUR_VERYGOOD = new Color(1,0.85f,0);

        public Color CHARACTER_MUMUR_NORMAL = new Color(0.85f, 0.85f, 0.85f);
        public Color CHARACTER_MUMUR_ANGERY = new Color(1, 0.5f, 0.5f);
    }
}
