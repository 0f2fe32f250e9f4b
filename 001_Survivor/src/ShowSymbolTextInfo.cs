/*
 * Holds one floating status text to show over a character: the target, the flag being changed, the
 * amount, and display switches. The constructor sets the target, flag, amount and force switch.
 * isDisablePower and the custom color are set afterwards and default to false. SymbolController's
 * PlayActionTextsProcess reads each entry through IsLegal, GetStr, GetSprite, IsRemove and
 * IsPlayAddBuffSFX.
 */
using UnityEngine;
using Survivor;

namespace Survivor
{
    public class ShowSymbolTextInfo 
    {
        public CharacterBase dstChara;
        public CharacterFlagData addFlag;
        /// <summary>
        /// 在显示文字中，让Power无效化么？
        /// </summary>
        public bool isDisablePower;
        /// <summary>
        /// 能强制增加么？
        /// </summary>
        public bool isForceAdd;

        public bool isUseCustomColor;
        public Color customColor;
        public int amount = 1;

        public ShowSymbolTextInfo(CharacterBase dstChara,CharacterFlagData addFlag, int addAmount, bool isForceAdd)
        {
            this.dstChara = dstChara;
            this.addFlag = addFlag;
            this.amount = addAmount;
            this.isForceAdd = isForceAdd;
        }

        /// <summary>
        /// Compares the character, the flag and both switches, but not amount or color, so two
        /// infos that differ only in amount count as the same.
        /// </summary>
        public bool IsSameInfo(CharacterBase checkChara, CharacterFlagData checkFlag, bool isDisablePower, bool isForceAdd)
        {
            return dstChara == checkChara
            && addFlag == checkFlag 
            && this.isDisablePower == isDisablePower
            && this.isForceAdd == isForceAdd;
        }

        /// <summary>
        /// 是合法状态么
        /// </summary>
        public bool IsLegal()
        {
            if(dstChara == null) return false;
            if(addFlag == null) return false;
            return true;
        }

        public Vector3 GetPos()
        {
            return dstChara.transform.position;
        }

        public string GetStr()
        {
            // With power disabled the amount is ignored, and the text is the flag keyword, a
            // space, and the localized disable-power string.
            if(isDisablePower)
            {
                string dpText = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.DisablePower);
                return string.Format("{0} {1}", addFlag.GetKeyword(), dpText);
            }
            else
            {
                return addFlag.GetStrOfUpdatedCharaFlag(amount, IsRemove());
            }
        }

        public bool IsRemove()
        {
            // Zero counts as an add, not a removal, so an amount of 0 still gets the add color and
            // add counter.
            return amount < 0;
        }

        public Sprite GetSprite()
        {
            return addFlag.sprite;
        }

        public void SetCustomColor(Color customColor)
        {
            isUseCustomColor = true;
            this.customColor = customColor;
        }

        public bool IsPlayAddBuffSFX()
        {
            // The add-buff sound plays only for Buff flags with a non-negative amount: amount 2
            // plays it, amount -1 does not.
            if(addFlag.buffStatus != CharacterFlagBuffStatus.Buff) return false;
            return amount >= 0;
        }
    }
}
