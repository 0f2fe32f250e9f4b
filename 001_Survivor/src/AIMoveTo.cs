/*
 * Task that moves this character along the given map to a fixed destination tile, failing only
 * when no destination was given.
 */
using UnityEngine;

namespace Survivor
{
    public class AIMoveTo : AITask
    {
        MapBase map;
        TileUnit dstTile;

        public AIMoveTo(AIBehaviourBase aiBeha, MapBase map, TileUnit dstTile) : base("AIMoveTo", aiBeha)
        {
            this.map = map;
            this.dstTile = dstTile;
        }

        protected override void DoStart()
        {
            if (dstTile == null)
            {
                Stopped(false);
                return;
            }

            aiBeha.ExecuteMove(map, dstTile);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
