namespace Survivor
{
    /// <summary>
    /// Ranged shot along a line. It is prepared only at a target inside its select area; a cover
    /// shot aims as close to the target as it can.
    /// </summary>
    public class AIActionDirectShoot : AIActionAttackBase
    {
        protected override AIActionMethodType methodType { get { return AIActionMethodType.Range; } }
        protected override bool isStrictTarget { get { return true; } }

        public void DoCoverShootDstTile(TileUnit srcTile, TileUnit dstTile, AIActionMethod actMethod)
        {
            TileUnit aimTile = this.FindDstTile(srcTile, dstTile, actMethod.selectArea);
            if (aimTile == null)
            {
                return;
            }
            this.DoPrepareAction(this.CreateExecuteMap(srcTile, aimTile, actMethod), actMethod);
        }
    }
}
