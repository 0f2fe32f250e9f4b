/*
 * Keeps the live state of one board unit: hit points with a maximum adjusted by flags, block, dead
 * and action-done status, the tile it stands on, the equipment slots heroes have, its struggling
 * links to other units, and the views and UI that show all of this. Init must run before most
 * other members, because it creates the flag container, looks up the animator, rolls max HP from
 * the difficulty level, places the unit on its tile and zeroes the per-action counters. Damage
 * goes through UnderAttack or TrueAttack into SubHp, which lowers hp and leaves marking death to
 * its caller. SetDead then leaves the unit on its tile as a body or marks it for destroy. Free
 * undoes Init's links to the tile, equipment, struggling partners and AI.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using DrabeVan;
using Sirenix.OdinInspector;

namespace Survivor
{
    /// <summary>
    /// Also serves as an ITraceable, so tracing code can read its tile, tag and name and ask
    /// whether it is held in place; it can be traced only while isActive.
    /// </summary>
    public class CharacterBase : MonoBehaviour, ITraceable
    {
        /// <summary>
        /// Init copies this into the GameObject tag. Every camp and type check below (IsHero,
        /// IsSameCamp, CanAttack, CanPass) compares that tag, so it has to be filled in for those
        /// checks to mean anything.
        /// </summary>
        [SerializeField][Tag] private string characterTag = string.Empty;
        [SerializeField] public CharacterView view;
        [SerializeField] public CharacterUI ui;
        [SerializeField] private CharacterDustEffectController dustEffCtrl;
        /// <summary>
        /// Init overwrites this with GetComponent. When the object has no such component, every
        /// animation wrapper that checks it for null does nothing.
        /// </summary>
        [SerializeField] private ICharacterAnimator animatorCtrl;
        /// <summary>
        /// InitAI fills this from a component on the same object and Free sets it back to null.
        /// isAI and the AI wrappers only test it for null.
        /// </summary>
        public AIBehaviourBase aiBehaviour;
        /// <summary>
        /// Inclusive bounds of the random base for max HP. CreateHpMaxByDifficultyLv adds 1 to the
        /// upper bound because the int overload of Random.Range excludes its maximum.
        /// </summary>
        [SerializeField] private int _minHpRange;
        [SerializeField] private int _maxHpRange;
        /// <summary>
        /// Extra max HP per difficulty level, rounded to an int. For example, rate 1.2 at level 5
        /// adds 6.
        /// </summary>
        [SerializeField] private float hpMaxDifficultRate;

        /// <summary>
        /// Checked first by CanPass: when it is set, this unit can pass any other unit whatever its
        /// tag.
        /// </summary>
        [SerializeField] public bool canThroughAnyUnit;
        /// <summary>
        /// When it is set, SetDead marks the unit for destroy instead of leaving its body on the
        /// tile.
        /// </summary>
        [SerializeField] public bool isNoDeadBody;
        [SerializeField] public bool isNoAffectWin;
        [SerializeField] public bool isNoTriggerKill;

        /// <summary>
        /// Base max HP without flag modifiers. GetHpMax adds the AddHpLimit flag total and
        /// subtracts the SubHpLimit total on top of it; GetHpMaxForSave returns it as is.
        /// </summary>
        private int hpMax;
        public UsingCharacterFlags usingCharaFlags;
        /// <summary>
        /// Created only for heroes by InitEquipments, in the order left then right. It stays null
        /// for other units and after FreeEquipments, and the null-guarded members below then return
        /// null, false or nothing.
        /// </summary>
        private CharacterEquipment[] equipments;
        private CharacterEquipment leftEquip;
        private CharacterEquipment rightEquip;

        /// <summary> 互動的role符號數量 </summary>
        private int usingAddSymbolCnt;
        /// <summary> 互動的role符號數量 </summary>
        private int usingSubymbolCnt;


        /// <summary>
        /// 被拉扯的來源
        /// </summary>
        public List<CharacterBase> strugglingTargets = new List<CharacterBase>();

        /// <summary>
        /// Set only through SetLocationTile, which also registers this unit on the tile. The tile's
        /// back-reference is cleared separately by SetLocationTileClear, and only while it still
        /// points here.
        /// </summary>
        public TileUnit locationTile { get; private set; }
        /// <summary>
        /// Defaults to 1, so before Init the hp &lt;= 0 early returns in TrueAttack and UnderAttack
        /// do not fire.
        /// </summary>
        public int hp { get; private set; } = 1;
        /// <summary>
        /// These five counters grow with every hit until Init or ResetUnderAttackAndDamage zeroes
        /// them. UnderAttack counts every successful hit in underAttackCnt but only nonzero damage
        /// in underDamage and underDamageCnt; TrueAttack feeds only the true-damage pair.
        /// </summary>
        public int underAttackCnt { get; private set; } //本次行動擁有被攻擊幾次
        public int underDamage { get; private set; } //本次行動攻擊總共造成多少傷害 (不包含絕對傷害)
        public int underDamageCnt { get; private set; } //本次行動攻擊總共造成傷害次數 (不包含絕對傷害)
        public int underTrueDamage { get; private set; } //本次行動攻擊總共傷害 絕對傷害
        public int underTrueDamageCnt { get; private set; } //本次行動攻擊總共造成傷害次數 絕對傷害

        public bool isInit { get; private set; }
        public bool isDead { get; private set; }
        /// <summary>
        /// True only between Init and Free, and only while the unit is not dead. A resurrection
        /// through AddHp makes it true again.
        /// </summary>
        public bool isActive { get { return isInit && !isDead; } }

        /// <summary> 結束行動之後會設置 </summary>
        public bool isActionDone { get; private set; }
        /// <summary> 清理時會直接摧毀 </summary>
        public bool isPrepareDestroy { get; private set; }


        #region ITraceable implemnt

        TileUnit ITraceable.tile => locationTile;
        bool ITraceable.canTrace => isActive;
        string ITraceable.tag => tag;
        string ITraceable.title => gameObject.name;
        /// <summary>
        /// An inactive unit reports false. An active unit reports frozen when it has any struggling
        /// partner or carries the FreezeMove flag.
        /// </summary>
        bool ITraceable.IsFreezeMove()
        {
            if (!isActive)
            {
                return false;
            }
            if (this.IsStruggling())
            {
                return true;
            }
            if (this.IsFreezeMove())
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Init & Free
        /// <summary>
        /// Order matters here. The tag is copied first because InitEquipments decides hero slots
        /// through IsHero. The flag container is created before hp is set because GetHpMax and
        /// ResetVisual read it. The tile is bound before the sorting layer is set, since the
        /// sorting order depends on the tile's hex z. blockValue is not reset here.
        /// </summary>
        public void Init(TileUnit tile, int difficultyLv)
        {
            tag = characterTag;
            usingCharaFlags = new UsingCharacterFlags(this);
            animatorCtrl = gameObject.GetComponent<ICharacterAnimator>();
            
            this.isInit = true;
            this.isDead = false;

            // hp starts full at the rolled maximum, as adjusted by whatever flags the new
            // container reports.
            SetHpMax(CreateHpMaxByDifficultyLv(difficultyLv));
            hp = GetHpMax();

            this.view.Init();
            this.ui.Init(this);
            this.ui.gameObject.SetActive(true);
            this.InitEquipments();
            this.UpdateEquipmentsViews();
            this.ResetIsActionDone();
            underAttackCnt = 0;
            underDamage = 0;
            underDamageCnt = 0;
            underTrueDamage = 0;
            underTrueDamageCnt = 0;

            // All three calls tolerate a null tile: no tile is bound, the position stays where it
            // is, and the sorting offset becomes 0.
            this.SetLocationTile(tile);
            this.SetPostion(tile);
            this.SetViewSortingLayer(tile);

            this.InitOutlineColor();
            this.ResetVisual();
            this.HideAllCharaFlags();
            this.HideAttackNum();
            this.ClearUsingSymbolCount();
        }
        /// <summary>
        /// Rolls a base in [_minHpRange, _maxHpRange], adds difficultyLv × hpMaxDifficultRate
        /// rounded to an int, and floors the result at 1. For example, range 10–12 rolling 11 at
        /// level 4 with rate 0.5 gives 11 + 2 = 13. A negative rate that drives the sum to -3 gives
        /// 1.
        /// </summary>
        private int CreateHpMaxByDifficultyLv(int difficultyLv)
        {
            int num = Random.Range(this._minHpRange, this._maxHpRange + 1);
            int num2 = Mathf.RoundToInt((float)difficultyLv * this.hpMaxDifficultRate);
            return Mathf.Max(1, num + num2);
        }
        /// <summary>
        /// Breaks the struggling links on both sides first, so partners left without one lose the
        /// Struggling flag. It then detaches from the tile only if the tile still points here,
        /// releases the equipment cards and the AI. hp and isDead are left untouched.
        /// </summary>
        public void Free()
        {
            this.isInit = false;
            this.RemoveStrugglingOfStrugglingTargets();
            this.SetLocationTileClear();
            this.ClearLocationTile();
            this.FreeEquipments();
            this.FreeAI();
        }
        public void EnableActive()
        {
            this.gameObject.SetActive(true);
        }
        public void DisableActive()
        {
            this.gameObject.SetActive(false);
        }
        /// <summary>
        /// Does the same zeroing as Init. Without this call the counters keep adding up across
        /// UnderAttack and TrueAttack calls.
        /// </summary>
        public void ResetUnderAttackAndDamage()
        {
            underAttackCnt = 0;
            underDamage = 0;
            underDamageCnt = 0;
            underTrueDamage = 0;
            underTrueDamageCnt = 0;
        }
        public void ClearUsingCharacterFlags()
        {
            usingCharaFlags.Clear();
        }
        #endregion

        #region Ai Action


        public bool isAI
        {
            get { return aiBehaviour != null; }
        }
        /// <summary>
        /// Looks the component up again on every call. A unit without one ends with aiBehaviour
        /// null, and every AI wrapper below then does nothing.
        /// </summary>
        public void InitAI(IAIBehaOutsideNeeded outsideNeeded, bool isSpawn)
        {
            aiBehaviour = GetComponent<AIBehaviourBase>();
            if (aiBehaviour == null)
            {
                return;
            }
            aiBehaviour.Init(this, outsideNeeded);

            if (isSpawn)
            {
                // prevent bye monster spawn will see murpur spriute
                aiBehaviour.isPlayedStartMurmur = true;
            }
        }
        /// <summary>
        /// Nulls the field after freeing, so isAI reports false and a later InitAI starts again
        /// from the component.
        /// </summary>
        private void FreeAI()
        {
            if (aiBehaviour == null)
            {
                return;
            }
            aiBehaviour.Free();
            aiBehaviour = null;
        }
        public string GetAIID()
        {
            if (aiBehaviour == null)
            {
                return string.Empty;
            }
            return aiBehaviour.aiID;
        }

        /// <summary>
        /// Only recycles the shown symbols. ClearAIAllAttackMaps below also clears the prepared
        /// action.
        /// </summary>
        public void HideAIAttackMaps()
        {
            if (aiBehaviour == null)
            {
                return;
            }
            aiBehaviour.RecyclePrepareSymbols();
        }
        public void ClearAIAllAttackMaps()
        {
            if (aiBehaviour == null)
            {
                return;
            }
            aiBehaviour.RecyclePrepareSymbols();
            aiBehaviour.ClearPrepareAction();
        }

        /// <summary>
        /// Builds a move map from the current tile with the AI's movePoint. It shows an enemy-move
        /// marker at each tile whose MapUnit answers HasUnitType(Movable, Passable) with true.
        /// </summary>
        public void ShowAIMoveMap(SymbolController symbolCtrl)
        {
            if (aiBehaviour == null)
            {
                return;
            }

            // 判斷是否可以移動
            MoveMap moveMap = new MoveMap(this, locationTile, aiBehaviour.movePoint);
            foreach (MapUnit mu in moveMap)
            {
                if (mu.HasUnitType(MapUnitType.Movable, MapUnitType.Passable))
                {
                    symbolCtrl.ShowEnemyMoveTile(mu.tile.transform.position);
                }
            }
        }
        /// <summary>
        /// The caller's symbol list is passed by ref so the AI can append entries to it. For a unit
        /// without AI it is left unchanged.
        /// </summary>
        public void AddBornWithCharacterFlags(ref ShowSymbolTextInfos symbolInfos)
        {
            if (aiBehaviour == null)
            {
                return;
            }
            aiBehaviour.AddBornWithCharacterFlags(ref symbolInfos);
        }
        public void AddLastOneWithCharacterFlags(ref ShowSymbolTextInfos symbolInfos)
        {
            if (aiBehaviour == null)
            {
                return;
            }
            aiBehaviour.AddLastOneWithCharacterFlags(ref symbolInfos);
        }
        #endregion


        #region DEBUG

        /// <summary>
        /// Editor only: above each AI unit that has a tracing target, draws a label T[title], using
        /// the target's ITraceable title.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        void OnDrawGizmos()
        {
            if (this.isAI == false)
            {
                return;
            }
            if (this.aiBehaviour.tracingTarget != null)
            {
                GizmoHelper.DrawLabel(string.Format("T[{0}]", this.aiBehaviour.tracingTarget.title), this.transform.position, 20);
            }
        }
        #endregion

        #region Equipments
        /// <summary>
        /// Only heroes get slots. Index 0 is left and index 1 is right, which is the order
        /// GetEquipment(int) and GetEquipmentUniqueCardsKeepArray rely on.
        /// </summary>
        private void InitEquipments()
        {
            if (IsHero() == false)
            {
                return;
            }
            this.leftEquip = new CharacterEquipment(CardAttackColor.Left);
            this.rightEquip = new CharacterEquipment(CardAttackColor.Right);
            this.equipments = new CharacterEquipment[] { leftEquip, rightEquip };
        }
        /// <summary>
        /// Releases each slot's card before dropping the array. Afterwards the null-guarded members
        /// behave as if the unit had no slots.
        /// </summary>
        private void FreeEquipments()
        {
            if (this.equipments == null)
            {
                return;
            }
            foreach (var equipment in this.equipments)
            {
                equipment.FreeCard();
            }
            this.equipments = null;
        }

        /// <summary>
        /// Returns the first slot whose attackColor matches. With only Left and Right slots, asking
        /// for any other colour returns null.
        /// </summary>
        public CharacterEquipment GetEquipment(CardAttackColor attackColor)
        {
            if (this.equipments == null)
                return null;
            foreach (var equipment in this.equipments)
            {
                if (equipment.attackColor == attackColor)
                    return equipment;
            }
            return null;
        }
        /// <summary>
        /// Out-of-range indexes return null instead of throwing. For example, index 2 on a hero
        /// with two slots gives null.
        /// </summary>
        public CharacterEquipment GetEquipment(int index)
        {
            if (this.equipments == null)
                return null;
            if (index < 0 || index >= equipments.Length)
                return null;
            return this.equipments[index];
        }
        /// <summary>
        /// Picks the slot by the card's attack colour, then returns it only if that slot confirms
        /// it is using this very card. A card of the right colour that this slot does not use gives
        /// null.
        /// </summary>
        public CharacterEquipment GetUsingEquipment(Card usingCard)
        {
            if (usingCard == null)
            {
                return null;
            }
            CharacterEquipment charaEquip = this.GetEquipment(usingCard.attColor);
            if (charaEquip == null)
            {
                return null;
            }
            if (charaEquip.IsUsingEquipment(usingCard) == false)
            {
                return null;
            }
            return charaEquip;
        }
        /// <summary>
        /// Passes the flag unchanged to each slot's ResetPerRound.
        /// </summary>
        public void ResetEquipmentsPerRound(bool isForceDisableChangeisDisa = false)
        {
            if (this.equipments == null)
                return;
            foreach (var equipment in this.equipments)
            {
                equipment.ResetPerRound(isForceDisableChangeisDisa);
            }
        }
        public void SetAllEquipmentsIsUsedRound()
        {
            if (this.equipments == null)
                return;
            foreach (var equipment in this.equipments)
            {
                equipment.SetIsUsedRound();
            }
        }
        /// <summary>
        /// Sends both slots' visual types to the animator only when both slots exist, that is for
        /// heroes after InitEquipments. The full visual refresh still runs for every unit that has
        /// an animator.
        /// </summary>
        public void UpdateEquipmentsViews()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            if (leftEquip != null && rightEquip != null)
            {
                this.animatorCtrl.SetUsingEquipment(leftEquip.GetEquipmentVisualType(), rightEquip.GetEquipmentVisualType());
            }
            this.animatorCtrl.UpdateAllAnimatorVisual();
        }
        /// <summary>
        /// Frees every slot holding the card, so a card in both hands is cleared from both. The
        /// result is true whenever the unit has slots, whether or not the card was found.
        /// </summary>
        public bool RemoveCardFromEquipment(Card card)
        {
            if (this.equipments == null)
                return false;

            for (int i = 0; i < this.equipments.Length; i++)
            {
                if (equipments[i].card == card)
                {
                    this.equipments[i].FreeCard();
                }
            }
            return true;
        }
        /// <summary>
        /// Null cards and units without slots give false. Otherwise the result is true if any slot
        /// holds this card reference.
        /// </summary>
        public bool ContainsInEquipments(Card card)
        {
            if (card == null)
            {
                return false;
            }
            if (this.equipments == null)
            {
                return false;
            }
            foreach (var equipment in this.equipments)
            {
                if (equipment.card == card)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Expects the slot array to exist, as for a hero after InitEquipments. Collects each
        /// distinct non-null card once, in slot order, so one card held in both hands appears once.
        /// </summary>
        public List<Card> GetEquipmentUniqueCards()
        {
            List<Card> cardList = new List<Card>();
            foreach (var equipment in equipments)
            {
                if (equipment != null && equipment.card != null && !cardList.Contains(equipment.card))
                    cardList.Add(equipment.card);
            }
            return cardList;
        }
        /// <summary>
        /// Returns one entry per slot, so list positions line up with slot indexes. Each entry is
        /// that slot's card, or null when the slot is empty or its card is already listed. For
        /// example, the same card in both hands gives [card, null].
        /// </summary>
        public List<Card> GetEquipmentUniqueCardsKeepArray()
        {
            List<Card> cardList = new List<Card>();
            for (int i = 0; i < equipments.Length; i++)
            {
                CharacterEquipment equipment = equipments[i];
                if (equipment != null && equipment.card != null && !cardList.Contains(equipment.card))
                {
                    cardList.Add(equipment.card);
                }
                else
                {
                    cardList.Add(null);
                }
            }
            return cardList;
        }
        /// <summary>
        /// Expects the slot array to exist. Slots with no card or no card data are skipped. With
        /// checkIncrease false, any equipment-type card counts; with true, the card must also have
        /// an increase function.
        /// </summary>
        public bool HasAnyEquipment(bool checkIncrease = false)
        {
            foreach (var equipment in equipments)
            {
                if (equipment == null)
                    continue;
                if (equipment.card == null)
                    continue;
                if(equipment.card.data == null)
                    continue;
                // 本來就是防具
                if (checkIncrease == false)
                {
                    if (equipment.card.data.IsEquipment())
                        return true;
                }
                else
                {
                    // 是否為增幅防具
                    if (equipment.card.data.IsEquipment() && equipment.card.data.HasIncreaseFunction())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Expects the slot array to exist. Calls RestoreIncreaseTimes on each slot's card that has
        /// data, whatever its type, so a card held in both slots gets the call once per slot.
        /// </summary>
        public void RestoreIncreaseTimes()
        {
            foreach (var eqiupment in equipments)
            {
                if (eqiupment == null)
                    continue;
                if (eqiupment.card == null)
                    continue;
                if (eqiupment.card.data == null)
                    continue;

                eqiupment.card.RestoreIncreaseTimes();
            }
        }
        /// <summary>
        /// Any colour other than Left or Right falls back to the left hand. PlayReadyAnimation
        /// filters None out before calling this.
        /// </summary>
        private CharacterAnimationActionHand GetAnimationActionHand(CardAttackColor attackColor)
        {
            switch (attackColor)
            {
                case CardAttackColor.Left:
                    return CharacterAnimationActionHand.Left;
                case CardAttackColor.Right:
                    return CharacterAnimationActionHand.Right;
            }
            return CharacterAnimationActionHand.Left;
        }
        #endregion

        #region Animation
        public void ResetAnimation()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.ResetAnimation();
        }
        /// <summary>
        /// A dead unit is put back into its dead pose instead of idle.
        /// </summary>
        public void PlayIdleAnimation()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            if (this.isDead)
            {
                this.animatorCtrl.PlayDead();
            }
            else
            {
                this.animatorCtrl.PlayIdle();
            }
        }
        /// <summary>
        /// None means no ready pose. This method has no null guard on animatorCtrl, so it needs the
        /// animator component to be present.
        /// </summary>
        public void PlayReadyAnimation(CardAttackColor attackColor)
        {
            if (attackColor == CardAttackColor.None)
            {
                return;
            }
            var attackHand = GetAnimationActionHand(attackColor);
            this.animatorCtrl.PlayReady(attackHand);
        }
        /// <summary>
        /// After triggering the attack, sets the animator's visual state back to Idle.
        /// </summary>
        public void PlayAttackAnimation()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }

            this.animatorCtrl.PlayAttack();
            this.animatorCtrl.SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
        }
        public void PlayChargeAnimation()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.PlayCharge();
        }
        public void PlayUnderAttackAnimation()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.PlayHurt();
        }
        /// <summary>
        /// If the unit died during the exchange, the dead pose is played right after the attack
        /// finishes.
        /// </summary>
        public void FinishAttackAnimation()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.FinishAttack();
            if (this.isDead)
            {
                this.animatorCtrl.PlayDead();
            }
        }
        /// <summary>
        /// The early return comes first, so the AI's death handling runs only when an animator
        /// exists.
        /// </summary>
        public void PlayDead()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.PlayDead();
            if (this.aiBehaviour != null)
            {
                this.aiBehaviour.PlayDead();
            }
        }
        public void PlayOverrideAnimation(CharacterAnimationVisualState ani)
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.PlayOverrideAnimation(ani);
        }
        public bool HasAnimatorControllerIndex(int index)
        {
            if (this.animatorCtrl == null)
            {
                return false;
            }
            return this.animatorCtrl.HasAnimatorControllerIndex(index);
        }
        /// <summary>
        /// Returns what the animator reports. It is false when there is no animator.
        /// </summary>
        public bool ChangeAnimatorController(int index)
        {
            if (this.animatorCtrl == null)
            {
                return false;
            }
            return this.animatorCtrl.ChangeAnimatorController(index);
        }
        public void ResumeAnimatorController()
        {
            if (this.animatorCtrl == null)
            {
                return;
            }
            this.animatorCtrl.ResumeAnimatorController();
        }
        #endregion

        #region Action
        public void ResetIsActionDone()
        {
            this.isActionDone = false;
        }
        public void SetActionDone()
        {
            this.isActionDone = true;
        }
        #endregion

        #region Postion
        /// <summary>
        /// A null tile leaves the position unchanged. This only moves the transform; binding to the
        /// tile is done by SetLocationTile.
        /// </summary>
        public void SetPostion(TileUnit tileBase)
        {
            if (tileBase == null)
            {
                return;
            }
            this.SetPostion(tileBase.transform.position);
        }

        public void SetPostion(Vector3 worldPos)
        {
            this.transform.position = worldPos;
        }


        #endregion

        #region Character Type
        /// <summary>
        /// The type checks compare the GameObject tag, which Init copies from characterTag.
        /// </summary>
        public bool IsHero()
        {
            return this.CompareTag(GameTags.Hero);
        }

        public bool IsEnemy()
        {
            return this.CompareTag(GameTags.Enemy);
        }

        public bool IsItem()
        {
            return this.CompareTag(GameTags.Item);
        }
        /// <summary>
        /// Camps are tags: two units are in the same camp only when their tags are equal, so a hero
        /// and an item count as different camps.
        /// </summary>
        public bool IsSameCamp(CharacterBase charaBase)
        {
            return this.CompareTag(charaBase.tag);
        }
        /// <summary>
        /// Casting both sides to object makes this a plain reference comparison: true only when the
        /// traceable is this very unit.
        /// </summary>
        public bool IsTracingTarget(ITraceable tracingTarget)
        {
            return (System.Object)this == (System.Object)tracingTarget;
        }
        #endregion

        #region Status

        public bool IsStun()
        {
            return this.usingCharaFlags.HasFlag(CharacterFlagType.Stun);
        }

        /// <summary>
        /// Without canThroughAnyUnit, only units with the same tag can be passed.
        /// </summary>
        public bool CanPass(CharacterBase charaBase)
        {
            if (this.canThroughAnyUnit)
            {
                return true;
            }
            return this.CompareTag(charaBase.tag);
        }
        /// <summary>
        /// Any unit with a different tag can be attacked, items included. Null and same-tag units
        /// cannot.
        /// </summary>
        public bool CanAttack(CharacterBase dstChar)
        {
            if (dstChar == null)
            {
                return false;
            }

            if (this.CompareTag(dstChar.tag))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The IgnorePush flag blocks pushes. IsCanBeSwap below does the same with IgnoreSwap.
        /// </summary>
        public bool CanBePush()
        {
            if (this.usingCharaFlags.HasFlag(CharacterFlagType.IgnorePush))
            {
                return false;
            }
            return true;
        }
        public bool IsCanBeSwap()
        {
            if (this.usingCharaFlags.HasFlag(CharacterFlagType.IgnoreSwap))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True if the tag matches any entry. Null or empty entries are skipped before CompareTag,
        /// and a null array gives false.
        /// </summary>
        public bool IsIncludeTags(params string[] tags)
        {
            if (tags == null)
            {
                return false;
            }
            for (int i = 0; i < tags.Length; i++)
            {
                string tag = tags[i];
                if (string.IsNullOrEmpty(tag))
                {
                    continue;
                }
                if (this.CompareTag(tag))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region TileUnit

        /// <summary>
        /// Moves between tiles in three steps: leave the old tile (only if it still points here),
        /// forget it, then register on the new one. Passing null leaves the unit with no tile.
        /// </summary>
        public void ResetLocationTile(TileUnit tile)
        {
            this.SetLocationTileClear();
            this.ClearLocationTile();
            this.SetLocationTile(tile);
        }
        /// <summary>
        /// Clears the tile's link only while it still points at this unit, so another unit that has
        /// already taken the tile is not removed from it.
        /// </summary>
        private void SetLocationTileClear()
        {
            if (this.locationTile == null)
            {
                return;
            }
            if (this.locationTile.charaBase == this)
            {
                this.locationTile.SetCharacterBase(null);
            }
        }
        private void ClearLocationTile()
        {
            this.locationTile = null;
        }
        /// <summary>
        /// A null tile is ignored and the current reference is kept. ResetLocationTile clears
        /// first, so passing null there ends with no tile.
        /// </summary>
        private void SetLocationTile(TileUnit tile)
        {
            if (tile == null)
            {
                return;
            }
            this.locationTile = tile;
            this.locationTile.SetCharacterBase(this);
        }

        /// <summary>
        /// The sorting order grows with the tile's hex z: z = 3 gives 100 + 15 = 115, while having
        /// no tile gives 0.
        /// </summary>
        public void SetViewSortingLayer(TileUnit tileUnit)
        {
            int sortingLayerID = SortingLayer.NameToID(GameSortingLayers.Character);
            int sortingLayerOffset = 0;
            if (tileUnit != null)
            {
                sortingLayerOffset = 100 + (tileUnit.hexPosition.z * 5);
            }
            this.view.SetSortingLayerOrder(sortingLayerID, sortingLayerOffset);
        }
        #endregion

        #region View

        /// <summary>
        /// Sets the view back to SetDirect(false), the facing that is not right.
        /// </summary>
        public void ResumeViewDirect()
        {
            this.view.SetDirect(false);
        }
        /// <summary>
        /// Only the horizontal component counts. A move with x approximately 0 keeps the current
        /// facing, and positive x faces right.
        /// </summary>
        public void SetViewDirect(Vector3 direct)
        {
            if (Mathf.Approximately(direct.x, 0f))
            {
                return;
            }
            bool isRight = direct.x > 0f;
            this.view.SetDirect(isRight);
        }
        #endregion

        #region Visual
        /// <summary>
        /// Redraws HP, block and the action colour from the stored state.
        /// </summary>
        public void ResetVisual()
        {
            this.ResetVisual(this.isActionDone, this.isDead);
        }
        /// <summary>
        /// Death takes priority over action-done: attDead gives the dead colour whatever attActDone
        /// is.
        /// </summary>
        public void ResetVisual(bool attActDone, bool attDead)
        {
            this.UpdateHpViews(this.hp);
            this.UpdateBlockNum(this.blockValue);

            if (attDead)
            {
                this.view.SetActionColorDead();
            }
            else
            {
                if (attActDone)
                {
                    this.view.SetActionColorDone();
                }
                else
                {
                    this.view.ResumeActionColor();
                }
            }
        }

        /// <summary>
        /// Hides the HP UI at zero or below. Otherwise it scales the bar by currentHp over the
        /// flag-adjusted max, clamped to 0–1: 30 of 40 gives 0.75, and 50 of 40 shows full. When
        /// the max is 0 or less the bar stays full.
        /// </summary>
        public void UpdateHpViews(int currentHp)
        {
            if (currentHp <= 0)
            {
                this.HideHpViews();
                return;
            }
            this.ui.hpBar.gameObject.SetActive(true);

            // This local float hides the hpMax field and holds the flag-adjusted value. Being a
            // float keeps the division below from being integer division.
            float hpMax = this.GetHpMax();
            float percentHp = 1f;
            if (hpMax > 0f)
            {
                percentHp = currentHp / hpMax;
            }
            if (percentHp < 0f) { percentHp = 0f; }
            else if(percentHp > 1f) { percentHp = 1f; }
            this.ui.hpLine.transform.localScale = new Vector3(percentHp, 1f, 1f); ;
            this.ui.hpNum.SetNum(currentHp);
            this.ui.hpNum.SetAnchorRight();
            this.ui.hpNum.Show();
        }
        public void HideHpViews()
        {
            ui.hpBar.gameObject.SetActive(false);
            ui.hpNum.gameObject.SetActive(false);
        }
        /// <summary>
        /// Zeroes the view's offset from the root, but only when the unit has a tile.
        /// </summary>
        public void ResetViewPostion()
        {
            if (this.locationTile == null)
            {
                return;
            }
            this.view.transform.localPosition = Vector3.zero;
        }
        #endregion

        #region Hp

        /// <summary>
        /// Adds one Stun flag and reports whether the flag container accepted it, judged from the
        /// count AddNewFlag returns.
        /// </summary>
        public bool TryAddStunFlag()
        {
            CharacterFlagData data = CharacterFlagDataLinker.instance.GetData(CharacterFlagTypeInGame.Stun);
            int cnt = this.usingCharaFlags.AddNewFlag(data, 1);
            return this.usingCharaFlags.IsSuccessAddNewFlag(cnt);
        }

        /// <summary>
        /// 回血，回滿則不會再回血了。
        /// </summary>
        /// <param name="value"></param>
        /// <param name="canResurrect">能不能復活?</param>
        /// <returns>回血量</returns>
        public int AddHp(int value, bool canResurrect = false)
        {
            // Negative amounts add nothing and return 0. So does a dead unit when resurrection is
            // not allowed.
            if (value < 0)
            {
                Debug.LogWarning("[CharacterBase] AddHp value < 0: " + value);
                return 0;
            }

            bool isNotEnoughHp = !canResurrect && this.isDead;
            if (isNotEnoughHp)
            {
                Debug.LogWarning("[CharacterBase] AddHp but is dead: " + value);
                return 0;
            }
            // The MultiplyAddHp flag scales healing before it is applied. For example, 7 × 2 gives
            // 14, while 5 × 0.5 = 2.5 rounds to 2 under Mathf.RoundToInt's round-half-to-even.
            float mulitplyeValueOfFlagInfo = this.usingCharaFlags.GetMulitplyeValueOfFlagInfo(CharacterFlagType.MultiplyAddHp);
            if (mulitplyeValueOfFlagInfo != 1f)
            {
                value = Mathf.RoundToInt(value * mulitplyeValueOfFlagInfo);
                Debug.LogFormat("[CharacterBase] AddHp x [{0}] = [{1}]", mulitplyeValueOfFlagInfo, value);
            }

            // hp is clamped to the flag-adjusted max. The value returned is the scaled request,
            // not the gain: healing 10 at 35/40 returns 10 while hp rises by 5.
            this.hp += value;
            int hpMax = this.GetHpMax();
            if (hp > hpMax)
            {
                hp = hpMax;
            }

            // Resurrection needs the unit still to have a tile that is empty or already points at
            // it. Otherwise hp goes back to 0 and the call returns 0.
            if (canResurrect && this.isDead && hp > 0)
            {
                // recheck tile, 防止回血時tile被占導致未來的character不能清除
                if (this.locationTile == null || (this.locationTile.charaBase != null && this.locationTile.charaBase != this))
                {
                    Debug.LogWarning("Resurrect fail, 不應該發生，本來要回血復活，但tile被占，不能復活: "
                        + (this.locationTile != null ? this.locationTile.charaBase.name : "null"));
                    this.hp = 0;
                    return 0;
                }

                Debug.Log("Resurrect success");
                // Takes the tile back and removes itself as the tile's dead body before clearing
                // isDead, so isActive turns true again.
                this.locationTile.SetCharacterBase(this);
                if (this.locationTile.deadBody == this)
                {
                    this.locationTile.deadBody = null;
                }
                isDead = false;
            }
            return value;
        }

        /// <summary>
        /// Subtracts and floors at 0. The global isAlwaysLeft1Hp switch then keeps at least 1 hp.
        /// Returns whether hp reached 0 and leaves isDead alone: hp 5 minus 8 gives 0 and true, or
        /// 1 and false with the switch on.
        /// </summary>
        private bool SubHp(int value)
        {
            this.hp -= value;
            if (this.hp < 0)
            {
                this.hp = 0;
            }

            if (MainController.instance.isAlwaysLeft1Hp)
            {
                if (this.hp <= 0)
                {
                    this.hp = 1;
                }
            }
            return this.hp <= 0;
        }

        /// <summary>
        /// Rounds the flag-adjusted max times percent: max 50 at 0.3 gives 15.
        /// </summary>
        public int GetValueByHpMaxPercent(float percent)
        {
            return Mathf.RoundToInt(GetHpMax() * percent);
        }
        public int AddHpByMaxPercent(float percent)
        {
            if (percent < 0f)
            {
                Debug.LogWarning("[CharacterBase] AddHpByMaxPercent percent < 0: " + percent);
                return 0;
            }
            int value = this.GetValueByHpMaxPercent(percent);
            value = this.AddHp(value);
            return value;
        }

        /// <summary>
        /// Lowers hp through SubHp without marking death. It returns the computed amount even when
        /// hp hit the floor first, so callers must check hp themselves.
        /// </summary>
        public int SubHpByMaxPercent(float percent)
        {
            if (percent < 0f)
            {
                Debug.LogWarning("[CharacterBase] SubHpByMaxPercent percent < 0: " + percent);
                return 0;
            }
            int value = this.GetValueByHpMaxPercent(percent);
            this.SubHp(value);
            return value;
        }
        /// <summary>
        /// Uses current hp rather than the max: hp 30 at 0.5 gives 15.
        /// </summary>
        public int GetValueByHpCurrentPercent(float percent)
        {
            return Mathf.RoundToInt(this.hp * percent);
        }
        public int AddHpByCurrentPercent(float percent)
        {
            if (percent < 0f)
            {
                Debug.LogWarning("[CharacterBase] AddHpByCurrentPercent percent < 0: " + percent);
                return 0;
            }
            int value = this.GetValueByHpCurrentPercent(percent);
            value = this.AddHp(value);
            return value;
        }
        public int SubHpByCurrentPercent(float percent)
        {
            if (percent < 0f)
            {
                Debug.LogWarning("[CharacterBase] SubHpByCurrentPercent percent < 0: " + percent);
                return 0;
            }
            int value = this.GetValueByHpCurrentPercent(percent);
            this.SubHp(value);
            return value;
        }
        /// <summary>
        /// Plain setter: no clamp to the max and no death or resurrection handling.
        /// </summary>
        public void SetHp(int value)
        {
            hp = value;
        }
        /// <summary>
        /// Uses the flag-adjusted max. A max of 0 or less returns 0 instead of dividing.
        /// </summary>
        public float GetHpPercent()
        {
            int hpMax = this.GetHpMax();
            if (hpMax <= 0)
            {
                return 0f;
            }
            return (float)this.hp / (float)hpMax;
        }
        /// <summary>
        /// The missing share of the flag-adjusted max: 30 of 40 gives 0.25.
        /// </summary>
        public float GetLostHpPercent()
        {
            int hpMax = this.GetHpMax();
            if (hpMax <= 0)
            {
                return 0f;
            }
            return (float)(hpMax - this.hp) / (float)hpMax;
        }
        /// <summary> 檢查是否有增減上下限，如果hp 加加減減比較麻煩，這邊忽略 </summary>
        public void ResetHpValueForUpdateCharacterFlags()
        {
            // Clamps hp into 0..current max after flags change. It does not touch isDead.
            int hpMax = this.GetHpMax();
            if (this.hp > hpMax)
            {
                this.hp = hpMax;
            }
            if (this.hp < 0)
            {
                this.hp = 0;
            }
        }

        /// <summary>
        /// 取得 hpMax
        /// </summary>
        /// <returns></returns>
        public int GetHpMax()
        {
            // Before Init creates the flag container, only the base value is available.
            if (this.usingCharaFlags == null)
            {
                return this.hpMax;
            }
            int addHpMax = this.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.AddHpLimit);
            int subHpMax = this.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.SubHpLimit);
            // There is no lower bound: base 20 plus 5 minus 30 gives -5, which GetHpPercent and
            // GetLostHpPercent treat as having no max.
            return (this.hpMax + addHpMax) - subHpMax;
        }
        /// <summary> 存檔用的，不考慮上下限 buff 等影響 </summary>
        /// <returns></returns>
        public int GetHpMaxForSave()
        {
            return this.hpMax;
        }
        public void SetHpMax(int value)
        {
            this.hpMax = value;
        }
        /// <summary>
        /// Non-positive values are ignored, and hp is not raised along with the max.
        /// </summary>
        public void AddHpMax(int value)
        {
            if (value <= 0)
            {
                return;
            }
            this.hpMax += value;
        }
        /// <summary>
        /// The base max never drops below 1, and hp is trimmed to the new base max rather than the
        /// flag-adjusted one. Base 10 with hp 9, minus 15, gives base 1 and hp 1.
        /// </summary>
        public void SubHpMax(int value)
        {
            if (value <= 0)
            {
                return;
            }
            this.hpMax -= value;
            if (this.hpMax <= 0)
            {
                this.hpMax = 1;
            }
            if (this.hp > this.hpMax)
            {
                this.hp = this.hpMax;
            }
        }
        #endregion

        #region Attack

        /// <summary>
        /// 被攻擊，true is dead，攻擊傷害無視任何防禦，最後可能會剩1滴血。
        /// </summary>
        /// <param name="attackPower"></param>
        /// <param name="isLeft1Hp">有可能會剩 1滴血，某些角色有這種技能</param>
        public bool TrueAttack(int attackPower, bool isLeft1Hp = false)
        {
            // Units already at 0 hp and non-positive power return false without changing anything.
            if (this.hp <= 0)
            {
                return false;
            }
            if (attackPower <= 0)
            {
                return false;
            }
            // With isLeft1Hp, a killing blow leaves 1 hp instead of setting isDead. Either way the
            // full attackPower is added to underTrueDamage, even when hp was smaller.
            if (this.SubHp(attackPower))
            {
                if (isLeft1Hp)
                {
                    this.hp = 1;
                }
                else
                {
                    this.isDead = true;
                }
            }
            this.underTrueDamage += attackPower;
            this.underTrueDamageCnt++;
            return this.isDead;
        }

        /// <summary>
        /// Kills without going through SubHp or the counters and without touching the tile.
        /// Detaching from the tile is done by SetDead.
        /// </summary>
        public void SetSelfBomb()
        {
            this.hp = 0;
            this.isDead = true;
        }
        /// <summary>
        /// 被攻擊，true is dead
        /// </summary>
        /// <param name="underAttackInfo"></param>
        public bool UnderAttack(CharacterUnderAttackInfo underAttackInfo, Sequence seq)
        {
            // 已死亡
            if (this.hp <= 0)
            {
                // Records that the target was already dead. No counter changes and the AI is not
                // notified.
                underAttackInfo.isAlreadyDead = true;
                return false;
            }

            int attPower = underAttackInfo.attPower;
            int defPower = this.blockValue;

            // Unless the attack pierces, block takes the hit: block drops by the full attack, and
            // only the excess over the old block goes through. Attack 7 on block 5 gives block -2,
            // then 0, and 2 damage. Attack 3 on block 5 leaves block 2 and 0 damage.
            if (attPower > 0
                && this.blockValue > 0
                && underAttackInfo.IsPierceAttack() == false)
            {
                int tempDefPower = underAttackInfo.attPower;
                this.blockValue -= tempDefPower;

                attPower = tempDefPower - defPower;
                if (attPower < 0)
                {
                    attPower = 0;
                }

                // Breaking block always counts for enemies and also tries to stun them. For other
                // units it counts only when damage got through as well, so attack 5 on a hero's
                // block 5 empties the block without a break.
                if (this.blockValue <= 0)
                {
                    if (IsEnemy())
                    {
                        underAttackInfo.isBeBrokenBlock = true;
                        if (this.TryAddStunFlag())
                        {
                            underAttackInfo.isAddStunOfBeBrokenBlock = true;
                        }
                    }
                    else
                    {
                        if (attPower > 0)
                        {
                            underAttackInfo.isBeBrokenBlock = true;
                        }
                    }
                    this.blockValue = 0;
                }
                underAttackInfo.hasDefendDmg = true;
            }

            // lostBlock is the block this hit removed: 5 going to 0 gives 5. Piercing and
            // zero-power hits give 0, but they still count in underAttackCnt.
            underAttackInfo.SetSuccessHit();
            underAttackInfo.underDamage = attPower;
            underAttackInfo.lostBlock = defPower - this.blockValue;
            this.underAttackCnt++;
            if (attPower > 0)
            {
                this.underDamage += attPower;
                this.underDamageCnt++;
            }


            // isDead is only ever set here, never cleared. With isAlwaysLeft1Hp on, SubHp keeps 1
            // hp and the unit survives.
            if (this.SubHp(attPower))
            {
                this.isDead = true;
            }

            // The AI sees the filled-in info after hp and isDead are updated, and receives the
            // sequence the hit is played on.
            if (this.aiBehaviour != null)
            {
                this.aiBehaviour.OnUnderAttack(underAttackInfo, seq);
            }
            return this.isDead;
        }
        #endregion

        #region Dead

        /// <summary>
        /// Either leaves a body on the tile or marks the unit for destroy, then unregisters from
        /// the tile if it still occupies it and empties its own struggling list. Partners' lists
        /// are not touched here. locationTile itself is kept, which is what AddHp's resurrection
        /// checks.
        /// </summary>
        public void SetDead(bool isForceSetNoDeadBody = false)
        {
            this.isDead = true;
            
            if (this.isNoDeadBody || isForceSetNoDeadBody)
            {
                this.SetPrepareDestroy();
            }
            else
            {
                this.SetDeadBodyToLocationTile();
            }
            this.SetLocationTileClear();
            this.ClearStrugglingStatus();
        }
        /// <summary>
        /// 5 class raid - second round start
        /// will call this
        /// </summary>
        public void SetIsDeadFlag()
        {
            this.isDead = true;
        }
        /// <summary>
        /// A tile keeps one body: a body already there is marked for destroy and deactivated before
        /// this unit replaces it.
        /// </summary>
        private void SetDeadBodyToLocationTile()
        {
            if (this.locationTile == null)
            {
                return;
            }
            if (this.locationTile.deadBody != null)
            {
                this.locationTile.deadBody.SetPrepareDestroy();
                this.locationTile.deadBody.DisableActive();
            }
            this.locationTile.deadBody = this;

        }
        public void SetPrepareDestroy()
        {
            this.isPrepareDestroy = true;
        }

        // old animation event for dead
        public void SetDeadVisual()
        {
            // Moves the view to the dead sorting layer at order 0 and hides the outline and every
            // overlay: HP, block, attack, flags and the prepare symbol.
            this.view.HideOutline();
            this.view.SetActionColorDead();
            int sortingLayerID = SortingLayer.NameToID(GameSortingLayers.CharacterDead);
            this.view.SetSortingLayerOrder(sortingLayerID, 0);
            this.HideHpViews();
            this.HideBlockNum();
            this.HideAttackNum();
            this.HideAllCharaFlags();
            this.HideCharaUIPrepareSymbolIcon();
        }
        #endregion

        #region CharaUI

        /// <summary>
        /// A negative number hides the whole attack display, while 0 is still shown. The icon index
        /// follows the method type (Range 1, Charge 2, Melee and anything else 0). The protect
        /// image is placed at that icon's position when a transform comes back. The count badge
        /// appears only for more than one attack.
        /// </summary>
        public void ShowAttackNum(int num, AIActionMethodType amType, 
            AIActionStopType stopType, int attackCount = 1)
        {
            if (num < 0)
            {
                this.HideAttackNum();
                return;
            }
            this.ui.attNum.SetNum(num);
            this.ui.attNum.SetAnchorCenter();
            this.ui.attNum.Show();
            this.ui.HideAttNumProtectImg();
            Transform symbolTrans = null;
            switch (amType)
            {
                case AIActionMethodType.Range:
                    symbolTrans = this.ui.attNum.ShowSymbolIcon(1);
                    break;
                case AIActionMethodType.Charge:
                    symbolTrans = this.ui.attNum.ShowSymbolIcon(2);
                    break;
                case AIActionMethodType.Melee:
                default:
                    symbolTrans = this.ui.attNum.ShowSymbolIcon(0);
                    break;
            }
            
            if (symbolTrans != null)
            {
                Vector3 pos = symbolTrans.position;
                this.ui.ShowAttNumProtectImg(pos, stopType);
            }

            if (attackCount > 1)
            {
                this.ui.attCnt.SetNum(attackCount);
                this.ui.attCnt.SetAnchorLeft();
                this.ui.attCnt.Show();
                this.ui.attCnt.ShowSymbolIcon(0);
            }
            else
            {
                this.ui.attCnt.Hide();
            }
        }
        /// <summary>
        /// Hides the number, its icons and the count badge together.
        /// </summary>
        public void HideAttackNum()
        {
            this.ui.attNum.Hide();
            this.ui.attNum.HideSymbolIcons();
            this.ui.attCnt.Hide();
        }
        /// <summary>
        /// Shows the sprite and its protect image for the given stop type.
        /// HideCharaUIPrepareSymbolIcon undoes both.
        /// </summary>
        public void ShowCharaUIPrepareSymbolIcon(Sprite sprite, AIActionStopType stopType)
        {
            this.ui.ShowPrepareSymbol(sprite);
            this.ui.ShowPrepareSymbolProtectImg(stopType);
        }
        public void HideCharaUIPrepareSymbolIcon()
        {
            this.ui.HidePrepareSymbol();
            this.ui.HidePrepareSymbolProtectImg();
        }
        public void HideCharaUIProtectImg()
        {
            this.ui.HidePrepareSymbolProtectImg();
        }
        #endregion

        #region Block
        /// <summary>
        /// Init does not reset this. It goes down through ClearBlockValue and through UnderAttack,
        /// which sets it to 0 when the block breaks.
        /// </summary>
        public int blockValue { get; private set; }
        /// <summary>
        /// Returns the block that was removed.
        /// </summary>
        public int ClearBlockValue()
        {
            var temp = this.blockValue;
            this.blockValue = 0;
            return temp;
        }
        /// <summary>
        /// Adds without a sign check and returns the input, not the new total.
        /// </summary>
        public int AddBlockValue(int blockPower)
        {
            this.blockValue += blockPower; ;
            return blockPower;
        }

        public void UpdateBlockNum()
        {
            this.UpdateBlockNum(this.blockValue);
        }
        /// <summary>
        /// Zero or negative block hides the number and icon.
        /// </summary>
        public void UpdateBlockNum(int num)
        {
            if (num <= 0)
            {
                this.HideBlockNum();
                return;
            }
            this.ui.defNum.SetNum(num);
            this.ui.defNum.SetAnchorRight();
            this.ui.defNum.Show();
            this.ui.defNum.ShowSymbolIcon(0);
        }
        public void HideBlockNum()
        {
            this.ui.defNum.Hide();
            this.ui.defNum.HideSymbolIcons();
        }
        #endregion

        #region Status

        /// <summary>
        /// 無法移動，所以 AI 不會出 move map，若這是英雄，英雄無法移動。
        /// </summary>
        /// <returns></returns>
        public bool IsFreezeMove()
        {
            return this.usingCharaFlags.HasFlag(CharacterFlagType.FreezeMove);
        }
        public bool IsStruggling()
        {
            // Struggling means at least one partner is listed. The Struggling flag is managed
            // separately by AddStrugglingCharaFlag and RemoveStrugglingCharaFlag.
            return this.strugglingTargets.Count != 0;
        }
        public void ClearStrugglingStatus()
        {
            this.strugglingTargets.Clear();
        }

        /// <summary>
        /// Adds only on this side, does not check for duplicates and does not add the flag.
        /// </summary>
        public void AddStrugglingTarget(CharacterBase target)
        {
            this.strugglingTargets.Add(target);
        }
        /// <summary>
        /// Removes one occurrence. When the target is absent it logs an error and returns false.
        /// </summary>
        private bool RemoveStrugglingTarget(CharacterBase target)
        {
            if (this.strugglingTargets.Contains(target) == false)
            {
                Debug.LogError("[CharacterBase] RemoveStrugglingTarget Fail: " + gameObject.name);
                return false;
            }
            this.strugglingTargets.Remove(target);
            return true;
        }
        /// <summary>
        /// Removes this unit from each partner's list, and partners left with no partner lose the
        /// Struggling flag; then it clears its own list and flag. Returns the partners followed by
        /// this unit: partners A and B give [A, B, this].
        /// </summary>
        public List<CharacterBase> RemoveStrugglingOfStrugglingTargets()
        {
            List<CharacterBase> chgCharList = new List<CharacterBase>();
            for (int i = 0; i < this.strugglingTargets.Count; i++)
            {
                CharacterBase chara = this.strugglingTargets[i];
                if (chara == null)
                {
                    continue;
                }
                chara.RemoveStrugglingTarget(this);
                if (chara.IsStruggling() == false)
                {
                    chara.RemoveStrugglingCharaFlag();
                }
                chgCharList.Add(this.strugglingTargets[i]);
            }
            this.strugglingTargets.Clear();
            this.RemoveStrugglingCharaFlag();

            chgCharList.Add(this);
            return chgCharList;
        }
        /// <summary>
        /// Recycles the AI's struggling symbol only once this unit has no partner left.
        /// </summary>
        public void CheckRecycleStrugglingSymbols()
        {
            if (this.aiBehaviour == null)
            {
                return;
            }
            if (this.IsStruggling())
            {
                return;
            }
            this.aiBehaviour.RecycleStrugglingSymbol();
        }
        /// <summary>
        /// If any partner that has a tile is no longer on a neighbouring tile, every struggling
        /// link of this unit is dropped, not just that one. The affected units are appended to
        /// updateChars, which is created when null. Partners without a tile are not checked.
        /// </summary>
        public void ValidateStrugglingTargets(ref List<CharacterBase> updateChars)
        {
            if (this.locationTile == null)
            {
                return;
            }
            bool isNeedRemove = false;
            for (int i = 0; i < this.strugglingTargets.Count; i++)
            {
                CharacterBase chara = this.strugglingTargets[i];
                if (chara == null)
                {
                    continue;
                }
                TileUnit tile = chara.locationTile;
                if (tile == null)
                {
                    continue;
                }
                if (tile.IsNeighborTile(this.locationTile) == false)
                {
                    Debug.LogWarning("ValidateStrugglingTargets execute: " + chara.name);
                    isNeedRemove = true;
                    break;
                }
            }
            if (isNeedRemove)
            {
                var removeList = this.RemoveStrugglingOfStrugglingTargets();
                if (updateChars == null)
                {
                    updateChars = new List<CharacterBase>();
                }
                updateChars.AddRange(removeList);
            }
        }
        #endregion

        #region Outline
        /// <summary>
        /// 設定 Outline 顏色
        /// </summary>
        public void InitOutlineColor()
        {
            // Enemy, then item, otherwise white (heroes and any other tag).
            if (IsEnemy())
            {
                this.view.SetOutlineColor(GameColorData.instance.COLOR_CHARA_ENEMY);
            }
            else if (IsItem())
            {
                this.view.SetOutlineColor(GameColorData.instance.COLOR_CHARA_ITEM);
            }
            else
            {
                this.view.SetOutlineColor(Color.white);
            }
        }
        public void ShowOutline()
        {
            this.view.ShowOutline();
        }
        /// <summary>
        /// Resuming means hiding the outline.
        /// </summary>
        public void ResumeOutline()
        {
            this.view.HideOutline();
        }
        #endregion Outline

        #region Flags

        /// <summary>
        /// Hides every flag icon and number, so UpdateFlagViews can refill the slots from 0.
        /// </summary>
        public void HideAllCharaFlags()
        {
            foreach (SpriteRenderer flag in this.ui.charaFlagViews)
            {
                flag.enabled = false;
            }
            foreach (SpriteNumber num in this.ui.charaFlagNums)
            {
                num.Hide();
            }
        }
        /// <summary>
        /// Fills the UI slots in the flag container's order and returns as soon as either array
        /// runs out. A dead unit keeps everything hidden. A slot is used only by a flag that is
        /// actually shown, so skipped flags leave no gaps.
        /// </summary>
        public void UpdateFlagViews()
        {
            this.HideAllCharaFlags();
            if (this.isDead)
            {
                Debug.Log("UpdateFlagViews, but is dead: " + name);
                return;
            }
            int viewIndex = 0;
            // This local hides the field of the same name and holds the ordered flag list.
            IReadOnlyList<CharacterFlagInfo> usingCharaFlags = this.usingCharaFlags.GetFlagInfosByOrder();
            foreach (CharacterFlagInfo flagInfo in usingCharaFlags)
            {
                if (flagInfo == null)
                {
                    continue;
                }
                if (flagInfo.data.sprite == null)
                {
                    continue;
                }

                if (viewIndex >= this.ui.charaFlagViews.Length)
                {
                    // use all view
                    return;
                }
                if (viewIndex >= this.ui.charaFlagNums.Length)
                {
                    return;
                }

                bool canShowAmount = false;
                bool canShowStack = false;
                // Visibility values not listed fall through with both number switches off, so the
                // icon shows without a number. InActiveShow behaves the same way once the flag is
                // active.
                switch (flagInfo.data.visibleOnCharacterUI)
                {
                    case CharacterFlagVisibleOnCharacterUI.AlwaysHide:
                        // always hide
                        continue;
                    case CharacterFlagVisibleOnCharacterUI.AlwaysShow:
                        canShowAmount = true;
                        break;
                    case CharacterFlagVisibleOnCharacterUI.HasAmountShow:
                        if (flagInfo.amount <= 0)
                        {
                            continue;
                        }
                        canShowAmount = true;
                        break;
                    case CharacterFlagVisibleOnCharacterUI.InActiveShow:
                        if (flagInfo.isActive == false)
                        {
                            continue;
                        }
                        break;
                    case CharacterFlagVisibleOnCharacterUI.HasStackShow:
                        if (flagInfo.stack <= 0)
                        {
                            continue;
                        }
                        canShowStack = true;
                        break;
                }

                SpriteRenderer view = this.ui.charaFlagViews[viewIndex];
                view.enabled = true;
                view.sprite = flagInfo.data.sprite;

                // Amounts appear in white only above 1, so a single amount shows just the icon.
                // Stacks appear in green from 1 up.
                if (canShowAmount)
                {
                    if (flagInfo.amount > 1)
                    {
                        SpriteNumber viewNumber = this.ui.charaFlagNums[viewIndex];
                        viewNumber.SetNum(flagInfo.amount);
                        viewNumber.SetColor(Color.white);
                        viewNumber.Show();
                    }
                }
                else if (canShowStack)
                {
                    if (flagInfo.stack >= 1)
                    {
                        SpriteNumber viewNumber = this.ui.charaFlagNums[viewIndex];
                        viewNumber.SetNum(flagInfo.stack);
                        viewNumber.SetColor(Color.green);
                        viewNumber.Show();
                    }
                }
                // index to next
                viewIndex++;
            }
        }

        /// <summary>
        /// Adds each entry that has data and a positive amount. The result of AddNewFlag is
        /// ignored, so a rejected add passes silently. UpdateCharacterFlagByKeepCharaFlagInfos
        /// below follows the same rules.
        /// </summary>
        public void UpdateCharacterFlagByTrinkets(List<AddableCharacterFlagData> trinkets)
        {
            foreach (AddableCharacterFlagData chgFlag in trinkets)
            {
                CharacterFlagData data = chgFlag.flagData;
                int cnt = chgFlag.amount;
                if (data == null)
                {
                    continue;
                }
                if (cnt <= 0)
                {
                    continue;
                }
                this.usingCharaFlags.AddNewFlag(data, cnt);
            }
        }
        public void UpdateCharacterFlagByKeepCharaFlagInfos(List<AddableCharacterFlagData> keepFlagInfos)
        {
            foreach (AddableCharacterFlagData chgFlag in keepFlagInfos)
            {
                CharacterFlagData data = chgFlag.flagData;
                
                int cnt = chgFlag.amount;
                if (data == null)
                {
                    continue;
                }
                if (cnt <= 0)
                {
                    continue;
                }
                this.usingCharaFlags.AddNewFlag(data, cnt);
            }
        }
        /// <summary>
        /// Adds one Struggling flag per call. It returns the flag data, not whether the flag was
        /// accepted.
        /// </summary>
        public CharacterFlagData AddStrugglingCharaFlag()
        {
            CharacterFlagData data = CharacterFlagDataLinker.instance.GetData(CharacterFlagTypeInGame.Struggling);
            this.usingCharaFlags.AddNewFlag(data, 1);
            return data;
        }
        public void RemoveStrugglingCharaFlag()
        {
            this.usingCharaFlags.RemoveFlag(CharacterFlagType.Struggling);
        }
        /// <summary>
        /// Removes every tile-sourced flag, re-adds the current tile's status flag, and reports the
        /// differences through symbolInfos. A new flag gets a tile-coloured entry, a flag removed
        /// and re-added shows nothing, and each flag still in the removed list gets a -1 entry.
        /// Moving from a tile granting X to one granting Y yields an entry for Y and a -1 for X;
        /// staying on X yields none.
        /// </summary>
        public bool UpdateCharacterFlagsByLocationTile(ref ShowSymbolTextInfos symbolInfos)
        {
            if (this.locationTile == null)
            {
                return false;
            }
            bool hasChange = false;
            List<CharacterFlagData> removedFlags = this.usingCharaFlags.RemoveFlagsByTile();
            
            if (locationTile.tileStatus != null)
            {
                CharacterFlagData flagData = locationTile.tileStatus.data;
                int addCnt = 1;
                if (DoUpdateCharacterFlagsByLocationTile(ref removedFlags, ref symbolInfos, flagData, addCnt))
                {
                    hasChange = true;
                }
            }
            
            foreach (CharacterFlagData cleanFlags in removedFlags)
            {
                symbolInfos.AddInfo(this, cleanFlags, -1, false);
                hasChange = true;
            }
            return hasChange;
        }
        
        /// <summary>
        /// Returns true only for a newly added flag. A rejected add returns false and leaves
        /// removedFlags as it is, so an old flag that failed to come back is still reported as
        /// removed.
        /// </summary>
        private bool DoUpdateCharacterFlagsByLocationTile(ref List<CharacterFlagData> removedFlags, 
            ref ShowSymbolTextInfos symbolInfos, CharacterFlagData flagData, int addCnt)
        {
            int lastCnt = this.usingCharaFlags.AddNewFlag(flagData, addCnt);
            if (this.usingCharaFlags.IsSuccessAddNewFlag(lastCnt) == false)
            {
                return false;
            }

            if (removedFlags.Contains(flagData))
            {
                removedFlags.Remove(flagData);
            }
            else
            {
                // is new add
                symbolInfos.AddInfo(this, flagData, lastCnt, false)
                    .SetCustomColor(GameColorData.instance.SYMBOL_TILE);
                return true;
            }
            return false;
        }
        #endregion

        #region Dust Effect
        public void PlayRunDustEffect()
        {
            if (this.dustEffCtrl == null)
            {
                return;
            }
            this.dustEffCtrl.PlayRunDustEffect();
        }
        public void StopRunDustEffect()
        {
            if (this.dustEffCtrl == null)
            {
                return;
            }
            this.dustEffCtrl.StopRunDustEffect();
        }
        #endregion

        #region Sybole Sub or Add Mgr

        public void ClearUsingSymbolCount()
        {
            this.usingAddSymbolCnt = 0;
            this.usingSubymbolCnt = 0;
        }
        /// <summary>
        /// Returns the count before incrementing, so successive callers get 0, 1, 2. The matching
        /// OnSub call decrements it but never below 0. The sub-symbol pair below works the same
        /// way.
        /// </summary>
        public int AddAndGetAddSymbolCnt()
        {
            var temp = this.usingAddSymbolCnt;
            this.usingAddSymbolCnt++;
            return temp;
        }
        public void OnSubUsingAddSymbolCnt()
        {
            this.usingAddSymbolCnt--;
            if (this.usingAddSymbolCnt <= 0)
            {
                this.usingAddSymbolCnt = 0;
            }
        }
        public int AddAndGetSubSymbolCnt()
        {
            var temp = this.usingSubymbolCnt;
            this.usingSubymbolCnt++;
            return temp;
        }
        public void OnSubUsingSubSymbolCnt()
        {
            this.usingSubymbolCnt--;
            if (this.usingSubymbolCnt <= 0)
            {
                this.usingSubymbolCnt = 0;
            }
        }
        #endregion
        /// <summary>
        /// Falls back to the view's position when the view has no shadow renderer.
        /// </summary>
        public Vector3 GetShadowPos()
        {
            if (view.shadowRender == null)
            {
                return view.transform.position;   
            }
            else
            {
                return view.shadowRender.transform.position;
            }
        }
        public void ShowShadow()
        {
            if (view.shadowRender == null)
            {
                return;
            }
            this.view.shadowRender.enabled = true;
        }
        public void HideShadow()
        {
            if (view.shadowRender == null)
            {
                return;
            }
            this.view.shadowRender.enabled = false;
        }
        /// <summary>
        /// A unit without a tile reports 0 neighbours.
        /// </summary>
        public int GetCharacterCountOfNeighbors()
        {
            if (locationTile == null)
            {
                return 0;
            }
            return locationTile.GetCharacterCountOfNeighbors();
        }
        /// <summary>
        /// One world unit above the view's position.
        /// </summary>
        public Vector3 GetMurmurPos(){
            Vector3 pos = this.view.transform.position;
            pos.y++;
            return pos;
        }
    }
}
