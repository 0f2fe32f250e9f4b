/*
 * Runs a unit whose only behaviour is a landmine action. Init checks that the unit has both
 * animator styles and links the landmine trigger to a style change, and each AIProcess call
 * returns a one-action tree that activates the landmine.
 */
using UnityEngine;
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
    /// <summary>
    /// 最終BOSS用的炎爆Monster
    /// </summary>
    public class AIFinalBossFireballBehaviour : AIBehaviourBase
    {
        //landmines
        [SerializeField]
        public AIActionLandmines landminesAct;

        int normalStyleIndex = 0;
        int activeStyleIndex = 1;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            // 這個狀態沒有Style的話，不能執行
            if(!characterBase.HasAnimatorControllerIndex(normalStyleIndex))
            {
                // An absent style is only logged, and initialisation carries on.
                Debug.LogError("AIFinalBossFireballBehaviour fail, no normalStyleIndex");
            }
            if (!characterBase.HasAnimatorControllerIndex(activeStyleIndex))
            {
                Debug.LogError("AIFinalBossFireballBehaviour fail, no activeStyleIndex");
            }

            base.Init(characterBase, outsideNeeded);
            // The trigger handler is registered after base.Init and switches to style index 1 when
            // the landmine fires; index 0 is the normal look.
            landminesAct.SetOnTrigger(OnTriggerActionLandmines);
        }

        /// <summary>指定的行為被觸發時，要調整狀態</summary>
        private void OnTriggerActionLandmines()
        {
            characterBase.ChangeAnimatorController(activeStyleIndex);
        }

        protected override NPBehave.Node AIProcess()
        {
            return new NPBehave.Selector(
                new NPBehave.Action("DoPrepareLandminesAction", () => DoPrepareLandminesAction()));
        }

        /// <summary>
        /// Activates the landmine on every process call and always returns true, so the one-child
        /// selector never fails.
        /// </summary>
        private bool DoPrepareLandminesAction()
        {
            AIActionMethod actMethod = landminesAct.CreateActionMethod();
            landminesAct.DoActiveAction(actMethod);
            return true;
        }
    }

}
