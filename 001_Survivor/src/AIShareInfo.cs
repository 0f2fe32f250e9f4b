/*
 * Singleton holding the AI side's shared state for a round. Init snapshots the active, living AI
 * characters of a camp group and empties the tile lists and integer scratch values. During the
 * round, AI code looks characters up by ID and fills the dangerous, pre-attack and combo tile
 * lists and keyed counters that other AIs read. Every list skips tiles it already holds, and
 * nothing is cleared until the next Init.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survivor {

    public class AIShareInfo : DrabeVan.Singleton<AIShareInfo>
    {
        /// <summary>
        /// Snapshot taken in Init; it is not updated when an AI dies or deactivates later in the
        /// round.
        /// </summary>
        private List<CharacterBase> activeAI = new List<CharacterBase>();
        private List<TileUnit> dangerousTiles = new List<TileUnit>();
        private List<TileUnit> comboTiles = new List<TileUnit>();
        private List<TileUnit> preAttTiles = new List<TileUnit>();
        private Dictionary<string, int> tempInts = new Dictionary<string, int>();

        public int roundCnt { get; private set; }

        public void Init(CampGroup campGroup, int roundCnt)
        {
            this.roundCnt = roundCnt;
            activeAI.Clear();
            foreach (var chara in campGroup.characters) {
                if (chara.isActive && chara.isAI && !chara.isDead) {
                    activeAI.Add(chara);
                }
            }

            dangerousTiles.Clear();
            preAttTiles.Clear();
            tempInts.Clear();
            comboTiles.Clear();
        }

        /// <summary>
        /// Counts the Init snapshot, so zero AIs also counts as the last one left.
        /// </summary>
        public bool IsLastOneLeft()
        {
            return activeAI.Count <= 1;
        }

        /// <summary>
        /// Returns the first snapshot AI whose GetAIID equals aiID; AIs with an empty ID never
        /// match, so an empty aiID finds nothing.
        /// </summary>
        public CharacterBase GetAI(string aiID)
        {
            foreach (var ai in activeAI)
            {
                if (ai == null) {
                    continue;
                }
                var checkId = ai.GetAIID();
                if (string.IsNullOrEmpty(checkId)) {
                    continue;
                }
                if (checkId != aiID) {
                    continue;
                }
                return ai;
            }
            return null;
        }

        public List<CharacterBase> GetAIs(string aiID)
        {
            var charas = new List<CharacterBase>();
            foreach (var ai in activeAI)
            {
                if (ai == null) {
                    continue;
                }
                var checkId = ai.GetAIID();
                if (string.IsNullOrEmpty(checkId)) {
                    continue;
                }
                if (checkId != aiID) {
                    continue;
                }
                charas.Add(ai);
            }
            return charas;
        }

        /// <summary>
        /// A null or empty aiID counts all currently active AIs, and unlike Init, isActive is
        /// checked again at call time. Example: three AIs in the snapshot, one since deactivated,
        /// gives 2.
        /// </summary>
        public int GetActiveAICount(string aiID = null)
        {
            int count = 0;
            foreach (var ai in activeAI)
            {
                if (ai == null) {
                    continue;
                }
                if (!ai.isActive) {
                    continue;
                }
                if (string.IsNullOrEmpty(aiID)) {
                    count++;
                    continue;
                }
                if (aiID != ai.GetAIID()) {
                    continue;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the snapshot.
        /// </summary>
        public List<CharacterBase> GetAIs()
        {
            return new List<CharacterBase>(activeAI);
        }

        public void AddTilesToDangerousTiles(List<TileUnit> addTiles)
        {
            foreach (var tile in addTiles) {
                if (!dangerousTiles.Contains(tile)) {
                    dangerousTiles.Add(tile);
                }
            }
        }

        /// <summary>
        /// Returns the live list itself, so a caller that modifies it changes what every AI sees
        /// until the next Init.
        /// </summary>
        public List<TileUnit> GetDangerousTiles()
        {
            return dangerousTiles;
        }

        public void AddTilesToPreAttTiles(List<TileUnit> addTiles)
        {
            foreach (var tile in addTiles) {
                if (!preAttTiles.Contains(tile)) {
                    preAttTiles.Add(tile);
                }
            }
        }

        /// <summary>
        /// Copies the pre-attack tiles and drops any listed in ignoreTiles; with no ignore
        /// arguments the full copy is returned.
        /// </summary>
        public List<TileUnit> GetPrepareAttackTiles(params TileUnit[] ignoreTiles)
        {
            var tiles = new List<TileUnit>(preAttTiles);
            tiles.RemoveAll(o => ignoreTiles.Contains(o));
            return tiles;
        }

        /// <summary>
        /// Accumulates per key, starting a missing key at value: AddTempInt("k", 2) then
        /// AddTempInt("k", 3) leaves 5.
        /// </summary>
        public void AddTempInt(string key, int value)
        {
            if (!tempInts.ContainsKey(key)) {
                tempInts.Add(key, value);
                return;
            }

            tempInts[key] += value;
        }

        public void SetTempInt(string key, int value)
        {
            if (!tempInts.ContainsKey(key)) {
                tempInts.Add(key, value);
                return;
            }

            tempInts[key] = value;
        }

        /// <summary>
        /// A missing key reads as 0, the same as a stored 0.
        /// </summary>
        public int GetTempInt(string key)
        {
            if (!tempInts.ContainsKey(key)) {
                return 0;
            }
            return tempInts[key];
        }

        /// <summary>
        /// Ignores a tile already in the list and logs the name of each added tile.
        /// </summary>
        public void AddComboTile(TileUnit tile)
        {
            if (comboTiles.Contains(tile)) {
                return;
            }
            comboTiles.Add(tile);
            Debug.Log("[AddComboTile] tile: "+ tile.name);
        }

        public void RemoveComboTile(TileUnit tile)
        {
            if (!comboTiles.Contains(tile)) {
                return;
            }
            comboTiles.Remove(tile);
            Debug.Log("[RemoveComboTile] tile: "+ tile.name);
        }

        public void AddComboTiles(List<TileUnit> addTiles)
        {
            foreach (var tile in addTiles)
            {
                AddComboTile(tile);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<TileUnit> GetComboTiles()
        {
            return comboTiles;
        }
    }

}
