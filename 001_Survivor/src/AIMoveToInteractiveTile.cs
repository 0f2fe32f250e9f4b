/*
 * Task that moves this character to a tile from which the select area reaches a target, picking
 * the tile with the map's AI move-priority rule and the tiles already set aside for attacks on
 * that target. The target is either fixed in the constructor or taken from the behaviour's tracing
 * target on the first start. With isHighPriorityToStay, a character already on a qualifying tile
 * succeeds without moving.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIMoveToInteractiveTile : AITask
    {
        MapBase map;
        SelectArea selectArea;
        bool isSkipDangerousTile;
        bool isHighPriorityToStay;
        /// <summary>
        /// Null with the AIActionMap constructor; DoStart then fills it from tracingTarget and
        /// keeps it, so later starts of the same instance reuse that target.
        /// </summary>
        ITraceable traceObjDefault;

        public AIMoveToInteractiveTile(AIBehaviourBase aiBeha, AIActionMap map, bool isSkipDangerousTile = false, bool isHighPriorityToStay = false)
            : base("AIMoveToInteractiveTile", aiBeha)
        {
            this.map = map;
            this.selectArea = map.actMethod.selectArea;
            this.isSkipDangerousTile = isSkipDangerousTile;
            this.isHighPriorityToStay = isHighPriorityToStay;
        }

        public AIMoveToInteractiveTile(AIBehaviourBase aiBeha, MapBase map, SelectArea selectArea, ITraceable traceObj,
            bool isSkipDangerousTile = false, bool isHighPriorityToStay = false)
            : base("AIMoveToInteractiveTile", aiBeha)
        {
            this.map = map;
            this.selectArea = selectArea;
            this.isSkipDangerousTile = isSkipDangerousTile;
            this.isHighPriorityToStay = isHighPriorityToStay;
            traceObjDefault = traceObj;
        }

        protected override void DoStart()
        {
            if (traceObjDefault == null) { traceObjDefault = aiBeha.tracingTarget; }

            if (traceObjDefault == null || !traceObjDefault.canTrace)
            {
                Stopped(false);
                return;
            }

            var closetTile = map.GetClosestTile(traceObjDefault.tile);
            if (closetTile == null || closetTile.tile != traceObjDefault.tile)
            {
                Stopped(false);
                return;
            }

            List<TileUnit> dangerousTiles = null;
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            var interactiveTiles = map.GetInteractiveTiles(traceObjDefault.tile, selectArea,
                MapUnitType.Movable, dangerousTiles);

            // Staying wins only when the origin tile is itself among the qualifying Movable tiles.
            if (isHighPriorityToStay && interactiveTiles.Find(o => o.tile == map.originTile) != null)
            {
                Stopped(true);
                return;
            }

            // Tiles set aside for attacking the target; they go to the priority pick together with
            // the candidates.
            var prepareATkTiles = Singleton<AIShareInfo>.instance.GetPrepareAttackTiles(traceObjDefault.tile);
            var dstUnit = map.GetAIMovePriorityTile(interactiveTiles, aiBeha.characterBase,prepareATkTiles);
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
    }
}
