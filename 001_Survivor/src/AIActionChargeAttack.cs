namespace Survivor
{
    /// <summary>
    /// Charge that, on arrival, also hits every other character of its execute area around the
    /// end of the charge.
    /// </summary>
    public class AIActionChargeAttack : AIActionCharge
    {
        protected override CharacterExecuteResult ExecuteAttack(VisualActionsCommand visualCmd, AttackDamageCalculator attDmgCalculator)
        {
            // The charge needs a straight line; src and end are the same tile when it is blocked.
            if (!TileUnit.GetTileDeltaHexDirect(this.prepareMap.srcTile, this.prepareMap.dstTile).HasValue || !this.IsCanPrepareCharge())
            {
                return null;
            }
            return this.osn.executeSystem.attack.ExecuteChargeAttackAI(visualCmd, this.characterBase, this.prepareMap.dstTile, this.prepareMap, attDmgCalculator, this.actionVisual);
        }
    }
}
