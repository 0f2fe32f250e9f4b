/*
 * Replaces the inherited tree with a three-way Selector that keeps the first branch to succeed:
 * DoInStruggling, then DoMoveAndPrepareMelee, then DoTryMoveCloseAndPrepareMelee. All three share
 * one melee action method and one map built from the current tile and movePoint.
 */
using UnityEngine;
using NPBehave;
using DrabeVan;
using DG.Tweening;

namespace Survivor
{
    /// <summary>
    /// CaSeBi
    /// 殺 小打小王狗
    /// </summary>
    public class AIBigDogBehaviour : AIDogBehaviour
    {
        protected override Node AIProcess()
        {
            var actMethod = meleeAction.CreateActionMethod();
            var actMap = new AIActionMap(
                this.characterBase,
                this.characterBase.locationTile,
                this.movePoint,
                actMethod
            );

            return new Selector(
                DoInStruggling(actMethod),
                DoMoveAndPrepareMelee(actMap, actMethod),
                DoTryMoveCloseAndPrepareMelee(actMap, actMethod)
            );
        }
    }
}
