/*
 * Runs a rider's turn. When the charge action allows it, the rider fetches a hero through the
 * charge map, moves to a tile that can hit that hero and prepares a charge slash. If any of those
 * steps fails, it prepares a plain melee attack from where it stands.
 */
using UnityEngine;

namespace Survivor
{
    public class AIRiderBehaviour : AIBehaviourBase
    {
        [SerializeField]
        public AIActionChargeSlash chargeSlashAct;
        [SerializeField]
        public AIActionMeleeAttack meleeAttAct;

        protected override NPBehave.Node AIProcess()
        {
            // Gives the melee fallback a target to start from; AIFetchTargetFromMap may replace it
            // in the charge branch.
            this.AutoFetchTracingTarget(GameTags.Hero);

            AIActionMethod actAM = this.chargeSlashAct.CreateActionMethod();

            AIActionMap actionMap = new AIActionMap(this.characterBase, this.characterBase.locationTile,
                this.movePoint, actAM);

            NPBehave.Selector rootSelector = new NPBehave.Selector(
                    new NPBehave.Sequence(
                        new NPBehave.Action("IsCanChargeSlash", () => this.IsCanChargeSlash()),
                        new AIFetchTargetFromMap(this, actionMap, GameTags.Hero),
                        new AIMoveToInteractiveTile(this, actionMap, false, true),
                        new NPBehave.Action("DoChargeSlash", () => this.DoChargeSlash())
                        ),
                    new NPBehave.Action("DoMeleeAttack", () => this.DoMeleeAttack())
                );
            return rootSelector;
        }


        protected bool IsCanChargeSlash()
        {
            return this.chargeSlashAct.IsCanPrepareCharge();
        }

        protected bool DoChargeSlash()
        {
            if (this.tracingTarget == null)
            {
                return false;
            }

            // Checked again after the move, since the steps between the first check and this one
            // have already run.
            if (!this.chargeSlashAct.IsCanPrepareCharge())
            {
                return false;
            }

            if (DrabeVan.RandomHelper.IsPass(20))
            {
                string murmur = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Rider_ChargeSlash);
                this.DoPlayMurmurProcess(murmur, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            TileUnit srcTile = this.characterBase.locationTile;
            TileUnit dstTile = this.tracingTarget.tile;
            // Unlike melee, the charge slash is prepared from source and target tiles, with no
            // action method.
            this.chargeSlashAct.DoPrepareAction(srcTile, dstTile);
            return true;
        }

        protected bool DoMeleeAttack()
        {
            // The fallback does not move; it prepares melee from the current tile.
            AIActionMethod actAM = this.meleeAttAct.CreateActionMethod();
            this.meleeAttAct.DoPrepareAction(actAM);
            return true;
        }
    }
}
