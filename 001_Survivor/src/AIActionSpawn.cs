/*
 * Creates enemies from spawnPrefab in two ways. DoSpawn places them on given tiles at once, while
 * DoPrepareAction stores an amount that Execute later spends on random free tiles within
 * spawnRadius of the enemy. Each new character passes through OnSpawned, where subclasses set its
 * hp, before one entrance visual for the whole group is queued.
 */
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Brings new enemies into the fight: at once on given tiles, or as a prepared action on free
    /// tiles around the enemy.
    /// </summary>
    public class AIActionSpawn : AIActionBase
    {
        [SerializeField] protected GameObject spawnPrefab;
        [SerializeField] protected int spawnRadius = 1;

        private int prepareAmount;

        public void DoPrepareAction(int amount)
        {
            // The same amount is shown as the action's description value.
            this.prepareAmount = amount;
            this.SetAsPrepareAction();
        }

        protected override int GetDescValue()
        {
            return this.prepareAmount;
        }

        /// <summary>
        /// Tiles already taken are skipped. The new enemies exist at once; their entrance is queued
        /// on visualCmd.
        /// </summary>
        public List<CharacterBase> DoSpawn(List<TileUnit> tiles, VisualActionsCommand visualCmd)
        {
            List<CharacterBase> spawnChars = new List<CharacterBase>();
            foreach (TileUnit tile in tiles)
            {
                if (tile == null || tile.HasCharacter())
                {
                    continue;
                }
                // The character exists as soon as this runs, before its entrance plays on
                // visualCmd, so later logic in the same turn can already find it.
                CharacterBase chara = this.osn.characterBaseCtrl.CreateCharacter(this.spawnPrefab, tile, true);
                this.OnSpawned(chara);
                spawnChars.Add(chara);
            }
            // When no tile was free, no visual and no wait are queued.
            if (spawnChars.Count > 0)
            {
                // One value serves both as the command's time and as the coroutine's wait, so the
                // two stay equal.
                float duration = 0.5f;
                visualCmd.Add(this.PlaySpawn(spawnChars, duration), duration, CommandWaitRate.Long);
            }
            return spawnChars;
        }

        protected virtual void OnSpawned(CharacterBase spawnChar)
        {
        }

        private IEnumerator PlaySpawn(List<CharacterBase> spawnChars, float duration)
        {
            // Without actionVisual there is no sound or effect, but the wait still runs.
            if (this.actionVisual != null)
            {
                this.osn.audioCtrl.PlaySFX(this.actionVisual.actionSFX);
                foreach (var chara in spawnChars)
                {
                    this.osn.effectCtrl.PlayActionEffectIOP(this.actionVisual.actionEffIOP, chara.transform.position, Vector3.zero);
                }
            }
            yield return new WaitForSeconds(duration);
        }

        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            // Tiles are taken from the free neighbours in range. If the call gives null, nothing
            // spawns.
            List<TileUnit> tiles = this.characterBase.locationTile.GetNoCharaNeighborTiles(this.spawnRadius).GetUniqueObjs(this.prepareAmount);
            if (tiles != null)
            {
                this.DoSpawn(tiles, visualCmd);
            }
            return null;
        }
    }
}
