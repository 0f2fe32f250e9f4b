/*
 * Melee AI for a dummy. When the last hit of an attack deals damage with the MyBase return type,
 * it switches on its invoideFlagData flag and queues a text, an effect and a change to its second
 * animator. At the start of each AI turn it switches the flag off, restores the normal animator,
 * and then moves and prepares a melee attack through the base helpers.
 */
using DG.Tweening;
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIMagicDummyBehaviour : AIGeneralMeleeBehaviour
    {
        [SerializeField] public CharacterFlagData invoideFlagData;
        [SerializeField] public EffectItem invoideEffect;

        readonly int normalAnimatorIndex = 0;
        readonly int invoidAnimatorIndex = 1;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            base.Init(characterBase, outsideNeeded);
            // Hidden until DoInvoide plays it.
            invoideEffect.gameObject.SetActive(false);
        }

        public override void ValidateUnitTest()
        {
            var charAnimAIController = GetComponent<CharacterAIAnimatoerController>();
            if (!charAnimAIController.HasAnimatorControllerIndex(normalAnimatorIndex))
            {
                Debug.LogError("AIMagicDummyBehaviour fail, no swordAnimatorIndex");
            }
            if (!charAnimAIController.HasAnimatorControllerIndex(invoidAnimatorIndex))
            {
                Debug.LogError("AIMagicDummyBehaviour fail, no shieldAnimatorIndex");
            }

            base.ValidateUnitTest();
        }

        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            DoInvoide(underAttInfo, seq);

            base.OnUnderAttack(underAttInfo, seq);
        }
        void DoInvoide(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            // Only a damaging final hit of type MyBase, on a unit that carries the flag, triggers
            // the switch.
            if (underAttInfo==null)
            {
                return;
            }

            if (underAttInfo.underDamage <= 0)
            {
                return;
            }

            if (!underAttInfo.isLastAttack)
            {
                return;
            }

            if(!(underAttInfo.returnDmgType== CharacterUnderAttackInfo.ReturnDmgType.MyBase))
            {
                return;
            }

            var invoideFlagInfo = characterBase.usingCharaFlags.GetFlagInfo(invoideFlagData);
            if (invoideFlagInfo == null)
            {
                return;
            }

            // The flag turns on immediately, while its text, effect and animator change are
            // appended to the hit sequence so they play in step with it.
            invoideFlagInfo.EnableActive();

            seq.AppendCallback(
                delegate ()
                {
                    osn.symbolCtrl.ShowActionTextForAIAction(characterBase,
                        invoideFlagInfo.data.GetKeyword(),
                        invoideFlagInfo.data.sprite);

                    invoideEffect.Play(characterBase.transform.position, Vector3.zero);

                    characterBase.ChangeAnimatorController(invoidAnimatorIndex);
                }
            );
        }
        public override void AddBornWithCharacterFlags(ref ShowSymbolTextInfos symbolInfos)
        {
            // The guard keeps the born flags from being added twice.
            if (isAddBornWithFlag)
            {
                return;
            }
            base.AddBornWithCharacterFlags(ref symbolInfos);

            var invoideFlagInfo = characterBase.usingCharaFlags.GetFlagInfo(invoideFlagData);
            if (invoideFlagInfo == null)
            {
                return;
            }

            // The flag exists from birth but starts inactive.
            invoideFlagInfo.DisableActive();
        }
        protected override Node AIProcess()
        {
            var action = meleeAction.CreateActionMethod();
            var map = new AIActionMap(characterBase, characterBase.locationTile, movePoint, action);

            var invoideFlagInfo = characterBase.usingCharaFlags.GetFlagInfo(invoideFlagData);
            // The switch lasts only until the dummy's next turn, when it is undone here before the
            // move is chosen.
            if (invoideFlagInfo != null)
            {
                invoideFlagInfo.DisableActive();
                characterBase.ChangeAnimatorController(normalAnimatorIndex);
            }

            // Tries to move and prepare the melee first; if that fails, it moves closer and
            // prepares.
            return new Selector(
                DoMoveAndPrepareMelee(map, action),
                DoTryMoveCloseAndPrepareMelee(map, action)
            );
        }
    }
}
