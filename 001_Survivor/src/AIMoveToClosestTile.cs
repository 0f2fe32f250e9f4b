/*
 * Task that moves this character toward a fixed tile by choosing among the Movable tiles closest
 * to it, leaving out dangerous tiles unless told otherwise. It fails only when no destination was
 * given, and it succeeds without moving when there are no candidates. Unlike
 * AIMoveToClosestMovableTile, it neither stops when already adjacent nor removes its own tile from
 * the candidates.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToClosestTile : AITask
    {
        MapBase map;
        TileUnit dstTile;
        bool isSkipDangerousTile;

        public AIMoveToClosestTile(AIBehaviourBase aiBeha, MapBase map, TileUnit dstTile, bool isSkipDangerousTile = false)
            : base("AIMoveTo", aiBeha)
        {
            this.map = map;
            this.dstTile = dstTile;
            this.isSkipDangerousTile = isSkipDangerousTile;
        }

        protected override void DoStart()
        {
            if (dstTile == null)
            {
                Stopped(false);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            var movableUnits = map.GetClosestTiles(dstTile, MapUnitType.Movable, dangerousTiles);
            if (movableUnits == null || movableUnits.Count <= 0)
            {
                Debug.Log("[AIMoveToClosestTile] no any movableUnits");
                Stopped(true);
                return;
            }

            TileUnit srcTile = map.originTile;
            var dstUnit = map.GetIndexOfTilesInFuturePath(movableUnits, aiBeha.movePoint,
                aiBeha.characterBase, srcTile, dstTile, 2);
            // Falls back to the first candidate when the path helper finds none.
            if (dstUnit == null) { dstUnit = movableUnits[0]; }
            aiBeha.ExecuteMove(map, dstUnit.tile);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
