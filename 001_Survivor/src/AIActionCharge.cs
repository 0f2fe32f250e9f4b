namespace Survivor
{
    /// <summary>
    /// Straight charge toward the target, up to the select radius. It stops at the first character
    /// or trap on the line and hits that character; a charge into the border stuns the charger.
    /// The end of the line is looked up again whenever the map is rebuilt.
    /// </summary>
    public class AIActionCharge : AIActionAttackBase
    {
        protected override AIActionMethodType methodType { get { return AIActionMethodType.Charge; } }

        public bool IsCanPrepareCharge()
        {
            return !this.characterBase.IsStruggling() && !this.characterBase.IsFreezeMove();
        }

        public void DoPrepareAction(TileUnit srcTile, TileUnit dstTile)
        {
            this.DoPrepareAction(srcTile, dstTile, this.CreateActionMethod());
        }

        public override AttackExecuteMap CreateExecuteMap(TileUnit srcTile, TileUnit dstTile, AIActionMethod actMethod)
        {
            TileUnit aimTile = this.FindDstTile(srcTile, dstTile, actMethod.selectArea);
            TileUnit endTile = GetChargeEndTile(srcTile, aimTile != null ? aimTile : dstTile, actMethod.selectArea.radius);
            return new AttackExecuteMap(srcTile, endTile, actMethod.executeArea);
        }

        protected override AttackExecuteMap CreatePrepareMap(TileUnit srcTile, TileUnit dstTile)
        {
            TileUnit endTile = GetChargeEndTile(srcTile, dstTile, this.prepareMethod.selectArea.radius);
            return new AttackExecuteMap(srcTile, endTile, this.prepareMethod.executeArea);
        }

        /// <summary>
        /// aimTile when it is not on a line with srcTile; srcTile when the way is blocked at once.
        /// </summary>
        private static TileUnit GetChargeEndTile(TileUnit srcTile, TileUnit aimTile, int range)
        {
            HexDirect? direct = TileUnit.GetTileDeltaHexDirect(srcTile, aimTile);
            if (!direct.HasValue)
            {
                return aimTile;
            }
            TileUnit endTile = new DirectMap(srcTile, direct.Value, range, false).GetLastUnit().tile;
            if (endTile == srcTile)
            {
                return srcTile;
            }
            return TileUnit.GetDirectTilesByCheckTrap(srcTile, endTile, direct.Value, null);
        }

        protected override CharacterExecuteResult ExecuteAttack(VisualActionsCommand visualCmd, AttackDamageCalculator attDmgCalculator)
        {
            CharacterBase srcChar = this.characterBase;
            TileUnit endTile = this.prepareMap.dstTile;
            HexDirect? direct = TileUnit.GetTileDeltaHexDirect(this.prepareMap.srcTile, endTile);
            if (!direct.HasValue || !this.IsCanPrepareCharge())
            {
                return null;
            }

            CharacterExecuteAttack attack = this.osn.executeSystem.attack;
            CharacterBase dstChar = endTile.charaBase;
            if (dstChar != null)
            {
                return attack.ExecuteChargeAI(visualCmd, srcChar, endTile, dstChar, attDmgCalculator, this.actionVisual, dstChar.CanBePush());
            }
            if (endTile.GetNeighborTile(direct.Value) == null)
            {
                attack.ExecuteChargeOnBounchBackBorder(visualCmd, srcChar, endTile, this.actionVisual);
            }
            else
            {
                attack.ExecuteChargeMove(visualCmd, srcChar, endTile, this.actionVisual);
            }
            return null;
        }
    }
}
