/*
 * Builds a hexagonal tile grid keyed by three-component integer coordinates, then answers queries
 * about it. Init stores the controller in a static field shared by every TileUnit, keeps the
 * symbol controller, creates the tiles and resets their status. Tiles are created at the RangeMap
 * positions, and only after all of them exist does each tile register its neighbours from the full
 * dictionary. Queries return a single tile by coordinate or by a physics point test, or rings of
 * tiles around the coordinate origin. The batch update methods walk every tile in the dictionary.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityRandom = UnityEngine.Random;

namespace Survivor {
    public class TileController : MonoBehaviour {
        [SerializeField]
        GameObject tilePrefab;

        [Separator("Editor for Create", false)]
        public int maxRadiusOfTiles = 3;
        public int minRadiusOfTiles = -1;

        Dictionary<Vector3Int, TileUnit> totalTiles = new Dictionary<Vector3Int, TileUnit>();

        public CharacterFlagData curseFlagData;
        public CharacterFlagData burnFlagData;
        public SymbolController symbolCtrl;

        public void Init(
            TileUnit.OnTileUnitCallback onTileUnitClick, TileUnit.OnTileUnitCallback onTileUnitEnter, TileUnit.OnTileUnitCallback onTileUnitExit,
            ItemController itemCtrl,
            SymbolController symbolCtrl)
        {
            // A static field, so it is shared by every TileUnit. A later Init on another
            // controller would replace it.
            TileUnit._tileCtrl = this;
            this.symbolCtrl = symbolCtrl;
            this.CreateTiles(onTileUnitClick, onTileUnitEnter, onTileUnitExit, itemCtrl);
            this.ResetAllTileStatus();
        }
        public void Free() {
            foreach(var kp in this.totalTiles) {
                kp.Value.Free();
            }
        }

        /// <summary>
        /// Create total tiles by <totalTileInfos> && hook up neighbor info
        /// </summary>
        public void CreateTiles(
            TileUnit.OnTileUnitCallback onTileUnitClick, TileUnit.OnTileUnitCallback onTileUnitEnter, TileUnit.OnTileUnitCallback onTileUnitExit,
            ItemController itemCtrl)
        {
            // Create
            foreach(RangeMapUnit infoUnit in new RangeMap(maxRadiusOfTiles, minRadiusOfTiles)) {
                this.CreateTileUnit(infoUnit.pos, this.transform, this.tilePrefab, onTileUnitClick, onTileUnitEnter, onTileUnitExit, itemCtrl);
            }
            // Register neighbor
            foreach (var kp in this.totalTiles) {
                // This runs in a second pass after the creation loop, so each tile sees every
                // neighbour that exists.
                kp.Value.RegisterNeighborTiles(this.totalTiles);
            }
        }
        void CreateTileUnit(
            Vector3Int index, Transform parent, GameObject prefab,
            TileUnit.OnTileUnitCallback onTileUnitClick, TileUnit.OnTileUnitCallback onTileUnitEnter, TileUnit.OnTileUnitCallback onTileUnitExit,
            ItemController itemCtrl)
        {
            // A duplicate coordinate is logged and skipped, and the first tile created there is
            // kept.
            if (this.totalTiles.ContainsKey(index)) {
                Debug.LogError("[TileUnit] Create Tile Unit Fail, already contained: " + index.ToString());
                return;
            }

            TileUnit unit = GameObject.Instantiate(prefab, parent).GetComponent<TileUnit>();
            unit.Init(index, onTileUnitClick, onTileUnitEnter, onTileUnitExit);
            unit.SetItemCtrlCallback(itemCtrl);
            this.totalTiles.Add(index, unit);
        }

        /// <summary>
        /// Get tile by <hexPos> -- hex cell
        /// </summary>
        public TileUnit GetTile(Vector3Int hexPos) {
            // Returns null for coordinates outside the grid.
            if (this.totalTiles.ContainsKey(hexPos) == false) return null;
            return this.totalTiles[hexPos];
        }

        /// <summary>
        /// Get tile by overlap position
        /// </summary>
        public TileUnit GetTileByOverlap(Vector3 worldPos) {
            TileUnit targetTile = null;
            // Tests only colliders on the TileUnit layer, looked up by the enum's name. When
            // nothing is hit, the result is null and an error is logged.
            Collider2D overlappedColl = Physics2D.OverlapPoint(worldPos, LayerMask.GetMask(GameLayers.TileUnit.ToString()));
            if (null != overlappedColl) {
                targetTile = overlappedColl.gameObject.GetComponent<TileUnit>();
            } else {
                Debug.LogError("[TileCtrl] GetLocationTileByOverlap fail overlap anything: " + worldPos);
            }
            return targetTile;
        }

        /// <summary>
        /// Get total tile units in map
        /// </summary>
        public List<TileUnit> GetTotalTileUnits() {
            List<TileUnit> result = new List<TileUnit>();
            foreach (var kp in this.totalTiles) {
                result.Add(kp.Value);
            }
            return result;
        }

        /// <summary>
        /// Get tiles in <center> tile to <radius> range(hex distance)
        /// </summary>
        public List<TileUnit> GetTiles(int radius) {
            List<TileUnit> result = new List<TileUnit>();
            // Scans every coordinate whose three components lie in [-radius, radius], and keeps
            // only those holding a tile; radius 1 scans 27 positions. A negative radius skips the
            // loops and returns an empty list.
            for (int nx = -radius; nx <= radius; nx++) {
                for (int ny = -radius; ny <= radius; ny++) {
                    for (int nz = -radius; nz <= radius; nz++) {
                        var tile = GetTile(new Vector3Int(nx,ny,nz));
                        if (tile == null) continue;
                        result.Add(tile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Get tiles in <center> to <maxRadius>, except <minRadius> range(hex distance)
        /// </summary>
        public List<TileUnit> GetTiles(int maxRadius, int minRadius) {
            // When the request exceeds the grid, both radii shift down and keep their gap. For
            // example, with a grid radius of 3, the request (5, 2) has a gap of 3 and becomes (3,
            // 0).
            if (maxRadius > this.maxRadiusOfTiles) {
                // auto shrink radius
                int deltaR = (maxRadius - minRadius);
                maxRadius = this.maxRadiusOfTiles;
                minRadius = maxRadius - deltaR;
            }

            List<TileUnit> result = GetTiles(maxRadius);
            var removeTiles = GetTiles(minRadius);
            // Subtracts the inner area from the outer one. A minRadius of -1 removes nothing,
            // because GetTiles(-1) is empty.
            result.RemoveAll(obj => removeTiles.Contains(obj));
            return result;
        }

        /// <summary>
        /// Get tiles of border hex tile
        /// </summary>
        public List<TileUnit> GetTilesOfBorder() {
            // Returns only the outermost ring. With a radius of 3, this is GetTiles(3, 2).
            return this.GetTiles(this.maxRadiusOfTiles, this.maxRadiusOfTiles - 1); ;
        }
        /// <summary>
        /// Get tiles of border hex diatance <distanceBorder> tile
        /// </summary>
        public List<TileUnit> GetTilesOfBorder(int distanceBorder) {
            // Counts rings inward from the border. With a radius of 3, distanceBorder 1 gives the
            // ring at 2, and distanceBorder 0 gives the border itself.
            int index = this.maxRadiusOfTiles - distanceBorder;
            return this.GetTiles(index, index - 1);
        }

        /// <summary>
        /// Update total tile's character view status
        /// </summary>
        public void UpdateAllKeepRoundOfCharaFlagsOfTiles() {
            foreach (var kp in this.totalTiles) {
                // Flag bookkeeping runs before the visual refresh, so the visuals reflect the
                // updated flags.
                kp.Value.UpdateKeepRoundOfCharacterFlags();
                kp.Value.UpdateVisualTileStatus();
            }
        }

        /// <summary>
        /// Clear each tiles' battle status
        /// </summary>
        public void ResetAllTileStatus() {
            foreach (var kp in this.totalTiles) {
                kp.Value.ResetTileStatus();
            }
        }

        /// <summary>
        /// Update each tiles' item
        /// </summary>
        public void UpdateAllItemViewOfTiles() {
            foreach (var kp in this.totalTiles) {
                // Releases the star reference before the item view is rebuilt.
                kp.Value.FreeSymbolStarRef();
                kp.Value.UpdateItemView();
            }
        }
    }
}
