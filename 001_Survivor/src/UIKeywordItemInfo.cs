/*
 * Builds the entries of a keyword tooltip: a title, a description, an optional icon with a count,
 * an active flag and a title colour. The constructors fill an entry from character-flag data or
 * from plain text. Each constructor picks a title colour from the shared GameColorData instance.
 * The static Add* helpers gather entries from cards, increase data, character flags, tile status,
 * AI behaviour and enemy names into one list. Every insertion goes through AddInfo, which merges
 * entries that share a non-empty charaFlagName.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Survivor
{
    /// <summary>
    /// One tooltip entry. It is serializable so lists of entries can be edited in the inspector, as
    /// the view's test list is.
    /// </summary>
    [System.Serializable]
    public class UIKeywordItemInfo
    {
        public string title;
        [TextArea]
        public string desc;
        public Sprite flagSprite; // card flag or charactor flag
        public int flagCnt;
        public CharacterFlagAmountVisibleType amountVisiableType;
        //
        public string charaFlagName = string.Empty;
        /// <summary>
        /// Passed to the item view's SetActiveView, so an entry can be listed but shown as
        /// inactive.
        /// </summary>
        public bool isActive = true;
        /// <summary>
        /// Opaque white until a constructor or one of the SetTitleColorFor* methods replaces it.
        /// </summary>
        public Color titleColor = new Color(1, 1, 1);
        //
        public UIKeywordItemInfo(CharacterFlagData flag, int flagCnt, bool isActive = true, GamePlayController gpCtrl = null)
        {
            // The text comes from the flag, with the description built for flagCnt and the
            // optional controller. charaFlagName is set to the flag's name, which lets AddInfo
            // merge this entry with others of the same flag. After the fields are copied,
            // buffStatus picks the title colour: Tile, Trinket and Mission each get their own
            // colour, and any other status gets the character-flag colour.
            title = flag.GetKeyword();
            desc = flag.GetDesc(flagCnt, gpCtrl);
            flagSprite = flag.sprite;
            this.flagCnt = flagCnt;
            charaFlagName = flag.name;
            this.isActive = isActive;
            amountVisiableType = flag.amountVisiableType;
            //
            if (flag.buffStatus == CharacterFlagBuffStatus.Tile) SetTitleColorForTile();
            else if (flag.buffStatus == CharacterFlagBuffStatus.Trinket) SetTitleColorForTrinket();
            else if (flag.buffStatus == CharacterFlagBuffStatus.Mission) SetTitleColorForMission();
            else SetTitleColorForCharacterFlag();
        }
        /// <summary>
        /// Uses a count of 1, which IsShowAmount hides for General flags. Referenced flags are
        /// added through this overload.
        /// </summary>
        public UIKeywordItemInfo(CharacterFlagData flag) : this(flag, 1)
        {
        }
        /// <summary>
        /// charaFlagName stays empty here, so AddInfo always appends these entries and never merges
        /// them.
        /// </summary>
        public UIKeywordItemInfo(string title, string desc, Sprite sprite = null)
        {
            this.title = title;
            this.desc = desc;
            this.flagSprite = sprite;
            SetTitleColorForGeneral();
        }
        #region status
        /// <summary>
        /// Decides whether the icon shows flagCnt. General shows it only above 1: a count of 1 is
        /// hidden and 2 is shown. Stack always shows it. Any other type never shows it.
        /// </summary>
        public bool IsShowAmount()
        {
            bool isShow = false;
            switch (this.amountVisiableType)
            {
                case CharacterFlagAmountVisibleType.General:
                    if (this.flagCnt <= 1) isShow = false;
                    else isShow = true;
                    break;
                case CharacterFlagAmountVisibleType.Stack:
                    isShow = true;
                    break;
                default:
                    break;
            }
            return isShow;
        }
        #endregion
        public void CreateRandomDataForTest(int idx)
        {
            const string randomChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            title = "TITLE_" + idx;
            StringBuilder sb = new StringBuilder();
            // Random.Range is re-evaluated in both loop conditions, so the line count and each
            // line's length are re-rolled on every iteration rather than fixed up front.
            for (int li = 0; li < UnityEngine.Random.Range(1, 4); li++)
            {
                string line = string.Empty;
                for (int i = 0; i < UnityEngine.Random.Range(1, 20); i++)
                {
                    int rdIdx = UnityEngine.Random.Range(0, randomChars.Length);
                    line += randomChars[rdIdx];
                }
                sb.AppendLine(line);
            }
            desc = sb.ToString();
        }
        #region color
        public void SetTitleColorForGeneral()
        {
            // These setters read GameColorData.instance, so that singleton must exist before any
            // constructor or factory here runs.
            this.titleColor = GameColorData.instance.KW_TITLE_GENERAL;
        }
        public void SetTitleColorForCardFlag()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_CARDFLAG;
        }
        public void SetTitleColorForCharacterFlag()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_CHARACTERFLAG;
        }
        public void SetTitleColorForIncreaseData()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_INCREASE;
        }
        public void SetTitleColorForAIBehaviour()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_AIACT;
        }
        //
        public void SetTitleColorForTile()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_TILE;
        }
        public void SetTitleColorForTrinket()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_TRINKET;
        }
        public void SetTitleColorForMission()
        {
            this.titleColor = GameColorData.instance.KW_TITLE_MISSION;
        }
        #endregion color
        /// <summary>
        /// Builds a plain-text entry and then swaps the general colour for the AI-action colour.
        /// </summary>
        public static UIKeywordItemInfo CreateInfoForAI(string title, string desc, Sprite sprite = null)
        {
            UIKeywordItemInfo info = new UIKeywordItemInfo(title, desc, sprite);
            info.SetTitleColorForAIBehaviour();
            return info;
        }
        #region info
        /// <summary>
        /// Collects the entries in this order: the card itself, its increase data (only when a live
        /// card is given), flags applied to target characters, flags applied to the source
        /// character, and then the card flags. Because AddInfo merges entries by flag name, a flag
        /// that appears twice keeps the position of its first appearance and the larger of the two
        /// counts.
        /// </summary>
        public static List<UIKeywordItemInfo> CreateInfos(CardData cardData, Card card = null, UIKeywordController uikeywordCtrl = null)
        {
            List<UIKeywordItemInfo> infos = new List<UIKeywordItemInfo>();
            //
            AddInfoByCardDesc(ref infos, cardData, card);
            // increase data
            if (card != null) AddInfoByIncreaseData(ref infos, card.GetIncreaseData());
            // 加給對方的 charaflag
            AddInfoByAddCharacterFlags(ref infos, cardData.addCharaFlagsToDstCharas);
            // 加給自己的 charaflag
            if (cardData.cardType == CardType.Power || cardData.cardType == CardType.Trinket)
            {
                // For Power and Trinket cards, the flag given to the caster is not listed itself.
                // Only the flags its functions reference are added, skipping null entries and
                // entries without flag data.
                foreach (AddableCharacterFlagData addCharFlag in cardData.addCharaFlagsToSrcChara)
                {
                    if (addCharFlag == null) continue;
                    if (addCharFlag.flagData == null) continue;
                    //
                    foreach (CharacterFlagFunction charFlag in addCharFlag.flagData.functions)
                    {
                        if (charFlag.charaFlagRef != null)
                        {
                            AddInfo(ref infos, new UIKeywordItemInfo(charFlag.charaFlagRef));
                        }
                    }
                }
            }
            else
            {
                AddInfoByAddCharacterFlags(ref infos, cardData.addCharaFlagsToSrcChara);
            }
            // card flags
            List<CardFlag> cardFlags = null;
            // A live card contributes its full set of current flags from GetTotalCardFlags.
            // Without one, only the flags defined in the data are used.
            if (card != null)
            {
                cardFlags = card.GetTotalCardFlags();
            }
            else // for UI
            {
                cardFlags = cardData.cardFlags;
            }
            foreach (CardFlag cardFlag in cardFlags)
            {
                // A flag is listed only if it reports a keyword and both its keyword and
                // description are non-empty.
                if (!cardFlag.HasKeyword()) continue;
                var keyword = cardFlag.GetKeyword();
                if (string.IsNullOrEmpty(keyword)) continue;
                var desc = cardFlag.GetDesc();
                if (string.IsNullOrEmpty(desc)) continue;
                Sprite flagSprite = null;
                // An icon is looked up only when a controller is passed; otherwise the entry has
                // no sprite.
                if (uikeywordCtrl != null) flagSprite = uikeywordCtrl.GetCardFlagIcon(cardFlag.flag);
                UIKeywordItemInfo info = new UIKeywordItemInfo(keyword, desc, flagSprite);
                info.SetTitleColorForCardFlag();
                AddInfo(ref infos, info);
            }
            return infos;
        }
        /// <summary>
        /// Adds the card's own entry, with its title, description and sprite. A null cardData adds
        /// nothing.
        /// </summary>
        public static void AddInfoByCardDesc(ref List<UIKeywordItemInfo> infos, CardData cardData, Card card = null)
        {
            if (cardData == null)
            {
                return;
            }
            string title = cardData.GetTitle();
            if (card != null)
            {
                int increaseMax = card.cardInfo.GetUpgradeIncreaseMax();
                int upgradeVal = card.cardInfo.GetUpgradeValue();
                if (increaseMax > 0 || upgradeVal > 0)
                {
                    // The custom format "+#;-#;0" prints positives with a sign and zero as "0".
                    // For example, increaseMax 2 and upgradeVal 0 give "[+2][0]". The suffix is
                    // added only when at least one of the two values is positive.
                    title = $"{title} <size=24><color=green>[{increaseMax:+#;-#;0}][{upgradeVal:+#;-#;0}]</color></size>";
                }
            }
            string desc = cardData.GetDesc(card);
            Sprite cardSprite = cardData.GetSprite();
            AddInfo(ref infos, new UIKeywordItemInfo(title, desc, cardSprite));
        }
        /// <summary>
        /// Adds one entry that uses the localized increase keyword, but only if the increase
        /// description is non-empty. After that it always lists the flags the increase data gives
        /// to the source character.
        /// </summary>
        public static void AddInfoByIncreaseData(ref List<UIKeywordItemInfo> infos, CardData cardDataInc)
        {
            if (cardDataInc == null) return;
            string desc = cardDataInc.GetIncreaseDesc();
            if (!string.IsNullOrEmpty(desc))
            {
                UIKeywordItemInfo addInfo = new UIKeywordItemInfo(StringDB_General.instance.GetLocString(StringDB_General_Keys.KW_Increase), desc);
                addInfo.SetTitleColorForIncreaseData();
                AddInfo(ref infos, addInfo);
            }
            AddInfoByAddCharacterFlags(ref infos, cardDataInc.addCharaFlagsToSrcChara);
        }
        /// <summary>
        /// For each entry with flag data, adds the flag itself and then every flag its functions
        /// reference. Null entries and entries without flag data are skipped. The list must not be
        /// null.
        /// </summary>
        public static void AddInfoByAddCharacterFlags(ref List<UIKeywordItemInfo> infos, List<AddableCharacterFlagData> addCharacterFlags)
        {
            foreach (AddableCharacterFlagData addCharFlag in addCharacterFlags)
            {
                if (addCharFlag == null) continue;
                if (addCharFlag.flagData == null) continue;
                //
                AddInfo(ref infos, new UIKeywordItemInfo(addCharFlag.flagData));
                foreach (CharacterFlagFunction charFlag in addCharFlag.flagData.functions)
                {
                    if (charFlag.charaFlagRef != null)
                    {
                        AddInfo(ref infos, new UIKeywordItemInfo(charFlag.charaFlagRef));
                    }
                }
            }
        }
        /// <summary>
        /// Looks up the enemy by the GameObject's name and adds a title-only entry. If no entry is
        /// found, it logs a warning and adds nothing. enemyDB must not be null when characterBase
        /// is not.
        /// </summary>
        public static void AddInfosByCharacterName(ref List<UIKeywordItemInfo> infos, CharacterBase characterBase, EnemyDatabase enemyDB)
        {
            if (characterBase == null) return;
            var data = enemyDB.GetData(characterBase.gameObject.name);
            if (data == null) { Debug.LogWarning("AddInfosByCharacterName, set ai name fail: " + characterBase.gameObject.name); return; }
            UIKeywordItemInfo addInfo = new UIKeywordItemInfo(data.GetTitle(), string.Empty);
            AddInfo(ref infos, addInfo);
        }
        public static void AddInfosByAIBehaviour(ref List<UIKeywordItemInfo> infos, AIBehaviourBase aiBeha)
        {
            if (aiBeha == null) return;
            // The AI behaviour appends its own entries to the shared list.
            aiBeha.FetchPrepareActionKeywordInfo(ref infos);
        }
        /// <summary>
        /// Adds one entry per active flag, carrying its amount and active state. Referenced flags
        /// are not expanded here, unlike in AddInfosByCharacterFlagInfo.
        /// </summary>
        public static void AddInfosByUsingCharacterFlags(ref List<UIKeywordItemInfo> infos, UsingCharacterFlags usingCharaFlags, GamePlayController gpCtrl)
        {
            if (usingCharaFlags == null) return;
            foreach (CharacterFlagInfo info in usingCharaFlags)
            {
                if (info == null) continue;
                if (info.data == null) continue;
                AddInfo(ref infos, new UIKeywordItemInfo(info.data, info.amount, info.isActive, gpCtrl));
            }
        }
        /// <summary>
        /// Adds the flag with its amount and active state, followed by each flag its functions
        /// reference, each with a count of 1.
        /// </summary>
        public static void AddInfosByCharacterFlagInfo(ref List<UIKeywordItemInfo> infos, CharacterFlagInfo charFlagInfo, GamePlayController gpCtrl)
        {
            if (charFlagInfo == null) return;
            if (charFlagInfo.data == null) return;
            AddInfo(ref infos, new UIKeywordItemInfo(charFlagInfo.data, charFlagInfo.amount, charFlagInfo.isActive, gpCtrl));
            foreach (CharacterFlagFunction charFlag in charFlagInfo.data.functions)
            {
                if (charFlag.charaFlagRef != null)
                {
                    AddInfo(ref infos, new UIKeywordItemInfo(charFlag.charaFlagRef));
                }
            }
        }
        /// <summary>
        /// Lists the tile's status flag, using its remaining round count as the count. The flags it
        /// references are added only on request.
        /// </summary>
        public static void AddInfosByTileStatus(ref List<UIKeywordItemInfo> infos, TileUnit tile, bool isShowCharaFlagRef = false)
        {
            if (tile == null) return;
            if (tile.tileStatus == null) return;
            AddInfo(ref infos, new UIKeywordItemInfo(tile.tileStatus.data, tile.tileStatus.keepRoundCnt));
            if (isShowCharaFlagRef)
            {
                foreach (CharacterFlagFunction charFlag in tile.tileStatus.data.functions)
                {
                    if (charFlag.charaFlagRef != null)
                    {
                        AddInfo(ref infos, new UIKeywordItemInfo(charFlag.charaFlagRef));
                    }
                }
            }
        }
        /// <summary>
        /// Entries without a flag name are always appended. An entry whose flag name is already in
        /// the list is not added; instead the existing entry keeps the higher count, along with its
        /// own description, colour and active state. For example, an existing count of 2 merged
        /// with a new count of 5 becomes 5, and a new count of 1 leaves it at 2. The lookup is
        /// linear in the list size.
        /// </summary>
        public static void AddInfo(ref List<UIKeywordItemInfo> infos, UIKeywordItemInfo newInfo)
        {
            if (newInfo == null) return;
            if (String.IsNullOrEmpty(newInfo.charaFlagName))
            {
                infos.Add(newInfo);
            }
            else
            {
                UIKeywordItemInfo checkInfo = infos.Find(obj => obj.charaFlagName == newInfo.charaFlagName);
                if (checkInfo == null)
                {
                    infos.Add(newInfo);
                }
                else
                {
                    checkInfo.flagCnt = Mathf.Max(checkInfo.flagCnt, newInfo.flagCnt);
                }
            }
        }
        #endregion info
    }
}
