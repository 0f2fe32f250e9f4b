namespace Survivor
{
    /// <summary>
    /// Leap onto the target's tile that hits the area around the landing; whoever stands there is
    /// pushed off.
    /// </summary>
    public class AIActionJumpAttack : AIActionAttackBase
    {
        public bool IsCanPrepare()
        {
            return !this.characterBase.IsStruggling() && !this.characterBase.IsFreezeMove();
        }

        protected override CharacterExecuteResult ExecuteAttack(VisualActionsCommand visualCmd, AttackDamageCalculator attDmgCalculator)
        {
            return this.osn.executeSystem.attack.ExecuteJumpAttackAI(visualCmd, this.characterBase, this.prepareMap.dstTile, this.prepareMap, attDmgCalculator, this.actionVisual);
        }

        protected override void ShowPathSymbols(SymbolController symbolCtrl, TileUnit srcTile, TileUnit dstTile)
        {
            this.ShowParabolaSymbols(symbolCtrl, srcTile, dstTile);
        }
    }
}
