/*
 * Task that moves this character to the tile farthest from the traced target from which the action
 * map's select area still reaches it. Dangerous tiles are passed to the search to be left out, and
 * so are border tiles when isSkipBorder is set. It fails when the target cannot be traced, is not
 * on the map, or no tile qualifies.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToFarestInteractiveTile : AITask
    {
        AIActionMap map;
        bool isSkipDangerousTile;
        bool isSkipBorder;

        public AIMoveToFarestInteractiveTile(AIBehaviourBase aiBeha, AIActionMap map, bool isSkipDangerousTile = false, bool isSkipBorder = false)
            : base("AIMoveToFarestInteractiveTile", aiBeha)
        {
            this.map = map;
            this.isSkipDangerousTile = isSkipDangerousTile;
            this.isSkipBorder = isSkipBorder;
        }

        protected override void DoStart()
        {
            ITraceable traceable = aiBeha.tracingTarget;
            if (traceable == null || !traceable.canTrace)
            {
                Stopped(false);
                return;
            }

            // The target must sit on a map tile: the map's closest tile to it has to be its own
            // tile.
            var closetTile = map.GetClosestTile(traceable.tile);
            if (closetTile == null || closetTile.tile != traceable.tile)
            {
                Stopped(false);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            var interactiveTile = map.GetFarthestInteractiveTile(traceable.tile, map.actMethod.selectArea, dangerousTiles, isSkipBorder);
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
