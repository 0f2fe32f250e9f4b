/*
 * Static tuning values read across the game: arena and stage-grid sizes, crowd and atmosphere
 * thresholds, rich-text tags for card text, HUD rates, UI limits and reward counts. Every field is
 * public static without readonly, so any code can overwrite it at runtime and every later read
 * sees the change. Some values are derived from others when the type initializes, so the order of
 * the declarations matters.
 */
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Static initializers run once, in textual order, so GPE_MAX_LEVEL becomes 1 + 3 * 5 = 16 and
    /// GPE_FIGHT_MIN_AMOUNT becomes 5. Both must stay below GPE_ROW_CNT and GPE_COLUME_CNT, and
    /// later assignments to those two do not update them.
    /// </summary>
    public class ConstValue
    {
        public static string HINT_TO_HACKER = "Hi there, adjust the data will destroy your experience of the game, wish you enjoy the game.";

        // =====  In game setting  =====
        /// <summary>壓黑色的多寡，1是不壓，0是全黑的顏色</summary>
        public static float COLOR_DARK_RATE = 0.5f;

        /// <summary>天梯編號從0開始，所以第一個天梯索引是0</summary>
        public static int FIRST_ARENA_IDX = 0;
        /// <summary>天梯編號從0開始，所以第二個天梯索引是1</summary>
        public static int SECOND_ARENA_IDX = 1;
        /// <summary>天梯編號從0開始，所以第三個天梯索引是2</summary>
        public static int FINAL_ARENA_IDX = 2;
        /// <summary>共有幾個天梯</summary>
        public static int MAX_ARENA_CNT = 3;

        /// <summary>共有幾列(直的)</summary>
        public static int GPE_ROW_CNT = 3;
        /// <summary>共有幾行(橫的)</summary>
        public static int GPE_COLUME_CNT = 5;
        /// <summary>最高的可能編號/最大值等級(從1開始)</summary>
        public static int GPE_MAX_LEVEL = 1 + GPE_ROW_CNT * GPE_COLUME_CNT;

        /// <summary>第幾個戰鬥事件之後就不會再進入連續戰鬥的狀態</summary>
        public static int GPE_FIGHT_CONTINUE_LIMIT = 3;
        /// <summary>每一幕最小的戰鬥數(包含boss)</summary>
        public static int GPE_FIGHT_MIN_AMOUNT = GPE_COLUME_CNT;

        // =====  For CardInfo  =====      
        /// <summary>TEXT_KEYWORD_COLOR_X顏色顯示的keyword起始字以及結束字</summary>
        public static string KEYWORD_COLOR_TAG_S = "<color=orange>";
        /// <summary>
        /// Closes the orange tag opened by KEYWORD_COLOR_TAG_S, so text wrapped between the pair
        /// shows in that colour through Unity rich text.
        /// </summary>
        public static string KEYWORD_COLOR_TAG_E = "</color>";
        /// <summary>TEXT_GAMEEVENT_X_COLOR_X顏色顯示的keyword起始字以及結束字</summary>
        public static string GAMEEVENT_CARD_COLOR_TAG_S = "<color=yellow>";
        /// <summary>
        /// Closing partner of GAMEEVENT_CARD_COLOR_TAG_S, so text placed between the two renders
        /// yellow.
        /// </summary>
        public static string GAMEEVENT_CARD_COLOR_TAG_E = "</color>";
        /// <summary>暫定數值狀態顯示在keyword後面的格式</summary>
        public static string KEYWORD_CARD_TEMPINFO_S = "(+";
        /// <summary>
        /// Paired with KEYWORD_CARD_TEMPINFO_S, so a value of 3 placed between the two reads as
        /// (+3).
        /// </summary>
        public static string KEYWORD_CARD_TEMPINFO_E = ")";

        // =====  For HUD  =====
        /// <summary>一個function function來設定顯示在equipHint上的color要乘上去的倍率</summary>
        public static float EQUIP_HINT_COLOR_MULTIPLY_RATE = 1.4f;

        /// <summary>scroll滾動時的速率</summary>
        public static float SCROLL_SENSITIVITY_RATE = 20f;

        /// <summary>最高價格</summary>
        public static int MAX_PRICE = 999;

        // =====  For HexagonGame  ===== 
        /// <summary>hexagon map中心位置的tile座標</summary>
        public static Vector3Int HEXPOS_CENTER_TILE = Vector3Int.zero;

        /// <summary>殺幾個後開始出現atmosphere</summary>
        public static int ATMOSPHERE_KILL_LARGE_CEILING = 5;

        /// <summary>至少要轉幾個卡片才會開始計算Keep, Escape Atmosphere</summary>
        public static int KEEP_ESCAPE_CNT_MIN = 2;
        /// <summary>至少要轉幾個卡片才會產生Keep, Escape Atmosphere</summary>
        public static int KEEP_ESCAPE_CNT_LARGE_CEILING = 4;
        /// <summary>維持keep / escape狀態，幾回合後放超大招</summary>
        public static int ATMOSPHERE_KEEP_ESCAPE_LARGE_CEILING = 4;

        /// <summary>combo次數的天花板(超過次數也當作天花板時的數)</summary>
        public static int CEILING_OF_COMBO_FOR_CROWD = 3;
        /// <summary>傷害是多少時可以到lv1或2(判斷何時歡呼)</summary>
        public static int DAMAGE_NUMBER_LV1_FLOOR = 10;
        /// <summary>
        /// DamageNumber.Play compares damage against both floors with &gt;=. Damage 9 gives level
        /// 0, 10 through 24 gives level 1, and 25 or more gives level 2.
        /// </summary>
        public static int DAMAGE_NUMBER_LV2_FLOOR = 25;
        /// <summary>幾次高傷害算天花板(超過也當作天花板)</summary>
        public static int CEILING_OF_HIGH_DMG_FOR_CROWD = 4;

        // =====  For UI  =====
        public static string UICARDITEM_RELOAD_TEXT = "Re";

        /// <summary>殺了就必須獲得的金錢上限(防止一直清怪獲得barrel / 天梯卡的下位替代)</summary>
        public static int KILL_COIN_PRICE_MAX = 10;

        /// <summary>最多可以裝備多少個裝飾品</summary>
        public static int TRINKET_EQUIP_MAX = 3;
        /// <summary>最多可以裝備多少個package</summary>
        public static int ITEMPACK_MAX = 3;

        /// <summary>final boss event的idx</summary>
        public static int FINAL_BOSS_EVENT_IDX = 999;
        /// <summary>殺滿這個數值可以從welth挪取1coin</summary>
        public static int TOTAL_COIN_SWAP_KILL = 500;

        /// <summary>獎勵畫面時顯示幾張卡片</summary>
        public static int REWARD_CARD_COUNT = 3;
    }
}
