/*
 * Holds the per-character overhead display and the record of a single hit. CharacterUI is a
 * MonoBehaviour whose renderers and number sprites are assigned in the inspector. Init tints the
 * HP parts by side and hides the prepare symbol, and each Show/Hide pair toggles one game object.
 * CharacterUnderAttackInfo is built with the target, the attack power and an optional attacker and
 * card flags. Those flags decide pierce, stop and non-attack behaviour, and its public fields and
 * record methods are written after construction to gather the results of the hit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class CharacterUI : MonoBehaviour
    {
        // Init.
        [SerializeField] public SpriteNumber hpNum;
        [SerializeField] public SpriteRenderer hpLine;
        [SerializeField] public SpriteRenderer hpBar;

        [SerializeField] public SpriteNumber defNum;
        [SerializeField] public SpriteNumber attNum;
        [SerializeField] public SpriteRenderer attNumProtectImg;

        [SerializeField] public SpriteRenderer[] charaFlagViews;
        [SerializeField] public SpriteNumber[] charaFlagNums;

        [SerializeField] public SpriteRenderer prepareSymbol;
        [SerializeField] public SpriteNumber attCnt;
        [SerializeField] public SpriteRenderer protectImg;
        [SerializeField] public Sprite protectLv1;
        [SerializeField] public Sprite protectLv2;

        // Method.
        public void Init(CharacterBase charaBase)
        {
            // Items get the default colour. Hero is checked before enemy, so a character that
            // reports both gets the hero colour.
            var spriteColor = GameColorData.instance.COLOR_CHARA_ITEM;
            if(charaBase.IsHero() == true)
            {
                spriteColor = GameColorData.instance.COLOR_CHARA_HERO;
            }
            else if(charaBase.IsEnemy() == true)
            {
                spriteColor = GameColorData.instance.COLOR_CHARA_ENEMY;
            }
            
            // Only the HP bar, line and number are tinted here; the defence and attack numbers
            // keep their own colours.
            this.hpBar.color = spriteColor;
            this.hpLine.color = spriteColor;
            this.hpNum.SetColor(spriteColor);

            // Every character starts with no prepare symbol showing.
            HidePrepareSymbol();
        }

        public void ShowPrepareSymbol(Sprite sprite)
        {
            // A null sprite means hide, rather than showing an empty renderer.
            if(sprite == null)
            {
                HidePrepareSymbol();
                return;
            }

            this.prepareSymbol.sprite = sprite;
            this.prepareSymbol.gameObject.SetActive(true);
        }
        public void HidePrepareSymbol()
        {
            this.prepareSymbol.gameObject.SetActive(false);
        }

        /// <summary>
        /// Maps the stop type to the shield sprite: General shows level 1, Never shows level 2 and
        /// Hit hides the image. A value not listed here keeps the previous sprite and still
        /// activates the image.
        /// </summary>
        public void ShowPrepareSymbolProtectImg(AIActionStopType stopType)
        {
            switch(stopType)
            {
                case AIActionStopType.General:
                    this.protectImg.sprite = protectLv1;
                    break;

                case AIActionStopType.Never:
                    this.protectImg.sprite = protectLv2;
                    break;

                case AIActionStopType.Hit:
                    HidePrepareSymbolProtectImg();
                    return;
            }

            this.protectImg.gameObject.SetActive(true);
        }
        public void HidePrepareSymbolProtectImg()
        {
            this.protectImg.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike the prepare-symbol version, only Never shows an icon, always the level 2 sprite,
        /// while General and Hit hide it. The world position is applied only when the icon is
        /// shown.
        /// </summary>
        public void ShowAttNumProtectImg(Vector3 wolrdPos, AIActionStopType stopType)
        {
            switch (stopType)
            {
                case AIActionStopType.Never:
                    this.attNumProtectImg.sprite = protectLv2;
                    break;

                case AIActionStopType.General:
                case AIActionStopType.Hit:
                    HideAttNumProtectImg();
                    return;
            }

            this.attNumProtectImg.transform.position = wolrdPos;
            this.attNumProtectImg.gameObject.SetActive(true);
        }
        public void HideAttNumProtectImg()
        {
            this.attNumProtectImg.gameObject.SetActive(false);
        }
    }

    public class CharacterUnderAttackInfo
    {
        /// <summary>
        /// MyBase is an alias of None with the same value, so the two compare equal and a switch
        /// cannot list them as separate cases.
        /// </summary>
        public enum ReturnDmgType
        {
            None,
            MyBase = None,  // the attacker's own hit: nothing returned it
            Spike,
            ShieldReturn
        }

        /// <summary>
        /// Set only by the constructor, so the target and the possibly null attacker stay fixed for
        /// the whole record.
        /// </summary>
        public CharacterBase underAttacker { get; private set; }
        public CharacterBase attacker { get; private set; }

        // Init.
        public int attPower;
        /// <summary>
        /// A value above zero is what IsSuccessUnblockHurt reports as damage that got through.
        /// </summary>
        public int underDamage;
        public int lostBlock;

        public bool hasDefendDmg;           // 盾牌反射用
        public bool isBeBrokenBlock;        // 盾牌破盾
        public bool isAddStunOfBeBrokenBlock;   // 盾牌破盾，眩暈用
        public int beReturnDmg;             // 被反彈掉的血量
        public bool isAlreadyDead;

        public int beReturnOnceMaxDmg;       // 被反彈掉血量中，一次反彈最大量。若沒有反傷，equals 0.

        public bool isLastAttack = true;    // 若是要判斷，是否最後一擊，來追加一些效果。ex. 吸血。
        private bool isPierceAttack;        // 是否穿刺傷害。 ex ShieldRay，無視盾牌
        private UsingCardFlags usingCardFlags;

        private bool isSelfKillAttack;      // 是不是自殺。
        private bool isSuccessHit;          // 有沒有攻擊目標到，判定方式：扣除單位的護盾或者血量
        public bool isRangeAttack;          // 是不是範圍攻擊。

        // 這次攻擊，under attacker receive 的 flag
        public List<AddableCharacterFlagData> addedCharacterFlags;
        public ReturnDmgType returnDmgType;

        /// <summary>
        /// underAttacker must be non-null because the dodge check reads its flags. A null attacker
        /// or a null usingCardFlags is allowed and makes the matching checks return false.
        /// </summary>
        public CharacterUnderAttackInfo(CharacterBase underAttacker, int attPower, CharacterBase attacker = null, UsingCardFlags usingCardFlags = null, bool isSelfKillAttack = false, bool isLastAttack = true, bool isRangeAttack = false)
        {
            this.underAttacker = underAttacker;
            this.attPower = attPower;
            this.attacker = attacker;
            this.usingCardFlags = usingCardFlags;

            this.isSelfKillAttack = isSelfKillAttack;
            this.isLastAttack = isLastAttack;
            this.isRangeAttack = isRangeAttack;
        }

        // attack action.
        public bool IsSelfKill()
        {
            // True only when an attacker exists, is the same object as the target and the
            // self-kill flag was passed. For example, a character that hits itself without the
            // flag is not a self kill.
            if(attacker == null)
            {
                return false;
            }
            if(attacker != underAttacker)
            {
                return false;
            }

            return this.isSelfKillAttack;
        }
        public bool HasCardFlag(CardFlagType cardFlag)
        {
            if(this.usingCardFlags == null)
            {
                return false;
            }

            return this.usingCardFlags.HasFlag(cardFlag);
        }
        public bool IsNotAttackAction()
        {
            if (this.usingCardFlags == null)
            {
                return false;
            }

            return this.usingCardFlags.HasFlag(CardFlagType.IsNotAttack);
        }
        /// <summary>
        /// One-way latch: once true it never resets. A call is ignored for non-attack cards, or
        /// while the target has Dodge at the moment of the call.
        /// </summary>
        public void SetSuccessHit()
        {
            if(isSuccessHit == true)
            {
                return;
            }
            if(IsNotAttackAction() == true)
            {
                return;
            }
            if(IsUnderAttacerHasDodge() == true)
            {
                return;
            }

            this.isSuccessHit = true;
        }
        public bool IsSuccessHit()
        {
            return this.isSuccessHit;
        }
        public bool IsUnderAttacerHasDodge()
        {
            return this.underAttacker.usingCharaFlags.HasFlag(CharacterFlagType.Dodge);
        }
        public bool IsSuccessUnblockHurt()
        {
            // Returns false when underDamage is 0 or negative.
            if(underDamage > 0)
            {
                return true;
            }

            return false;
        }
        public bool IsStopAttack()
        {
            if(this.usingCardFlags == null)
            {
                return false;
            }

            return this.usingCardFlags.HasFlag(CardFlagType.StopAction);
        }

        // 穿盾：這次傷害無視盾牌    
        public bool IsPierceAttack()
        {
            if(isPierceAttack == true)
            {
                return true;
            }

            if(this.usingCardFlags != null
                && this.usingCardFlags.HasFlag(CardFlagType.Pierce))
            {
                return true;
            }

            if(attacker != null
                && attacker.usingCharaFlags.HasFlag(CharacterFlagType.Pierce))
            {
                return true;
            }

            return false;
        }
        // 強制穿盾
        public CharacterUnderAttackInfo SetForcePierceAttack()
        {
            this.isPierceAttack = true;
            return this;
        }

        /// <summary>
        /// Keeps the largest single returned amount. Calls with 3, 7 and 5 leave 7, and zero or
        /// negative values never replace the starting 0.
        /// </summary>
        public void UpdateBeReturnOnceMaxDmg(int dmg)
        {
            if(dmg <= beReturnOnceMaxDmg)
            {
                return;
            }

            beReturnOnceMaxDmg = dmg;
        }

        /// <summary>
        /// Merges entries by flag data: recording the same flagData with 2 and then 3 leaves one
        /// entry with amount 5. Null data and non-positive amounts are ignored, and the list stays
        /// null until the first real record.
        /// </summary>
        public void RecordCharacterFlagToUnderAttacker(CharacterFlagData addFlagData, int addAmount)
        {
            if(addFlagData == null
                || addAmount <= 0)
            {
                return;
            }

            if(this.addedCharacterFlags == null)
            {
                this.addedCharacterFlags = new List<AddableCharacterFlagData>();
            }

            var preRecordData = this.addedCharacterFlags.Find(o => o.flagData == addFlagData);
            if(preRecordData == null)
            {
                this.addedCharacterFlags.Add(new AddableCharacterFlagData(addFlagData, addAmount));
                return;
            }


            preRecordData.amount += addAmount;
        }
    }
}
