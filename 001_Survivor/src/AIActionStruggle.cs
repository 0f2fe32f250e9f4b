/*
 * Binds the enemy to each active neighbour it can attack. Both sides record each other as
 * struggling targets, and each held character gets the struggling flag. Flag views and direction
 * symbols update later, in the queued visual. With no such neighbour, nothing changes, not even
 * the enemy's own flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Grabs every hero next to the enemy. Both sides are then struggling: the hero cannot move
    /// away until the hold is broken (the enemy is hit or they are parted).
    /// </summary>
    public class AIActionStruggle : AIActionBase
    {
        public void DoPrepareAction()
        {
            this.SetAsPrepareAction();
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            CharacterBase srcChar = this.characterBase;
            List<CharacterBase> heldChars = new List<CharacterBase>();
            foreach (TileUnit tile in srcChar.locationTile.neighborTiles)
            {
                CharacterBase chara = tile != null ? tile.charaBase : null;
                if (chara == null || !chara.isActive || !srcChar.CanAttack(chara))
                {
                    continue;
                }
                // The link is stored on both characters, one call for each side.
                srcChar.AddStrugglingTarget(chara);
                chara.AddStrugglingTarget(srcChar);
                chara.AddStrugglingCharaFlag();
                heldChars.Add(chara);
            }
            if (heldChars.Count <= 0)
            {
                return null;
            }
            // Added once, after the loop, and only when at least one character was held.
            srcChar.AddStrugglingCharaFlag();

            float duration = 0.5f;
            visualCmd.Add(this.PlayStruggle(heldChars, duration), duration, CommandWaitRate.Long);
            return null;
        }

        private IEnumerator PlayStruggle(List<CharacterBase> heldChars, float duration)
        {
            CharacterBase srcChar = this.characterBase;
            TileUnit srcTile = srcChar.locationTile;
            // Views refresh when the queued visual plays, not when Execute runs, so the flags show
            // in step with the animation.
            srcChar.UpdateFlagViews();
            foreach (var chara in heldChars)
            {
                chara.UpdateFlagViews();
                // One symbol is drawn for each held character, pointing from the enemy's tile
                // toward it. A tile with no hex direction gets none.
                HexDirect? direct = TileUnit.GetTileDeltaHexDirect(srcTile, chara.locationTile);
                if (direct.HasValue)
                {
                    this.beha.ShowStrugglingSymbol(srcTile.transform.position, direct.Value);
                }
            }
            yield return new WaitForSeconds(duration);
        }
    }
}
