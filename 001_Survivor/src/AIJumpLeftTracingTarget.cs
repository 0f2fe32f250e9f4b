/*
 * Task that leaps this character onto a free tile near the traced target, in the ring between
 * minRadius and radius around the target's tile. Candidate tiles are filtered by hex alignment,
 * shared dangerous tiles and the border, and the highest aiMovablePriority wins. The game position
 * changes at once through ResetLocationTile, while the jump arc is queued on visualActsCmd to play
 * later.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AIJumpLeftTracingTarget : AITask
    {
        int radius;
        int minRadius;
        /// <summary>
        /// Decides whether finding no tile counts as success or failure.
        /// </summary>
        bool isAlwaysTrue;
        bool isSkipDangerousTile;
        bool isSkipBorder;

        public AIJumpLeftTracingTarget(AIBehaviourBase aiBeha, int radius = 2, int minRadius = 1, bool isAlwaysTrue = true, bool isSkipDangerousTile = false, bool isSkipBorder = true)
            : base("AIJumpLeftTracingTarget", aiBeha)
        {
            this.radius = radius;
            this.minRadius = minRadius;
            this.isAlwaysTrue = isAlwaysTrue;
            this.isSkipDangerousTile = isSkipDangerousTile;
            this.isSkipBorder = isSkipBorder;
        }

        protected override void DoStart()
        {
            ITraceable traceable = aiBeha.tracingTarget;
            if (traceable == null || !traceable.canTrace || traceable.tile == null)
            {
                Stopped(false);
                return;
            }

            CharacterBase characterBase = aiBeha.characterBase;
            // A frozen character does not move, but the task still succeeds so the tree continues.
            if (characterBase.IsFreezeMove())
            {
                Debug.Log("AIJumpLeftTracingTarget is FreezeMove: " + characterBase.name);
                Stopped(true);
                return;
            }

            TileUnit jumpToTile = null;
            List<TileUnit> dangerousTiles = null;
            // Left null when dangerous tiles are ignored, which turns off the Contains check
            // below.
            if (!isSkipDangerousTile) { dangerousTiles = Singleton<AIShareInfo>.instance.GetDangerousTiles(); }

            TileUnit origTile = traceable.tile;
            List<TileUnit> neighborTiles = origTile.GetNoCharaNeighborTiles(radius, minRadius);
            foreach (var tile in neighborTiles)
            {
                // Tiles that are not on a straight hex line from the target's tile are skipped.
                if (TileUnit.GetTileDeltaHexDirect(traceable.tile, tile) == null) { continue; }
                if (jumpToTile != null)
                {
                    // Only lower priority is skipped, so a later tile of equal priority replaces
                    // the current choice; e.g. priorities 2, 3, 3 end on the third tile if it
                    // passes the later checks.
                    if (tile.aiMovablePriority < jumpToTile.aiMovablePriority) { continue; }
                }
                if (dangerousTiles != null && dangerousTiles.Contains(tile)) { continue; }
                if (isSkipBorder && tile.IsCloseBorder(0)) { continue; }
                jumpToTile = tile;
            }

            if (jumpToTile == null)
            {
                if (isAlwaysTrue)
                {
                    Debug.LogWarning("DoJumpLeftAction fail, jumpToTile is null");
                    Stopped(true);
                    return;
                }
                else
                {
                    Debug.LogWarning("DoJumpLeftAction fail, jumpToTile is null");
                    Stopped(false);
                    return;
                }
            }

            TileUnit srcTile = characterBase.locationTile;
            // The logical location moves before the animation, so later tasks in the same tree
            // already see the new tile.
            characterBase.ResetLocationTile(jumpToTile);
            AnimationCurve jumpCurve = aiBeha.osn.executeSystem.jumpCurve;
            float time = 0.5f;
            float jumpHigh = 1.5f;
            // The jump lasts 0.5 seconds with an apex of 1.5 units, shaped by the shared jump
            // curve, and the same time is given to the command queue as its wait.
            aiBeha.visualActsCmd.Add(aiBeha.osn.executeSystem.move.VisualJumpTo(characterBase, 
                srcTile, jumpToTile, time, jumpHigh, jumpCurve), time);
            Stopped(true);
        }

        protected override void DoStop()
        {
            Stopped(true);
        }
    }
}
