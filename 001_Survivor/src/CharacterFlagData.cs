/*
 * Holds one character flag definition as an editor asset: its keyword, a description template, a
 * list of effect functions, UI display settings and parameter names stored as strings. A
 * non-serialized localization object, while set, overrides the keyword and description. GetDesc
 * turns the template into display text in a fixed order: it first replaces the indexed tags with
 * values from each function, then the highlight and amount tags, then keyword-database entries,
 * and finally sprite names. ValidateDesc, ValidateFunctions and ValidateFlagParam check the
 * asset's data, and the Odin helpers build dropdown entries and help text for editing it.
 */
namespace Survivor
{
    using Sirenix.OdinInspector;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using DrabeVan;
    using System.Runtime.InteropServices.ComTypes;

    [CreateAssetMenu]
    public class CharacterFlagData : ScriptableObject
    {
        /// <summary>
        /// Serialized base-language keyword; GetKeyword returns it only while localization is null.
        /// </summary>
        [SerializeField] private string keyword = string.Empty;

        /// <summary>
        /// Description template containing tags such as &lt;V0&gt; or &lt;A&gt; that GetDesc
        /// expands; each tag's number is a position in functions.
        /// </summary>
        [TextArea]
        [SerializeField] private string desc = string.Empty;

        /// <summary>
        /// The position i of each entry is the index used in tags like &lt;V{i}&gt;, so reordering
        /// the list changes which values a description shows.
        /// </summary>
        [SerializeField] public List<CharacterFlagFunction> functions = new List<CharacterFlagFunction>();

        /// <summary>
        /// Marked non-serialized, so it is not saved into the asset; while non-null, its keyword
        /// and desc replace the serialized ones.
        /// </summary>
        [System.NonSerialized]
        public CharacterFlagDataLocalization localization;
        [SerializeField] public CharacterFlagVisibleOnCharacterUI visibleOnCharacterUI;
        [SerializeField] public bool isHideCardDataOnUIKeyword;
        [SerializeField] public bool isShowCardDataForAIAttack;
        [SerializeField] public CharacterFlagAmountVisibleType amountVisiableType;
        [SerializeField] public int showSortingOrder;
        [SerializeField] private CharacterFlagBuffStatus _buffStatus;
        [SerializeField] public LocalizationStatus localizationStatus;
        public Sprite sprite;
        /// <summary>
        /// Names of CharacterFlagParams members stored as strings; HasAnyFlagParams compares them
        /// with enum names, and ValidateFlagParam checks that each one is a defined name.
        /// </summary>
        [SerializeField] public string[] parameters;

        #region Clean Editor Localization Data After Done
        /// <summary>
        /// Resetting localization makes GetKeyword and GetDesc fall back to the serialized keyword
        /// and desc.
        /// </summary>
        public void CleanLocalization()
        {
            localization = null;
        }
        #endregion

        #region Keyword
        public string GetOriginKeyword()
        {
            return keyword;
        }

        public string GetKeyword()
        {
            if (localization != null)
            {
                return localization.keyword;
            }
            return keyword;
        }
        #endregion

        #region Desc
        /// <summary>
        /// Each {0} is filled with a function index, so &lt;V0&gt; reads functions[0]; the closing
        /// '&gt;' keeps &lt;V1&gt; from matching inside &lt;V10&gt;.
        /// </summary>
        static string TAG_VALUE                 = "<V{0}>";
        static string TAG_VALUE_X_AMOUNT        = "<AV{0}>";
        static string TAG_VALUE_INCREASE_PERCENT= "<VIP{0}>";
        static string TAG_VALUE_NEGATIVE_PERCENT= "<VNP{0}>";
        static string TAG_VALUE_AMOUNT_PERCENT  = "<VAP{0}>";
        static string TAG_STACK                 = "<S{0}>";
        static string TAG_CHFK                  = "<CHFK{0}>";
        static string TAG_CHFD                  = "<CHFD{0}>";
        static string TAG_CHFKP                 = "<CHFKP{0}>";
        static string TAG_CDT                   = "<CDT{0}>";
        static string TAG_AMOUNT                = "<A>";
        static string TAG_HIGHLIGHT             = "<H>";
        static string TAG_HIGHLIGHT_END         = "</H>";
        static string TAG_ENEMYDATA_TITILE      = "<EDT{0}>";
        static string TAG_MISSION_PASS_VALUE    = "<MPV{0}>";

