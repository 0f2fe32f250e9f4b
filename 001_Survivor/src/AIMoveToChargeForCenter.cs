/*
 * Task that moves this character to a tile from which a charge through the traced target scores
 * best. The candidates are the Movable tiles from which the select area reaches the target, minus
 * the dangerous ones. Each candidate is scored by its own aiMovablePriority and by the priority of
 * the tile where the execute area's straight line ends. It fails when the target is not on the map
 * or no candidate qualifies.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToChargeForCenter : AITask
    {
        MapBase map;
        SelectArea selectArea;
        ExecuteArea executeArea;
        bool isSkipDangerousTile;

        public AIMoveToChargeForCenter(AIBehaviourBase aiBeha, AIActionMap map, bool isSkipDangerousTile = false) : base("AIMoveToChargeForCenter", aiBeha)
        {
            this.map = map;
            // Both areas come from the action map's method, so this constructor needs an
            // AIActionMap even though only a MapBase reference is kept.
            this.selectArea = map.actMethod.selectArea;
            this.executeArea = map.actMethod.executeArea;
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

            var closetTile = map.GetClosestTile(traceable.tile);
            // The target counts as on the map only when the map's closest tile to it is its own
            // tile.
            if (closetTile == null || closetTile.tile != traceable.tile)
            {
                Stopped(false);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            var interactiveTiles = map.GetInteractiveTiles(traceable.tile,
                selectArea, MapUnitType.Movable, dangerousTiles);

            MapUnit dstUnit = GetTileForChargeBackCenter(interactiveTiles, traceable.tile, executeArea);
            if (dstUnit == null)
            {
                Stopped(false);
                return;
            }

            aiBeha.ExecuteMove(map, dstUnit.tile);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }

        /// <summary>
        /// Returns the candidate in line with traceTile whose charge line ends best; returns null
        /// when no candidate is in line or the list is empty.
        /// </summary>
        private MapUnit GetTileForChargeBackCenter(List<MapUnit> movableUnits, TileUnit traceTile, ExecuteArea executeArea)
        {
            MapUnit bestUnit = null;
            int bestMovePriority = 0;
            int bestTargetPriority = 0;

            foreach (var mapUnit in movableUnits)
            {
                int movePriority = mapUnit.tile.aiMovablePriority;
                TileUnit tile = mapUnit.tile;

                // Direction from the candidate to the target; candidates off a straight hex line
                // are skipped.
                HexDirect? hit = TileUnit.GetTileDeltaHexDirect(tile, traceTile);
                if (hit == null) { continue; }

                // A line of executeArea.radius tiles from the candidate toward the target; its
                // last unit is where the charge ends.
                DirectMap directMap = new DirectMap(tile, hit.Value, executeArea.radius);
                if (directMap == null) { continue; }

                MapUnit tileUnit = directMap.GetLastUnit();
                if (tileUnit == null) { continue; }

                TileUnit targetTile = tileUnit.tile;
                if (targetTile == null) { continue; }

                int targetPriority = targetTile.aiMovablePriority;
                if (bestUnit != null)
                {
                    // A candidate replaces the best when its move priority is lower or its
                    // end-tile priority is higher; e.g. best (move 3, end 1) is replaced by (5, 2)
                    // but kept against (3, 1), so ties keep the earlier one.
                    if (bestMovePriority <= movePriority && bestTargetPriority >= targetPriority) { continue; }
                }

                bestUnit = mapUnit;
                bestMovePriority = movePriority;
                bestTargetPriority = targetPriority;
            }

            return bestUnit;
        }
    }
}
