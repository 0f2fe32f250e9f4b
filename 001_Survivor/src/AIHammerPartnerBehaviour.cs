/*
 * Runs a melee partner that works with a hammer unit. While AIShareInfo reports a hammer, it first
 * tries to stand next to one of the hammer's combo tiles and attack, falling back to the normal
 * melee tree from AIGeneralMeleeBehaviour; without the flag it behaves exactly like that general
 * melee unit.
 */
using System.Collections.Generic;
using UnityEngine;
using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// 錘子夥伴AI
    /// 1. 優先移動到可錘子攻擊區的安全位置上，並攻擊
    /// 2. 嘗試接近HERO
    /// </summary>
    public class AIHammerPartnerBehaviour : AIGeneralMeleeBehaviour
    {
        protected override NPBehave.Node AIProcess()
        {
            // Any positive value under HAMMER_IS_LIFE enables the combo branch.
            if(AIShareInfo.instance.GetTempInt(AIHammerBehaviour.HAMMER_IS_LIFE) > 0)
            {
                return new NPBehave.Selector(
                    DoMoveAndPrepareAttackComboTile(),
                    base.AIProcess()
                    );
            }
            else
            {
                return base.AIProcess();
            }
        }

        protected NPBehave.Node DoMoveAndPrepareAttackComboTile()
        {
            // The melee method is created when the node is built and reused when the attack is
            // prepared.
            AIActionMethod actAM = meleeAction.CreateActionMethod();
            return new NPBehave.Sequence(
                // 移動到可攻擊且安全的位置
                new NPBehave.Action("DoMoveToNeightborTileWithComboTiles", () => DoMoveToNeightborTileWithComboTiles()),

                // 最後準備近戰攻擊
                new NPBehave.Action("DoPrepareMeleeAttack", () => DoPrepareMeleeAttack(actAM)));
        }

        protected bool DoMoveToNeightborTileWithComboTiles()
        {
            // Reachable tiles for this turn come from a move map over movePoint, and each
            // candidate must be in it.
            MoveMap actMap = new MoveMap(characterBase, characterBase.locationTile, movePoint);
            List<TileUnit> actTiles = new List<TileUnit>();

            List<TileUnit> tmpDangerousTiles = AIShareInfo.instance.GetDangerousTiles();
            List<TileUnit> tmpComboTiles = AIShareInfo.instance.GetComboTiles();
            
            // Candidates are empty neighbours of each combo tile that are reachable and not on the
            // shared dangerous list; a tile next to two combo tiles is added twice, which doubles
            // its chance in the random pick.
            for (int q = 0; q < tmpComboTiles.Count; ++q)
            {
                TileUnit comboTile = tmpComboTiles[q];
                if (comboTile == null)
                    continue;

                // 找可以使用攻擊的濱鄰地圖版塊
                foreach (TileUnit unit in comboTile.neighborTiles)
                {
                    if (unit == null || unit.charaBase != null)
                        continue;

                    // 檢查pos是否是可執行位置
                    if (!tmpDangerousTiles.Contains(unit) && actMap.Contains(unit))
                    {
                        actTiles.Add(unit);
                    }

                }
            }

            if (actTiles == null || actTiles.Count <= 0)
            {
                Debug.Log("[AI] DoMoveToNeightborTileWithComboTiles fail, dstTile is null");
                // Returning false fails the sequence, so the selector falls back to the base melee
                // tree.
                return false;
            }

            // The destination is drawn at random from the list entries, and ExecuteMove starts at
            // once inside this action instead of through a move node.
            int index = Random.Range(0, actTiles.Count);
            TileUnit dstTile = actTiles[index];
            Debug.LogFormat("[AI] DoMoveToNeightborTileWithComboTiles [{0}] goto [{1}]", gameObject.name, dstTile.name);

            ExecuteMove(actMap, dstTile);
            return true;
        }
    }

}