        /// <summary>
        /// Builds help text that lists every tag format with its meaning, then the tag strings of
        /// all keywords when KeywordDatabase has an instance, then one &lt;Name&gt; entry for each
        /// GameSpriteText member.
        /// </summary>
        private static string GetDescInfoStr()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine(TAG_VALUE + " = value (乘法型用倍數，直接增加數)");
            stb.AppendLine(TAG_VALUE_X_AMOUNT + " = Amount * Value");
            stb.AppendLine(TAG_VALUE_INCREASE_PERCENT + " = 增值百分比 (value - 1 * 100)");
            stb.AppendLine(TAG_VALUE_NEGATIVE_PERCENT + " = 倒數百分比 (1 - value * 100)");
            stb.AppendLine(TAG_VALUE_AMOUNT_PERCENT + " = (value * amount * 100)");
            stb.AppendLine(TAG_STACK + " = Stack (需要累積幾層)");
            stb.AppendLine(TAG_CHFK + " = CharacterFlagRef.Keyword");
            stb.AppendLine(TAG_CHFD + " = CharacterFlagRef.Desc");
            stb.AppendLine(TAG_CHFKP + " = CharacterFlagRefPlus.Keyword");
            stb.AppendLine(TAG_CDT + " = CardDataRef.Title");
            stb.AppendLine(TAG_AMOUNT + " = Flag Amount(層數, 讓玩家認知為1層+1)");
            stb.AppendLine(TAG_HIGHLIGHT + "增加顏色" + TAG_HIGHLIGHT_END);
            stb.AppendLine(TAG_ENEMYDATA_TITILE + " = EnemyDataRef.Title");
            stb.AppendLine(TAG_MISSION_PASS_VALUE + " = MissionPass.value");

            if (KeywordDatabase.instance != null)
            {
                stb.AppendLine();
                stb.AppendLine();
                stb.AppendLine("Keyword Tag:");

                foreach (KeywordData data in KeywordDatabase.instance.datas)
                {
                    stb.AppendFormat("{0} ", data.tagStr);
                }
            }

            foreach (GameSpriteText value in System.Enum.GetValues(typeof(GameSpriteText)))
            {
                stb.AppendFormat("<{0}> ", value.ToString());
            }

            return stb.ToString();
        }

        public CharacterFlagBuffStatus buffStatus => _buffStatus;

        public string GetOriginDesc()
        {
            return desc;
        }

        /// <summary>
        /// Previews the description at one stack.
        /// </summary>
        string GetDescForOdin()
        {
            return GetDesc(1);
        }

        /// <summary>
        /// Uses the localized description when localization is set, otherwise the serialized one,
        /// and expands it through the string overload.
        /// </summary>
        public string GetDesc(int flagCnt, GamePlayController gpCtrl = null)
        {
            string srcDesc = desc;
            if (localization != null)
            {
                srcDesc = localization.desc;
            }

            return GetDesc(srcDesc, flagCnt, gpCtrl);
        }

