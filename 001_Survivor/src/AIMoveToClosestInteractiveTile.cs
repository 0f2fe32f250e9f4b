/*
 * Task that moves this character to the tile nearest the traced target from which the action map's
 * select area reaches it, leaving out dangerous tiles unless told otherwise. It fails when there
 * is no traceable target, when the target is not on the map, or when no such tile exists.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToClosestInteractiveTile : AITask
    {
        MapBase map;
        SelectArea selectArea;
        bool isSkipDangerousTile;

        public AIMoveToClosestInteractiveTile(AIBehaviourBase aiBeha, AIActionMap map, bool isSkipDangerousTile = false) : base("AIMoveToClosestInteractiveTile", aiBeha)
        {
            this.map = map;
            selectArea = map.actMethod.selectArea;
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

            // The target counts as on the map only when the closest map tile to it is its own
            // tile.
            var closetTile = map.GetClosestTile(traceable.tile);
            if (closetTile == null || closetTile.tile != traceable.tile)
            {
                Stopped(false);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            var interactiveTile = map.GetClosestInteractiveTile(traceable.tile, selectArea, dangerousTiles);
            if (interactiveTile == null)
            {
                Stopped(false);
                return;
            }

            aiBeha.ExecuteMove(map, interactiveTile.tile);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
