using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Lobbed shot at a target inside the select area. With a split count the shot breaks up and
    /// lands on that many tiles of its execute area, picked at random when it is prepared.
    /// </summary>
    public class AIActionParabola : AIActionAttackBase
    {
        [SerializeField] private int splitCnt;

        private bool isKeepDstTile = true;

        protected override AIActionMethodType methodType { get { return AIActionMethodType.Range; } }
        protected override bool isStrictTarget { get { return true; } }

        public void SetSplitCnt(int splitCnt)
        {
            this.splitCnt = splitCnt;
        }

        /// <summary>
        /// isKeepDstTile makes a split shot always land one piece on the target tile.
        /// </summary>
        public bool DoPrepareAction(TileUnit srcTile, TileUnit dstTile, bool isKeepDstTile = true)
        {
            this.isKeepDstTile = isKeepDstTile;
            return this.DoPrepareAction(srcTile, dstTile, this.CreateActionMethod());
        }

        public override AttackExecuteMap CreateExecuteMap(TileUnit srcTile, TileUnit dstTile, AIActionMethod actMethod)
        {
            AttackExecuteMap executeMap = base.CreateExecuteMap(srcTile, dstTile, actMethod);
            this.Split(executeMap);
            return executeMap;
        }

        /// <summary>
        /// The landing tiles stay as picked while the shot keeps its target tile.
        /// </summary>
        protected override AttackExecuteMap CreatePrepareMap(TileUnit srcTile, TileUnit dstTile)
        {
            if (this.prepareMap != null && this.prepareMap.dstTile == dstTile)
            {
                return this.prepareMap;
            }
            AttackExecuteMap executeMap = base.CreatePrepareMap(srcTile, dstTile);
            this.Split(executeMap);
            return executeMap;
        }

        private void Split(AttackExecuteMap executeMap)
        {
            if (this.splitCnt <= 0)
            {
                return;
            }
            bool isKeep = this.isKeepDstTile && executeMap.Contains(executeMap.dstTile);
            if (isKeep)
            {
                executeMap.RemoveBy(executeMap.dstTile);
            }
            executeMap.RemoveUntil(isKeep ? this.splitCnt - 1 : this.splitCnt);
            if (isKeep)
            {
                executeMap.AddorUpdateMapUnit(executeMap.dstTile, 0);
            }
        }

        protected override void ShowPathSymbols(SymbolController symbolCtrl, TileUnit srcTile, TileUnit dstTile)
        {
            this.ShowParabolaSymbols(symbolCtrl, srcTile, dstTile);
        }
    }
}