        /// <summary>
        /// 進遊戲時會強制清空localization，所以這裡利用參數帶入localization
        /// </summary>
        /// <param name="srcDesc">localization.desc</param>
        /// <param name="flagCnt"></param>
        /// <returns></returns>
        public string GetDesc(string srcDesc, int flagCnt = 1, GamePlayController gpCtrl = null)
        {
            StringBuilder stb = new StringBuilder();
            stb.Append(srcDesc);

            // 紀錄 Keyword 被擴展的數字, 紀錄後才會更新
            KeywordCheckGroup group = KeywordDatabase.instance?.CreateCheckGroup(srcDesc);

            // Group is null when KeywordDatabase has no instance; the ?. calls then record nothing
            // and the keyword pass after the loop is skipped. Tags are only replaced for indices
            // below functions.Count, so a tag with a higher index stays in the text.
            for (int i = 0; i < functions.Count; i++)
            {
                float value = functions[i].value;

                // Value
                {
                    string tag = string.Format(TAG_VALUE, i);
                    // The cast truncates toward zero, so 2.7 shows as 2 and -1.5 as -1.
                    int tagValue = (int)value;
                    
                    stb.Replace(tag, tagValue.ToString());                    
                    // Records the number shown for this tag so the keyword replacement after the
                    // loop can use it.
                    group?.Check(tag, tagValue);
                }

                // Value X Amount
                {
                    string tagValueXAmount = string.Format(TAG_VALUE_X_AMOUNT, i);
                    // Rounds flagCnt times value, so flagCnt 3 with value 0.4 gives 1.2, shown as
                    // 1.
                    int tagValueXAmountValue = GetAmountMultiplyValue(flagCnt, value);

                    stb.Replace(tagValueXAmount, tagValueXAmountValue.ToString());
                    group?.Check(tagValueXAmount, tagValueXAmountValue);
                }

                // Increase Value Percent
                stb.Replace(string.Format(TAG_VALUE_INCREASE_PERCENT, i), GetIncreasePercentStr(value));

                // Negative Value Percent
                stb.Replace(string.Format(TAG_VALUE_NEGATIVE_PERCENT, i), GetNegativePercentStr(value));

                // Value*100*Amount
                stb.Replace(string.Format(TAG_VALUE_AMOUNT_PERCENT, i), GetValueAmountPercentStr(value, flagCnt));

                // Stack
                stb.Replace(string.Format(TAG_STACK, i), GetTargetStackBy(functions[i].stack, flagCnt).ToString());

                // 挑戰任務折舊值
                stb.Replace(string.Format(TAG_MISSION_PASS_VALUE, i), 
                    ConstValue.KEYWORD_COLOR_TAG_S + functions[i].GetMissionPassValueStr(gpCtrl) + ConstValue.KEYWORD_COLOR_TAG_E);

                // CharacterFlag Keyword
                CharacterFlagData chFlagRef = functions[i].charaFlagRef;
                // The keyword and description tags are replaced only when a flag is referenced;
                // otherwise <CHFK{i}> and <CHFD{i}> remain in the text. The nested description is
                // fully expanded with the same flagCnt but with the referenced flag's own
                // functions and localization.
                if (chFlagRef != null)
                {
                    stb.Replace(string.Format(TAG_CHFK, i), ConstValue.KEYWORD_COLOR_TAG_S + chFlagRef.GetKeyword() + ConstValue.KEYWORD_COLOR_TAG_E);
                    stb.Replace(string.Format(TAG_CHFD, i), chFlagRef.GetDesc(flagCnt));
                }

                // CharacterFlag Plus Keyword
                CharacterFlagData chFlagRefPlus = functions[i].charaFlagRefPlus;
                // Without a plus reference, the <CHFKP{i}> tag stays unreplaced.
                if (chFlagRefPlus != null)
                {
                    stb.Replace(string.Format(TAG_CHFKP, i), ConstValue.KEYWORD_COLOR_TAG_S + chFlagRefPlus.GetKeyword() + ConstValue.KEYWORD_COLOR_TAG_E);
                }

                // CardData Title
                CardData cardDataRef = functions[i].cardDataRef;
                // Card and enemy titles are wrapped in the same keyword color tags as flag
                // keywords; without a reference, their tags stay in the text.
                if (cardDataRef != null)
                {
                    stb.Replace(string.Format(TAG_CDT, i), ConstValue.KEYWORD_COLOR_TAG_S + cardDataRef.GetTitle() + ConstValue.KEYWORD_COLOR_TAG_E);
                }

                // EnemyData Title
                EnemyData enemyDataRef = functions[i].enemyDataRef;
                if (enemyDataRef != null)
                {
                    stb.Replace(string.Format(TAG_ENEMYDATA_TITILE, i), ConstValue.KEYWORD_COLOR_TAG_S + enemyDataRef.GetTitle() + ConstValue.KEYWORD_COLOR_TAG_E);
                }
            }      

            // Highlight Color
            stb.Replace(TAG_HIGHLIGHT, ConstValue.KEYWORD_COLOR_TAG_S);
            stb.Replace(TAG_HIGHLIGHT_END, ConstValue.KEYWORD_COLOR_TAG_E);

            // Amount
            stb.Replace(TAG_AMOUNT, flagCnt.ToString());
            // <A> is replaced with flagCnt as given and reported to the group, like the value
            // tags.
            group?.Check(TAG_AMOUNT, flagCnt);

            // 一起更新 group
            if (group != null && KeywordDatabase.instance != null)
            {
                // Keyword replacement runs only after all numbers are recorded, so each keyword
                // gets the number its recorded tag showed.
                foreach (var info in group.infos)
                {
                    KeywordDatabase.instance.ReplaceKeyword(stb, info.data.key, info.number);
                }
            }

            // Sprite Wrap
            foreach (GameSpriteText value in System.Enum.GetValues(typeof(GameSpriteText)))
            {
                // Each sprite name becomes a sprite tag carrying the member's integer value; a
                // member with value 3 named X turns <X> into <sprite index=3>.
                string wrap = string.Format("<{0}>", value.ToString());
                stb.Replace(wrap, string.Format("<sprite index={0}>", (int)value));
            }

            return stb.ToString();
        }

