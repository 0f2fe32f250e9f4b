/*
 * Task that steps this character toward the traced target by choosing among the Movable tiles
 * closest to it. It stays put and still succeeds when there are no candidates, when it already
 * stands next to the target, or when its own tile was the only candidate.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToClosestMovableTile : AITask
    {
        MapBase map;
        bool isSkipDangerousTile;

        public AIMoveToClosestMovableTile(AIBehaviourBase aiBeha, MapBase map, bool isSkipDangerousTile = false)
            : base("AIMoveToClosestMovableTile", aiBeha)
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

            var movableUnits = map.GetClosestTiles(traceable.tile, MapUnitType.Movable, dangerousTiles);
            if (movableUnits == null || movableUnits.Count <= 0)
            {
                Debug.Log("[AIMoveToClosestMovableTile] no any movableUnits");
                Stopped(true);
                return;
            }

            // The map's origin tile is used as the character's current tile.
            TileUnit srcTile = map.originTile;
            if (srcTile.HasNeighborTile(traceable.tile))
            {
                Debug.Log("[AIMoveToClosestMovableTile] is still stay Neighbor" + aiBeha.gameObject.name);
                Stopped(true);
                return;
            }

            // Drops the current tile so the character never picks the tile it already stands on.
            movableUnits.RemoveAll(o => o.tile == srcTile);
            if (movableUnits.Count <= 0)
            {
                Debug.Log("[AIMoveToClosestMovableTile] movableUnits.Count is zero, stay" + aiBeha.gameObject.name);
                Stopped(true);
                return;
            }

            // Picks a candidate with the path helper, given the move points and a final argument
            // of 2, and falls back to the first candidate when the helper returns null.
            var dstUnit = map.GetIndexOfTilesInFuturePath(movableUnits, aiBeha.movePoint,
                aiBeha.characterBase, srcTile, traceable.tile, 2);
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
