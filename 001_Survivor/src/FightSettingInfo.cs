/*
 * Turns a FightSetting into concrete spawn positions: a map from board tile to the spawn entry
 * that will appear there, which callers read by enumerating this object. The constructor places
 * each entry's cnt enemies on free tiles in the border band that entry names, honouring the
 * NoNeighbor spawn type. AdjustSpawnInfos then moves group members next to their group leader.
 * ForceSetSpawnInfos replaces the whole map, bypassing both steps. A tile counts as taken when its
 * charaBase is set or it is already in the map, so no tile receives two spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class FightSettingInfo : IEnumerable<KeyValuePair<TileUnit, FightSpawnData>>
    {
        /// <summary>
        /// Null when the database found no fight, in which case the map stays empty.
        /// </summary>
        public FightSetting fightSetting = null;
        private Dictionary<TileUnit, FightSpawnData> spawnInfos = new Dictionary<TileUnit, FightSpawnData>();

        /// <summary>
        /// Yields each tile and entry pair from the current map, so enumerating after
        /// ForceSetSpawnInfos sees the forced map.
        /// </summary>
        public IEnumerator<KeyValuePair<TileUnit, FightSpawnData>> GetEnumerator()
        {
            foreach (KeyValuePair<TileUnit, FightSpawnData> obj in spawnInfos)
            {
                yield return obj;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public string fightSettingKey
        {
            get
            {
                // Returns the asset name rather than FightSetting.key, or empty when there is no
                // setting.
                if (fightSetting == null)
                    return string.Empty;

                return fightSetting.name;
            }
        }

        public FightSettingInfo(FightSetting fightSetting, TileController tileCtrl)
        {
            this.fightSetting = fightSetting;
            // Order matters: the adjustment reads leader tiles from the map that CreateSpawnInfo
            // just built.
            CreateSpawnInfo(fightSetting, tileCtrl);
            AdjustSpawnInfos(fightSetting);
        }

        private void CreateSpawnInfo(FightSetting theFightSetting, TileController tileCtrl)
        {
            if (theFightSetting == null)
                return;
            
            foreach (FightSpawnData fsd in theFightSetting.charactersSetting)
            {
                // Candidates are the tiles at fsd.distanceBorder, minus tiles holding a character
                // and tiles already given to earlier entries.
                List<TileUnit> tiles = tileCtrl.GetTilesOfBorder(fsd.distanceBorder);
                tiles.RemoveAll(obj => obj.charaBase != null || spawnInfos.ContainsKey(obj));

                for (int i = 0; i < fsd.cnt; i++)
                {
                    // Running out of tiles ends placement for all remaining entries, not just this
                    // one; e.g. 5 requested on 3 free tiles places 3 and stops.
                    if (tiles.Count <= 0)
                    {
                        Debug.LogWarning("[FightSettingInfo] CreateSpawnInfo fail, no tile can use");
                        return;
                    }

                    TileUnit fetchTile = FetchTileByFightSpawnType(fsd.spawnType, tiles);
                    if (fetchTile == null)
                    {
                        Debug.LogError("[FightSettingInfo] fetchTile is null");
                        return;
                    }

                    // Removing the chosen tile from the candidates keeps two enemies of this entry
                    // off the same tile.
                    tiles.Remove(fetchTile);
                    if (spawnInfos.ContainsKey(fetchTile))
                    {
                        Debug.LogError("[FightSettingInfo] fetchTile is contains: " + fetchTile.name);
                        continue;
                    }

                    spawnInfos.Add(fetchTile, fsd);
                }
            }
        }

        /// <summary>
        /// NoNeighbor starts at a random index and walks the list once in a circle, returning the
        /// first tile with no already-placed spawn among its neighbours; e.g. with 4 tiles and
        /// start 2 it checks 2, 3, 0, 1. If every tile has such a neighbour, or for any other spawn
        /// type, it picks uniformly at random.
        /// </summary>
        private TileUnit FetchTileByFightSpawnType(FightSpawnType spawnType, List<TileUnit> srcTiles)
        {
            // 不能取鄰居
            if (spawnType == FightSpawnType.NoNeighbor)
            {
                // 隨機
                int idx = Random.Range(0, srcTiles.Count);
                for (int checkCount = 0; checkCount < srcTiles.Count; checkCount++, idx++)
                {
                    // Wrapping to 0 lets the walk cover every index exactly once.
                    if (idx >= srcTiles.Count)
                        idx = 0;

                    TileUnit fetchTile = srcTiles[idx];
                    bool neighborAllNomal = true;

                    // 判斷鄰居
                    foreach (TileUnit neighborTile in fetchTile.neighborTiles)
                    {
                        if (neighborTile == null)
                            continue;

                        // Only spawns placed so far count here; tiles holding existing characters
                        // are not checked.
                        if (spawnInfos.ContainsKey(neighborTile))
                        {
                            neighborAllNomal = false;
                            break;
                        }
                    }

                    // 有任意相鄰者, 繼續找下一個
                    if (!neighborAllNomal)
                        continue;

                    return fetchTile;
                }
            }

            // Fallback for other spawn types and for when no isolated tile exists; srcTiles is
            // non-empty because the caller checks Count first.
            int index = Random.Range(0, srcTiles.Count);
            return srcTiles[index];
        }

        /// <summary>
        /// Leaders are recorded per groupIndex; only the first leader found for a group counts, and
        /// any further leader for that group is only logged.
        /// </summary>
        private void AdjustSpawnInfos(FightSetting theFightSetting)
        {
            // 抓領頭怪資訊
            Dictionary<int, TileUnit> leaderInfos = new Dictionary<int, TileUnit>();
            foreach (KeyValuePair<TileUnit, FightSpawnData> kvp in spawnInfos)
            {
                FightSpawnData fsd = kvp.Value;
                if (fsd.isUseGroup && fsd.isLeader && fsd.groupIndex >= 0)
                {
                    if (leaderInfos.ContainsKey(fsd.groupIndex))
                    {
                        Debug.Log("[FightSetting] AdjustSpawnInfos, Has the same leader: " + theFightSetting.name);
                    }
                    else
                    {
                        leaderInfos.Add(fsd.groupIndex, kvp.Key);
                    }
                }
            }

            // 沒有小弟怪的話就不用處理
            if (leaderInfos.Count <= 0)
                return;

            // 取微調資訊
            Dictionary<TileUnit, FightSpawnData> adjustSpawnInfos = new Dictionary<TileUnit, FightSpawnData>(spawnInfos);
            // Reads the original map but writes to a copy, so moving members does not alter the
            // collection being iterated, and the copy marks tiles already taken by moved members.
            foreach (KeyValuePair<TileUnit, FightSpawnData> kvp in spawnInfos)
            {
                FightSpawnData fsd = kvp.Value;
                if (fsd.isUseGroup && fsd.groupIndex >= 0)
                {
                    // 取大哥Tile資訊
                    int groupIndex = fsd.groupIndex;
                    // Skips groups without a recorded leader; the Count check also skips any
                    // groupIndex not below the number of leaders, e.g. with leaders for groups 0
                    // and 2 only, group 2 is skipped because 2 >= 2.
                    if (groupIndex >= leaderInfos.Count || !leaderInfos.ContainsKey(groupIndex))
                        continue;

                    TileUnit leadingCharaTile = leaderInfos[groupIndex];
                    if (leadingCharaTile == null)
                        continue;

                    // 如果設定是此怪即大哥, 直接下一個
                    if (kvp.Key == leadingCharaTile)
                        continue;

                    // 抓取大哥周邊Tile,優先於隨機取到的位置
                    List<TileUnit> tileOfCanMoveTos = leadingCharaTile.GetNeighborTiles();
                    // Keeps only neighbours of the leader that hold no character and are not
                    // already in the adjusted map.
                    tileOfCanMoveTos.RemoveAll(obj => obj.charaBase != null || adjustSpawnInfos.ContainsKey(obj));

                    // If the leader has no free neighbour, the member keeps its original tile.
                    if (tileOfCanMoveTos.Count <= 0)
                    {
                        Debug.LogFormat("FightSetting] AdjustSpawnInfos, Can't Find Any tiles can use to adjust");
                        continue;
                    }

                    // 判斷大哥周邊Tile優先度, 挑選優先度最後一位
                    int idx = UnityEngine.Random.Range(0, tileOfCanMoveTos.Count);
                    // The loop replaces the pick with any tile of equal or lower
                    // aiMovablePriority, so it ends on the last tile in list order with the lowest
                    // priority, whichever random tile it started from.
                    TileUnit tileOfCanMoveTo = tileOfCanMoveTos[idx];
                    foreach (TileUnit tile in tileOfCanMoveTos)
                    {
                        if (tile.aiMovablePriority <= tileOfCanMoveTo.aiMovablePriority)
                            tileOfCanMoveTo = tile;
                    }

                    // 設定小弟怪到移動到的地方
                    adjustSpawnInfos.Remove(kvp.Key);
                    adjustSpawnInfos.Add(tileOfCanMoveTo, kvp.Value);
                }
            }

            // 重置資料
            spawnInfos = adjustSpawnInfos;
        }

        // 強制設定怪物生成的格子與設定
        public void ForceSetSpawnInfos(Dictionary<TileUnit, FightSpawnData> setSpawnInfos)
        {
            // Keeps the caller's dictionary reference, so later changes to it show in this object;
            // fightSetting is left unchanged.
            spawnInfos = setSpawnInfos;
        }
    }
}