        /// <summary>
        /// Shows the value as a percentage gain over 1; 1.5 gives 50.
        /// </summary>
        public string GetIncreasePercentStr(float value)
        {
            return ((value - 1) * 100).ToString();
        }

        /// <summary>
        /// Shows the value as a percentage below 1; 0.75 gives 25.
        /// </summary>
        public string GetNegativePercentStr(float value)
        {
            return ((1 - value) * 100).ToString();
        }

        /// <summary>
        /// Value 0.25 with amount 2 gives 50.
        /// </summary>
        public string GetValueAmountPercentStr(float value, int amount)
        {
            return (value * amount * 100).ToString();
        }

        /// <summary>
        /// Gives the stacks still needed, never below 1: a target of 5 with amount 2 gives 3, and
        /// with amount 7 gives 1.
        /// </summary>
        public int GetTargetStackBy(int targetStack, int amount)
        {
            return Mathf.Max(1, targetStack - amount);
        }

        public int GetAmountMultiplyValue(int amount, float value)
        {
            return Mathf.RoundToInt(amount * value);
        }

        /// <summary>
        /// 檢查描述是否正常，原理是將 Replace 訊息 Tag 的直接塞<number>，然後進行自動 Replace，
        /// 由於現在會有 <value1> 這種多個替換型態，所以用 <number> 暫時替換，再檢查是否有 < > 符號，有的話為錯誤
        /// </summary>
        /// <returns></returns>
        public bool ValidateDesc(string srcDesc, out string validateDesc)
        {
            // Expands the description with flagCnt 1 and no controller, then removes the color and
            // sprite tags that a correct expansion produces. Any '<' or '>' left marks a tag that
            // was not replaced, and the stripped text is returned through validateDesc for
            // display.
            StringBuilder stb = new StringBuilder(GetDesc(srcDesc));
            stb.Replace(ConstValue.KEYWORD_COLOR_TAG_S, string.Empty);
            stb.Replace(ConstValue.KEYWORD_COLOR_TAG_E, string.Empty);
            
            // Sprite Wrap
            foreach (GameSpriteText value in System.Enum.GetValues(typeof(GameSpriteText)))
            {
                string wrap = string.Format("<sprite index={0}>", (int)value);
                stb.Replace(wrap, string.Empty);
            }

            validateDesc = stb.ToString();

            char[] check_char;

            check_char = new char[] { '<', '>' };
            return validateDesc.IndexOfAny(check_char) < 0;
        }

        #endregion

        /// <summary>
        /// Only Addable flags with a nonzero amount get a suffix. isNegative picks the sign and the
        /// absolute amount is shown, so amount -2 with isNegative set gives the keyword followed by
        /// -2.
        /// </summary>
        public string GetStrOfUpdatedCharaFlag(int amount, bool isNegative = false)
        {
            if (HasAnyFlagParams(CharacterFlagParams.Addable) && amount != 0)
            {
                if (!isNegative)
                {
                    return string.Format("{0} +{1}", GetKeyword(), amount);
                }
                else
                {
                    return string.Format("{0} -{1}", GetKeyword(), Mathf.Abs(amount));
                }
                
            }
            return GetKeyword();
        }

