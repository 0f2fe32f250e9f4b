/*
 * Task that moves this character to the Movable tile of the map farthest from the traced target,
 * leaving out dangerous tiles unless told otherwise. It fails only when there is no traceable
 * target; finding no tile still succeeds, so the tree goes on.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToFarestMovableTile : AITask
    {
        MapBase map;
        bool isSkipDangerousTile;

        public AIMoveToFarestMovableTile(AIBehaviourBase aiBeha, MapBase map, bool isSkipDangerousTile = false)
            : base("AIMoveToFarestMovableTile", aiBeha)
        {
            this.map = map;
            this.isSkipDangerousTile = isSkipDangerousTile;
        }

        protected override void DoStart()
        {
            ITraceable traceable = aiBeha.tracingTarget;
            if (traceable == null || !traceable.canTrace)
            {
                Stopped(false);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            var dstUnit = map.GetFarthestTile(traceable.tile, MapUnitType.Movable, dangerousTiles);
            if (dstUnit == null)
            {
                Stopped(true);
                return;
            }

            aiBeha.ExecuteMove(map, dstUnit.tile);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
