/*
 * Runs a charger that tries a charge first and otherwise approaches for a melee hit. The charge
 * branch needs chargeAction to allow a charge, a hero fetched through the charge map, and an
 * AIMoveToInteractiveTile step. Only then is the charge prepared from the current tile to the
 * target's tile.
 */
using NPBehave;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    [MultiScriptIntegrationTest(
        "攻",
        "攻壓.4, 爆擊.2, 攻壓.5 - softlock(草泥馬這誰寫的、該檢查represent，生存、王小華)",
        5
    )]
    public class AIChargeBehaviour : AIGeneralMeleeBehaviour
    {
        [Header("沖鋒技能設定")]
        [SerializeField] public AIActionCharge chargeAction;

        protected override Node AIProcess()
        {
            // 判斷是否可以衝 衝過去
            AIActionMethod actVertMethod = chargeAction.CreateActionMethod();
            // Charge and melee each get their own method and map, so each branch plans its moves
            // with its own action.
            AIActionMap actVertMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actVertMethod);
            // 判斷是否可以衝 隔久點衝
            AIActionMethod actAM = meleeAction.CreateActionMethod();
            AIActionMap actMap = new AIActionMap(characterBase, characterBase.locationTile, movePoint, actAM);

            return new Selector(
                DoMoveAndPrepareCharge(actVertMap, actVertMethod),
                // AI BT: If false!!! Continue, If True Break Following Actions. and End 
                DoTryMoveCloseAndPrepareMelee(actMap, actAM)
            );
        }

        /// <summary>
        /// 衝垂直位
        /// </summary>
        Node DoMoveAndPrepareCharge(AIActionMap actMap, AIActionMethod actAM)
        {
            return new Sequence(
                new Action("IsCanPrepareCharge", this.IsCanPrepareCharge),
                new AIFetchTargetFromMap(this, actMap, GameTags.Hero),
                new AIMoveToInteractiveTile(this, actMap, false, true),
                new Action("DoPrepareCharge", this.DoPrepareCharge)
            );
        }

        bool IsCanPrepareCharge()
        {
            if (chargeAction.IsCanPrepareCharge() == false) return false;
            return true;
        }

        bool DoPrepareCharge()
        {
            if (tracingTarget == null) return false;
            // Checked again when the leaf runs, after the move. It fails without a target or an
            // allowed charge, which fails the Sequence.
            if (chargeAction.IsCanPrepareCharge() == false) return false;

            var startTile = this.characterBase.locationTile;
            var endTile = tracingTarget.tile;

            chargeAction.DoPrepareAction(startTile, endTile);
            return true;
        }
    }
}