        /// <summary>
        /// Returns true at the first function of the given type.
        /// </summary>
        public bool HasAnyFlagType(CharacterFlagType checkFlagType)
        {
            foreach (var function in functions)
            {
                if (function.type == checkFlagType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first function of the type in list order, or null when none matches.
        /// </summary>
        public CharacterFlagFunction GetCharacterFunction(CharacterFlagType flagType)
        {
            foreach (var function in functions)
            {
                if (function.type == flagType)
                    return function;
            }
            return null;
        }

        /// <summary>
        /// 檢查是否有 NegativeHP & NegativeAP 都存在於 Flag 內
        /// </summary>
        /// <returns></returns>
        public bool ValidateFunctions()
        {
            // Returns false as soon as a second function typed NegativeHP or NegativeAP is found,
            // in any mix of the two; zero or one such function passes.
            bool negativeExist = false;

            foreach (var function in functions)
            {
                if (function.type == CharacterFlagType.NegativeHP || function.type == CharacterFlagType.NegativeAP )
                {
                    if (negativeExist)
                        return false;
                    negativeExist = true;
                }
            }

            return true;
        }

        public bool ValidateFlagParam()
        {
            // Returns true when parameters is null, or at the first entry that is empty or not a
            // defined CharacterFlagParams name. It returns false only when every entry is a
            // defined name.
            if (parameters == null)
            {
                return true;
            }

            foreach (string p in parameters)
            {
                if (string.IsNullOrEmpty(p))
                {
                    return true;
                }

                if (!System.Enum.IsDefined(typeof(CharacterFlagParams), p))
                {
                    return true;
                }
            }

            return false;
        }

        #region Odin
        /// <summary>
        /// Each dropdown entry shows the enum name with its description in brackets but stores the
        /// plain name string, which is the form parameters holds.
        /// </summary>
        IEnumerable<ValueDropdownItem> GetCharaFlagParamsEnum()
        {
            List<ValueDropdownItem> result = new List<ValueDropdownItem>();

            foreach (CharacterFlagParams value in System.Enum.GetValues(typeof(CharacterFlagParams)))
            {
                string str = value.ToString();
                ValueDropdownItem item = new ValueDropdownItem(string.Format("{0} [{1}]", str, GetCharaFlagParamsEnumDesc(value)), str);

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty string for a member without a case.
        /// </summary>
        string GetCharaFlagParamsEnumDesc(CharacterFlagParams flagParams)
        {
            switch (flagParams)
            {
                case CharacterFlagParams.Addable:
                    return "疊加特性：在還有Flag當下再拿到可以疊上去";
                case CharacterFlagParams.SubClearOnRoundEnter:
                    return "該單位回合開始時-1, 為0時清除";
                case CharacterFlagParams.SetZeroOnRoundEnter:
                    return "該單位回合開始時歸零, 不會清除";
                case CharacterFlagParams.SubClearOnRoundExit:
                    return "該單位回合結束時-1, 為0時清除";
                case CharacterFlagParams.SubClearOnAttack:
                    return "於攻擊時發動-1, 為0時清除";
                case CharacterFlagParams.SubClearOnUnderAttack:
                    return "受到攻擊時時-1, 為0時清除";
                case CharacterFlagParams.SubClearOnPowerCard:
                    return "打出能力牌時-1, 為0時清除";
                case CharacterFlagParams.SubClearOnGeneralMove:
                    return "打出基礎移動時-1, 為0時清除";
                case CharacterFlagParams.RemoveOnRoundEnter:
                    return "該單位回合開始 無條件移除";
                case CharacterFlagParams.RemoveOnRoundExit:
                    return "該單位回合結束 無條件移除";
                case CharacterFlagParams.SubClearOnPlayerRoundEnter:
                    return "玩家回合開始時-1, 為0時清除";
                case CharacterFlagParams.SubClearOnPlayerRoundExit:
                    return "玩家回合結束時-1, 為0時清除";
                case CharacterFlagParams.SkipSubByAddInThisRound:
                    return "在被加入的該回合不會計算，回合的定義為PlayerRoundExit後Reset";
                case CharacterFlagParams.SkipSubByAddInPlayerRound:
                    return "只有玩家回合當中加入的本回合不計算";
                case CharacterFlagParams.SkipSubForFreezeMove:
                    return "禁錮特規，(敵人專用，讓敵人踩或被我方丟禁錮的效果可以延到下回合)";
                case CharacterFlagParams.SkipResumeActiveOnPlayerRoundEnter:
                    return "玩家回合開始時，不自動Resume Action";
                case CharacterFlagParams.RemoveOnEndFight:
                    return "永久型用，戰鬥結束後 無條件移除";
                case CharacterFlagParams.SubClearOnEndFight:
                    return "永久型用，戰鬥結束後 發動-1, 為0時清除";
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares each requested flag's enum name with the stored strings and returns at the
        /// first match; an empty argument list returns false.
        /// </summary>
        public bool HasAnyFlagParams(params CharacterFlagParams[] checkFlags)
        {
            for (int i = 0; i < checkFlags.Length; i++)
            {
                var str = checkFlags[i].ToString(); 

                if ((parameters as IEnumerable<string>).Contains(str))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
