using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Shared part of the AI attacks. An attack picks a tile inside its select area, builds the
    /// AttackExecuteMap of its execute area from there, and hits that map when the enemy's turn
    /// comes. The map follows the enemy if it is moved, and turns round with SwapAttackDirect.
    /// </summary>
    public abstract class AIActionAttackBase : AIActionBase
    {
        [Header("攻擊")]
        [SerializeField] protected SelectArea selectArea = new SelectArea(SelectAreaType.Circle);
        [SerializeField] protected ExecuteArea executeArea = new ExecuteArea(ExecuteAreaType.Single);
        [SerializeField] protected int attackPower = 1;
        [SerializeField] protected float attackDifficultyRate;
        [SerializeField] protected int attackCount = 1;

        /// <summary>
        /// Tiles the prepared attack hits; null when no attack is waiting (it is cleared once the
        /// attack is carried out).
        /// </summary>
        public AttackExecuteMap prepareMap { get; private set; }
        protected AIActionMethod prepareMethod;

        protected virtual AIActionMethodType methodType { get { return AIActionMethodType.Melee; } }
        /// <summary>
        /// A strict attack is prepared only when the target itself is inside the select area; the
        /// others aim at the selectable tile closest to it.
        /// </summary>
        protected virtual bool isStrictTarget { get { return false; } }
        protected override bool isShowTitleOnExecute { get { return false; } }

        public virtual AIActionMethod CreateActionMethod()
        {
            return new AIActionMethod(this.selectArea, this.executeArea);
        }

        /// <summary>
        /// Returns a map even when nothing can be selected; it then aims at dstTile itself.
        /// </summary>
        public virtual AttackExecuteMap CreateExecuteMap(TileUnit srcTile, TileUnit dstTile, AIActionMethod actMethod)
        {
            TileUnit aimTile = this.FindDstTile(srcTile, dstTile, actMethod.selectArea);
            return new AttackExecuteMap(srcTile, aimTile != null ? aimTile : dstTile, actMethod.executeArea);
        }

        public bool DoPrepareAction(TileUnit srcTile, TileUnit dstTile, AIActionMethod actMethod)
        {
            if (srcTile == null || dstTile == null || actMethod == null)
            {
                return false;
            }
            if (this.isStrictTarget && !new AttackSelectMap(srcTile, actMethod.selectArea, null).Contains(dstTile))
            {
                return false;
            }
            this.DoPrepareAction(this.CreateExecuteMap(srcTile, dstTile, actMethod), actMethod);
            return true;
        }

        /// <summary>
        /// The attacker's tile and the hit tiles are shared with the other enemies, which keep out
        /// of the hit tiles and spread around the attacked hero.
        /// </summary>
        public void DoPrepareAction(AttackExecuteMap executeMap, AIActionMethod actMethod)
        {
            this.prepareMethod = actMethod;
            this.prepareMap = executeMap;

            AIShareInfo shareInfo = AIShareInfo.instance;
            shareInfo.AddTilesToPreAttTiles(new List<TileUnit> { executeMap.srcTile });
            shareInfo.AddTilesToDangerousTiles(executeMap.GetTiles());

            this.SetAsPrepareAction();
        }

        /// <summary>
        /// aimTile itself when selectable; otherwise the selectable tile closest to it that holds
        /// no ally (the hit would land on the ally), or with no aim the first tile holding someone
        /// this character can attack. Null if none.
        /// </summary>
        protected TileUnit FindDstTile(TileUnit srcTile, TileUnit aimTile, SelectArea area)
        {
            AttackSelectMap selectMap = new AttackSelectMap(srcTile, area, null);
            if (aimTile != null && selectMap.Contains(aimTile))
            {
                return aimTile;
            }

            TileUnit bestTile = null;
            int bestDist = 0;
            foreach (MapUnit unit in selectMap)
            {
                if (unit.tile == null || unit.tile == srcTile)
                {
                    continue;
                }
                CharacterBase chara = unit.tile.charaBase;
                if (chara != null && !this.characterBase.CanAttack(chara))
                {
                    continue;
                }
                if (aimTile == null)
                {
                    if (chara != null)
                    {
                        return unit.tile;
                    }
                    continue;
                }
                int dist = unit.tile.GetHexDistance(aimTile);
                if (bestTile == null || dist < bestDist)
                {
                    bestTile = unit.tile;
                    bestDist = dist;
                }
            }
            return bestTile;
        }

        protected virtual AttackExecuteMap CreatePrepareMap(TileUnit srcTile, TileUnit dstTile)
        {
            return new AttackExecuteMap(srcTile, dstTile, this.prepareMethod.executeArea);
        }

        /// <summary>
        /// Builds the map again from where the enemy stands now: a moved enemy keeps the direction
        /// and distance of a straight aim, one aiming at its own tile keeps doing so, and any other
        /// aim stays on its tile. False when the aim falls off the board.
        /// </summary>
        private bool RefreshPrepareMap()
        {
            TileUnit srcTile = this.characterBase.locationTile;
            if (srcTile == null)
            {
                return false;
            }
            TileUnit oldSrcTile = this.prepareMap.srcTile;
            TileUnit dstTile = this.prepareMap.dstTile;
            if (srcTile != oldSrcTile)
            {
                if (oldSrcTile == dstTile)
                {
                    dstTile = srcTile;
                }
                else if (TileUnit.GetTileDeltaHexDirect(oldSrcTile, dstTile).HasValue)
                {
                    dstTile = TileUnit.GetNewDstTileByDirect(oldSrcTile, dstTile, srcTile, true);
                }
                if (dstTile == null)
                {
                    return false;
                }
            }
            this.prepareMap = this.CreatePrepareMap(srcTile, dstTile);
            return true;
        }

        public override void UpdatePrepareAction(AIUpdatePrepareActionStatus status)
        {
            if (this.prepareMap == null)
            {
                return;
            }
            this.RecyclePrepareSymbols();
            this.RefreshPrepareMap();
            this.ShowPrepareSymbols();
        }

        /// <summary>
        /// The caller shows the symbols again once the swap has played.
        /// </summary>
        public override void SwapAttackDirect()
        {
            if (this.prepareMap == null || this.prepareMap.srcTile == this.prepareMap.dstTile)
            {
                return;
            }
            TileUnit dstTile = TileUnit.GetNewDstTileByNegativeHexDirect(this.prepareMap.srcTile, this.prepareMap.dstTile, true);
            if (dstTile == null)
            {
                return;
            }
            this.RecyclePrepareSymbols();
            this.prepareMap = this.CreatePrepareMap(this.prepareMap.srcTile, dstTile);
        }

        #region damage
        protected virtual int GetAttackPower()
        {
            return Mathf.Max(0, this.attackPower + Mathf.RoundToInt(this.osn.difficultyLv * this.attackDifficultyRate));
        }

        protected override int GetDescValue()
        {
            return this.GetAttackPower();
        }

        protected virtual AttackDamageCalculator CreateDamageCalculator()
        {
            return new AttackDamageCalculator(this.GetAttackPower(), this.methodType == AIActionMethodType.Range, this.characterBase, null);
        }

        public override int GetPrepareDamageTo(CharacterBase dstChar)
        {
            if (this.prepareMap == null || dstChar == null || dstChar.locationTile == null)
            {
                return 0;
            }
            if (!this.characterBase.CanAttack(dstChar) || !this.prepareMap.Contains(dstChar.locationTile))
            {
                return 0;
            }
            return AttackDamageCalculator.GetAttackDamageForAI(this.GetAttackPower(), this.characterBase, dstChar) * this.attackCount;
        }
        #endregion

        #region execute
        protected override CharacterExecuteResult Execute(VisualActionsCommand visualCmd)
        {
            if (this.prepareMap == null || !this.RefreshPrepareMap())
            {
                return null;
            }
            AttackDamageCalculator attDmgCalculator = this.CreateDamageCalculator();
            CharacterExecuteResult result = null;
            for (int i = 0; i < this.attackCount && !this.characterBase.isDead; i++)
            {
                result = MergeResult(result, this.ExecuteAttack(visualCmd, attDmgCalculator));
            }
            this.prepareMap = null;
            return result;
        }

        protected virtual CharacterExecuteResult ExecuteAttack(VisualActionsCommand visualCmd, AttackDamageCalculator attDmgCalculator)
        {
            return this.osn.executeSystem.attack.ExecuteAttackAI(visualCmd, this.characterBase, this.prepareMap.dstTile, this.prepareMap, attDmgCalculator, this.actionVisual);
        }

        private static CharacterExecuteResult MergeResult(CharacterExecuteResult total, CharacterExecuteResult add)
        {
            if (total == null || add == null)
            {
                return total != null ? total : add;
            }
            total.dieList.AddRange(add.dieList);
            total.targetList.AddRange(add.targetList);
            total.returnAttackList.AddRange(add.returnAttackList);
            total.totalAttackDmg += add.totalAttackDmg;
            total.totalReturnDmg += add.totalReturnDmg;
            total.successOfAttack += add.successOfAttack;
            total.isSuccessAttack |= add.isSuccessAttack;
            total.isSuccessHit |= add.isSuccessHit;
            total.addStunCardCnt += add.addStunCardCnt;
            total.excecuteCount += add.excecuteCount;
            total.UpdateOnceMaxDmg(add.onceMaxDmg);
            return total;
        }
        #endregion

        #region symbols
        public override void ShowPrepareSymbols()
        {
            base.ShowPrepareSymbols();
            if (this.prepareMap == null)
            {
                return;
            }
            SymbolController symbolCtrl = this.osn.symbolCtrl;
            int damage = AttackDamageCalculator.GetAttackDamageForAI(this.GetAttackPower(), this.characterBase, null);
            this.characterBase.ShowAttackNum(damage, this.methodType, this.prepareStopType, this.attackCount);

            bool isThird = this.prepareMethod.executeArea.isThird;
            foreach (MapUnit unit in this.prepareMap)
            {
                this.AddSymbol(symbolCtrl.ShowEnemyPrepareAtt(unit.tile.transform.position), symbolCtrl.RecycleEnemyPrepareAtt);
                if (isThird && unit.HasUnitType(MapUnitType.Last))
                {
                    this.ShowPathSymbols(symbolCtrl, this.prepareMap.srcTile, unit.tile);
                }
            }
            if (!isThird)
            {
                this.ShowPathSymbols(symbolCtrl, this.prepareMap.srcTile, this.prepareMap.dstTile);
            }
        }

        /// <summary>
        /// Melee marks the direction at the attacker; range and charge draw the line to the target.
        /// Nothing is drawn when the two tiles are not on one hex line.
        /// </summary>
        protected virtual void ShowPathSymbols(SymbolController symbolCtrl, TileUnit srcTile, TileUnit dstTile)
        {
            int distance;
            HexDirect? direct = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile, out distance);
            if (!direct.HasValue)
            {
                return;
            }
            Color color = GameColorData.instance.COLOR_CHARA_ENEMY;
            if (this.methodType == AIActionMethodType.Melee)
            {
                this.AddSymbol(symbolCtrl.ShowMeleeDirect(srcTile.transform.position, color, direct.Value), symbolCtrl.RecycleMeleeDirect);
                return;
            }
            foreach (MapUnit unit in new DirectMap(srcTile, direct.Value, distance))
            {
                SymbolDirectType type = SymbolDirectType.Link;
                if (unit.tile == srcTile) type = SymbolDirectType.Start;
                else if (unit.tile == dstTile) type = SymbolDirectType.End;

                Vector3 pos = unit.tile.transform.position;
                if (this.methodType == AIActionMethodType.Charge)
                {
                    this.AddSymbol(symbolCtrl.ShowChargePath(pos, color, direct.Value, type), symbolCtrl.RecycleChargePath);
                }
                else
                {
                    this.AddSymbol(symbolCtrl.ShowPrepareDirect(pos, color, direct.Value, type), symbolCtrl.RecyclePrepareDirect);
                }
            }
        }

        protected void ShowParabolaSymbols(SymbolController symbolCtrl, TileUnit srcTile, TileUnit dstTile)
        {
            if (srcTile == dstTile)
            {
                return;
            }
            Color color = GameColorData.instance.COLOR_CHARA_ENEMY;
            HexDirect direct = TileUnit.GetTileHexDirect(srcTile.transform.position, dstTile.transform.position);
            this.AddSymbol(symbolCtrl.ShowParabola(srcTile.transform.position, direct, SymbolDirectType.Start, color), symbolCtrl.RecycleParabolaObject);
            this.AddSymbol(symbolCtrl.ShowParabola(dstTile.transform.position, TileUnit.GetNegativeHexDirect(direct), SymbolDirectType.End, color), symbolCtrl.RecycleParabolaObject);
        }

        public override void ShowPrepareAction()
        {
            if (this.prepareMap == null)
            {
                return;
            }
            SymbolController symbolCtrl = this.osn.symbolCtrl;
            foreach (MapUnit unit in this.prepareMap)
            {
                symbolCtrl.ShowSelectTile(unit.tile.transform.position, SymbolTileSelectType.EnemyAttack);
                CharacterBase chara = unit.tile.charaBase;
                int damage = this.GetPrepareDamageTo(chara);
                if (damage > 0)
                {
                    symbolCtrl.ShowDamageNumber(chara.transform.position, damage, GameColorData.instance.COLOR_AI_ATTACK_SELECT);
                }
            }
        }
        #endregion
    }
}
