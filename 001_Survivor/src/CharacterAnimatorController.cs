/*
 * Drives three Unity Animators, one for the body and one per hand, from a few stored fields: the
 * visual state, the equipment shown in each hand and the hand that acts. Setters and Play methods
 * only record values; UpdateAllAnimatorVisual then swaps each hand's override controller, writes
 * the state bools, hides the hands for some states, and sets the action-hand and single-weapon
 * floats. An isAttacking latch set by the attack calls blocks every unforced update until
 * FinishAttack, ResetAnimation or PlayIdleEditor clears it. The serializable linker list maps an
 * equipment type's enum name to the override controller used for a hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace Survivor{
    // 캐릭터의 행동과 관련된 애니메이션의 관리자
    public class CharacterBaseAnimatorController : MonoBehaviour, ICharacterAnimator
    {
        [Header("Component")]
        [SerializeField] private Animator bodyAnim;
        [SerializeField] private Animator leftHandAnim;
        [SerializeField] private Animator rightHandAnim;
        
        /// <summary>
        /// GetAnimController looks entries up by enum name, and when two entries share a key the
        /// earlier one wins.
        /// </summary>
        [Header("Data")]
        [SerializeField] public List<CharaEquipAnimatorLinker> equipAnimatorLinkers = new List<CharaEquipAnimatorLinker>();

        [Header("Component")]
        [SerializeField] private SpriteRenderer leftHandRenderer;
        [SerializeField] private SpriteRenderer rightHandRenderer;
        
        /// <summary>
        /// These strings are the parameter names written into the animators, so they have to match
        /// the names defined in the body and hand controllers for the writes to take effect.
        /// </summary>
        private readonly string ANIKEY_READY = "Ready";
        private readonly string ANIKEY_ATTACK = "Attack";
        private readonly string ANIKEY_HURT = "Hurt";
        private readonly string ANIKEY_DEAD = "Dead";
        private readonly string ANIKEY_CHARGE = "Charge";
        private readonly string ANIKEY_HOLDHAND = "HoldHand";    // 손 방향 설정: 왼손(-1), 오른손(1)
        private readonly string ANIKEY_SINGLE = "isSingle";    // 한손무기: (1.0), 양손무기: (0.0)
        private readonly string ANIKEY_ACTION = "ActionHand";    // 행동하는 손: 왼손(-1), 오른손(1)


        [Header("Parameter")]
        private CharacterEquipmentVisualType usingLeftEquip = CharacterEquipmentVisualType.Empty;
        private CharacterEquipmentVisualType usingRightEquip = CharacterEquipmentVisualType.Empty;

        private bool isSingle = false;    // 한손무기: (1.0), 양손무기: (0.0)
        /// <summary>
        /// Can be rewritten from Attack to Ready inside UpdateAnimatorCharacterState when the
        /// acting hand holds a crossbow, so reading it after an update may not return the value
        /// that was set.
        /// </summary>
        private CharacterAnimationVisualState currentState = CharacterAnimationVisualState.Idle;
        private CharacterAnimationActionHand currentActionHand = CharacterAnimationActionHand.Left;

        /// <summary>
        /// Set only by the two PlayAttack overloads.
        /// </summary>
        private bool isAttacking = false;    // 공격중엔, 상태 업뎃을 방지한다.

        public void Validate(){
        }
        /// <summary>
        /// Clears the latch so later unforced updates run again, and forces this one so Idle is
        /// written at once.
        /// </summary>
        public void ResetAnimation(){
            this.isAttacking = false;
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
            this.UpdateAllAnimatorVisual(true);
        }
        public void SetCharacterAnimationStatue(CharacterAnimationVisualState state){
            this.currentState = state;
        }
        /// <summary>
        /// Like the other setters, this only stores values; nothing reaches the animators until
        /// UpdateAllAnimatorVisual runs.
        /// </summary>
        public void SetUsingEquipment(CharacterEquipmentVisualType left, CharacterEquipmentVisualType right){
            this.usingLeftEquip = left;
            this.usingRightEquip = right;
        }
        public void SetUseActionHand(CharacterAnimationActionHand actionHand){
            this.currentActionHand = actionHand;
        }
        /// <summary>
        /// Order matters: the hand controllers are swapped first, as swapping resets an animator's
        /// parameters, then state, action hand and the single-weapon blend are written.
        /// </summary>
        public void UpdateAllAnimatorVisual(bool isForceUpdate = false){
            // Unforced calls during an attack return here without touching any animator, but
            // fields set beforehand stay stored and are applied by the next update that gets
            // through.
            if(!isForceUpdate && isAttacking)return;
            
            this.UpdateAnimatorEquipment();
            this.UpdateAnimatorCharacterState();
            this.UpdateAnimatorActionHand();
            this.UpdateAnimatorEquipmentIsSingle();
        }

        /// <summary>
        /// Crossbow case, traced: with the acting hand Left holding CrossBow and state Attack,
        /// currentState becomes Ready, so the body and both hands first get Ready true and Attack
        /// false; the block at the end then flips only the left hand to Ready false and Attack
        /// true, so that hand plays its attack while the rest shows Ready.
        /// </summary>
        private void UpdateAnimatorCharacterState(){
            bool crossHandCalculated = false;
            if( currentState == CharacterAnimationVisualState.Attack && IsActionHandUsedCrossbow()){
                crossHandCalculated = true;
                // This write stays in the field, so after the attack the stored state is Ready
                // rather than Attack.
                currentState = CharacterAnimationVisualState.Ready;
            }
            
            bool isReady = currentState == CharacterAnimationVisualState.Ready;
            bool isAttack =   currentState == CharacterAnimationVisualState.Attack;
            bool isHurt =   currentState == CharacterAnimationVisualState.Hurt;
            bool isDead =   currentState == CharacterAnimationVisualState.Dead;
            bool isCharge =   currentState == CharacterAnimationVisualState.Charge;

            // 몸체 값 변화
            bodyAnim.SetBool(ANIKEY_READY, isReady);
            bodyAnim.SetBool(ANIKEY_ATTACK, isAttack);
            bodyAnim.SetBool(ANIKEY_HURT, isHurt);
            bodyAnim.SetBool(ANIKEY_DEAD, isDead);
            bodyAnim.SetBool(ANIKEY_CHARGE, isCharge);

            //  특정 상태면 손 안보여주기
            if(isDead || isHurt || isCharge){
                // Both branches set both renderers, so hand visibility follows the latest update.
                leftHandRenderer.enabled = false;
                rightHandRenderer.enabled = false;
            }else{
                leftHandRenderer.enabled = true;
                rightHandRenderer.enabled = true;
            }

            // 라이트/레프트 값 변화
            leftHandAnim.SetBool(ANIKEY_READY, isReady);
            leftHandAnim.SetBool(ANIKEY_ATTACK, isAttack);
            rightHandAnim.SetBool(ANIKEY_READY, isReady);
            rightHandAnim.SetBool(ANIKEY_ATTACK, isAttack);


            // 크로스보우는 자동장전되므로, 직전공격은 start이나 원래 있어야함.
            if(crossHandCalculated){
                // An action-hand value other than Left or Right leaves both hands as written
                // above.
                switch(currentActionHand)
                {
                    case CharacterAnimationActionHand.Left:
                        leftHandAnim.SetBool(ANIKEY_READY, !isReady);
                        leftHandAnim.SetBool(ANIKEY_ATTACK, !isAttack);
                        break;
                    case CharacterAnimationActionHand.Right:
                        rightHandAnim.SetBool(ANIKEY_READY, !isReady);
                        rightHandAnim.SetBool(ANIKEY_ATTACK, !isAttack);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false for an action hand that is neither Left nor Right.
        /// </summary>
        private bool IsActionHandUsedCrossbow(){
            switch(currentActionHand)
            {
                case CharacterAnimationActionHand.Left:
                    return usingLeftEquip == CharacterEquipmentVisualType.CrossBow;
                case CharacterAnimationActionHand.Right:
                    return usingRightEquip == CharacterEquipmentVisualType.CrossBow;
            }
            return false;
        }
        /// <summary>
        /// Both hands receive the same value, -1 for Left and 1 for Right; an unmatched hand value
        /// writes nothing and keeps the previous float.
        /// </summary>
        private void UpdateAnimatorActionHand(){
            switch(currentActionHand)
            {
                case CharacterAnimationActionHand.Left:
                    leftHandAnim.SetFloat(ANIKEY_ACTION, -1f);
                    rightHandAnim.SetFloat(ANIKEY_ACTION, -1f);
                    break;
                case CharacterAnimationActionHand.Right:
                    leftHandAnim.SetFloat(ANIKEY_ACTION, 1f);
                    rightHandAnim.SetFloat(ANIKEY_ACTION, 1f);
                    break;
            }
        }

        /// <summary>
        /// The left hand always gets HoldHand -1 and the right 1; a null result from
        /// GetAnimController is assigned as is.
        /// </summary>
        private void UpdateAnimatorEquipment(){
            leftHandAnim.runtimeAnimatorController = GetAnimController(this.usingLeftEquip);
            rightHandAnim.runtimeAnimatorController = GetAnimController(this.usingRightEquip);
            leftHandAnim.SetFloat(ANIKEY_HOLDHAND, -1f);
            rightHandAnim.SetFloat(ANIKEY_HOLDHAND, 1f);
        }
        private void UpdateAnimatorEquipmentIsSingle(){
            // Example: a non-empty type in the left hand and Empty in the right gives isSingle
            // true and writes 0 to both hands; two non-empty hands give 1.
            this.isSingle = this.usingLeftEquip == CharacterEquipmentVisualType.Empty || this.usingRightEquip == CharacterEquipmentVisualType.Empty;
            
            leftHandAnim.SetFloat(ANIKEY_SINGLE, this.isSingle ? 0f : 1f);
            rightHandAnim.SetFloat(ANIKEY_SINGLE, this.isSingle ? 0f : 1f);
        }
        /// <summary>
        /// Compares each linker's Key with the enum's name, so keys must be spelled exactly as the
        /// enum names; returns null when no entry matches, including for an empty list.
        /// </summary>
        private AnimatorOverrideController GetAnimController(CharacterEquipmentVisualType key){
            foreach(CharaEquipAnimatorLinker linker in equipAnimatorLinkers){
                if (linker.Key == key.ToString()){
                    return linker.Controller;
                }
            }
            return null;
        }
        
        //Action Methods
        public void PlayIdle(){
            // Rebind returns each animator to its default state before the Idle values are
            // written; if an attack is still latched the unforced update below is skipped, leaving
            // the animators rebound but without those writes.
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Idle);
            this.bodyAnim.Rebind();
            this.leftHandAnim.Rebind();
            this.rightHandAnim.Rebind();
            this.UpdateAllAnimatorVisual();
        }
        /// <summary>
        /// Has no effect on the animators during an attack, though the state and hand are still
        /// stored.
        /// </summary>
        public void PlayReady(CharacterAnimationActionHand actionHand){            
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Ready);
            this.SetUseActionHand(actionHand);
            this.UpdateAllAnimatorVisual();
        }
        /// <summary>
        /// Keeps whichever action hand was last stored; the overload below also sets it.
        /// </summary>
        public void PlayAttack(){
            this.isAttacking = true;
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Attack);
            this.UpdateAllAnimatorVisual(true);
        }
        public void PlayAttack(CharacterAnimationActionHand actionHand){
            this.isAttacking = true;
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Attack);
            this.SetUseActionHand(actionHand);
            this.UpdateAllAnimatorVisual(true);
        }
        /// <summary>
        /// Does not change currentState, so unless the crossbow rewrite turned it into Ready or a
        /// later Play call sets another state, this update writes Attack again.
        /// </summary>
        public void FinishAttack(){
            this.isAttacking = false;
            this.UpdateAllAnimatorVisual();
        }
        public void PlayHurt(){            
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Hurt);
            this.UpdateAllAnimatorVisual();
        }
        public void PlayDead(){
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Dead);
            this.UpdateAllAnimatorVisual();
        }
        public void PlayCharge(){
            this.SetCharacterAnimationStatue(CharacterAnimationVisualState.Charge);
            this.UpdateAllAnimatorVisual();
        }
        /// <summary>
        /// Goes through the same unforced update, so it shows nothing while an attack is latched.
        /// </summary>
        public void PlayOverrideAnimation(CharacterAnimationVisualState ani){
            this.SetCharacterAnimationStatue(ani);
            this.UpdateAllAnimatorVisual();
        }

        #region **** 제어용 : 임시 코드 ****
        public bool HasAnimatorControllerIndex(int index){
            return false;
        }
        public bool ChangeAnimatorController(int index){
            return false;
        }
        public void ResumeAnimatorController(){
        }
        #endregion

        #region **** 지원 기능 ****
        /// <summary>
        /// Clears the latch first because PlayIdle's own update is unforced and would otherwise be
        /// skipped after an attack.
        /// </summary>
        private void PlayIdleEditor(){
            this.isAttacking = false;
            this.PlayIdle();
        }
        private void PlayLeftReady(){
            this.PlayReady(CharacterAnimationActionHand.Left);
        }
        private void PlayRightReady(){
            this.PlayReady(CharacterAnimationActionHand.Right);
        }
        private void PlayLeftAttack(){
            this.PlayAttack(CharacterAnimationActionHand.Left);
        }
        private void PlayRightAttack(){
            this.PlayAttack(CharacterAnimationActionHand.Right);
        }
        private void PlayHurtEditor(){
            this.PlayHurt();
        }
        private void PlayDeadEditor(){
            this.PlayDead();
        }
        #endregion

    }

    [Serializable]
    public class CharaEquipAnimatorLinker{
        public AnimatorOverrideController Controller;
        private IEnumerable<string> GetEquipTypeStr() {
            return Enum.GetNames(typeof(CharacterEquipmentVisualType));
        }
        /// <summary>
        /// Defaults to the Empty type's name; GetAnimController matches against this string, not
        /// the enum value.
        /// </summary>
        public string Key = CharacterEquipmentVisualType.Empty.ToString();
    }
    
}
