/*
 * Base for the per-action tile maps. Init copies the acting character, its current tile, card
 * flags, action method and arena info out of a CharacterAction and builds the damage calculator.
 * Each subclass's CreateMap then fills map with units tagged by MapUnitType; ShowMap paints those
 * tags, ShowReadyMapAndAddPreMoveChars previews what choosing one tile would do, and DoAction
 * carries it out through the execute system. A move preview really relocates the character and
 * records its old tile in preMoveChars; ResumePreMoveChars puts it back, while HideReadyMap only
 * clears symbols. Init must run before CreateMap, and CreateMap before any method that reads map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survivor
{
    public abstract class ActionMapBase
    {
        /// <summary>
        /// Maps a character to the tile it stood on before a preview move; entries exist only
        /// between AddPreMoveChar and the next ResumePreMoveChars.
        /// </summary>
        protected Dictionary<CharacterBase, TileUnit> preMoveChars = new Dictionary<CharacterBase, TileUnit>();

        public abstract void CreateMap();
        public abstract DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd);

        protected CharacterBase charaBase;
        protected TileUnit srcTile;
        protected UsingCardFlags usingCardFlags;
        protected UsingActionMethod usingActMethod;
        protected ArenaInfo arenaInfo;

        protected MapBase map;
        protected AttackDamageCalculator attDmgCalculator;

        protected GamePlayController gamePlayCtrl;

        protected SymbolController symbolCtrl;
        protected CharacterExecuteSystem executeSystem;

        public virtual void Init(GamePlayController gamePlayCtrl, CharacterAction charaAct)
        {
            this.gamePlayCtrl = gamePlayCtrl;
            symbolCtrl = gamePlayCtrl.symbolCtrl;
            executeSystem = gamePlayCtrl.executeSystem;

            charaBase = charaAct.charaBase;
            // Captured once here, so srcTile keeps pointing at the starting tile even while a
            // preview move has shifted the character's locationTile.
            srcTile = charaAct.charaBase.locationTile;
            usingCardFlags = charaAct.usingCardFlags;
            usingActMethod = charaAct.usingActMethod;
            arenaInfo = charaAct.arenaInfo;
            bool isRange = false;
            // If either range flag is set, the calculator is built with isRange true; with neither
            // set it gets false.
            if (usingCardFlags.HasFlag(CardFlagType.IsRangeAttDirect) || usingCardFlags.HasFlag(CardFlagType.IsRangeAttParabola))
            { isRange = true; }
            CardController cardCtrl = gamePlayCtrl.cardCtrl;
            attDmgCalculator = new AttackDamageCalculator(usingActMethod.attackPower,
                isRange, charaBase, usingCardFlags, charaAct.arenaInfo, cardCtrl,
                charaAct.usingEquipment);
        }
        public virtual void Validate(string className)
        {
        }
        //顯示地圖
        public virtual void ShowMap(bool disable)
        {
            Color moveColor = GameColorData.instance.COLOR_MOVE;
            Color attColor = GameColorData.instance.COLOR_ATTACK;
            // With disable set, every tile is drawn only as a range marker in the move or attack
            // colour. Otherwise the source tile and selectable tiles get the stronger action
            // markers, and range-only tiles keep range markers.
            if (disable)
            {
                // Move tags are tested before attack tags, so a unit carrying both is painted as
                // move range.
                foreach (var mapUnit in map)
                {
                    //如果有可移動的單位
                    if (mapUnit.HasUnitType(MapUnitType.Movable, MapUnitType.MoveRange, MapUnitType.Passable))
                    {
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position, TileFlagType.TileActionRange, moveColor);
                    }
                    //如果有可攻擊的單位
                    else if (mapUnit.HasUnitType(MapUnitType.Actionable, MapUnitType.ActionRange))
                    {
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position, TileFlagType.TileAttackRange, attColor);
                    }
                }
            }
            //顯示可移動與可攻擊的目標
            else
            {
                foreach (var mapUnit in map)
                {
                    // The source tile is handled before the other branches: it gets an attack
                    // marker when actionable and a move-range marker otherwise, and continue keeps
                    // it from also getting a TileAction marker.
                    if (mapUnit.tile == srcTile)
                    {
                        if (mapUnit.HasUnitType(MapUnitType.Actionable))
                        {
                            symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                                TileFlagType.TileAttack, attColor);
                        }
                        else
                        {
                            symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                                TileFlagType.TileActionRange, moveColor);
                        }
                        continue;
                    }
                    else if (mapUnit.HasUnitType(MapUnitType.Movable))
                    {
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                            TileFlagType.TileAction, moveColor);
                    }
                    else if (mapUnit.HasUnitType(MapUnitType.Actionable))
                    {
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                            TileFlagType.TileAttack, attColor);
                    }
                    else if (mapUnit.HasUnitType(MapUnitType.MoveRange, MapUnitType.Passable))
                    {
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                            TileFlagType.TileActionRange, moveColor);
                    }
                    else if (mapUnit.HasUnitType(MapUnitType.ActionRange))
                    {
                        symbolCtrl.ShowTileType(mapUnit.tile.transform.position,
                            TileFlagType.TileAttackRange, attColor);
                    }
                }
            }
        }
        public virtual void HideMap()
        {
            symbolCtrl.RecycleAllTileType();
        }
        //預顯示 可攻擊/移動的區域 以及必須使用的準備動作中 會連帶 增加移動或攻擊範圍等等.....
        public virtual bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            // Returns true only when a preview was drawn. Tiles outside the map, the character's
            // own tile as a move target, and tiles with neither tag give false.
            MapUnit dstUnit = map.GetMapUnit(dstTile);
            if (dstUnit == null) { return false; }

            //如果 dstUnit for移動
            if (dstUnit.HasUnitType(MapUnitType.Movable))
            {
                if (dstUnit.tile == srcTile) return false;
                // 顯示可提示箭頭 + 可移動的路徑 + 附加在可顯示預顯示地圖中
                symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.Move);

                // 顯示陷阱
                if (dstTile.HasTrap()) symbolCtrl.ShowTrapHit(dstTile.transform.position);

                //顯示 方向箭頭 與 計算數值顯示(顯示剩餘值)
                ShowMovePathSymbols(dstUnit);
                // The move branch repeats DoShowReadyMove's steps and then relocates the
                // character. ResumePreMoveChars has to run before the next preview, or the next
                // AddPreMoveChar for the same character is refused.
                AddPreMoveChar(charaBase, dstUnit.tile);
                return true;
            }
            //如果是可攻擊
            else if (dstUnit.HasUnitType(MapUnitType.Actionable))
            {
                //顯示所有受影響的結果
                DoShowReadyAttack(srcTile, dstTile);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same move preview as the move branch of ShowReadyMapAndAddPreMoveChars, without its
        /// checks. BackActionMap uses it to add a second move preview after the attack preview.
        /// </summary>
        protected void DoShowReadyMove(MapUnit dstUnit)
        {
            TileUnit dstTile = dstUnit.tile;
            // 顯示可提示箭頭 + 可移動的路徑 + 附加在可顯示預顯示地圖中
            symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.Move);

            // 顯示陷阱
            if (dstTile.HasTrap()) symbolCtrl.ShowTrapHit(dstTile.transform.position);

            //顯示 方向箭頭 與 計算數值顯示(顯示剩餘值)
            ShowMovePathSymbols(dstUnit);
            AddPreMoveChar(charaBase, dstTile);
        }

        /// <summary>
        /// Draws the attack preview for the execution area aimed from theSrcTile at theDstTile:
        /// trajectory symbols first, then for every tile in that area a selection marker and the
        /// damage number (ShowDamageNumber skips empty tiles). It also adds a push arrow when the
        /// card pushes, and a trap hit unless the card is flagged IsNotAttack.
        /// </summary>
        protected void DoShowReadyAttack(TileUnit theSrcTile, TileUnit theDstTile)
        {
            ShowParabolaSymbol(theSrcTile, theDstTile);
            AttackExecuteMap attExeMap = new AttackExecuteMap(theSrcTile, theDstTile,
                usingActMethod.executeArea);
            if (attExeMap == null) return;
            // Third areas draw a straight line to each tile tagged Last instead of a single line
            // to theDstTile.
            if (usingActMethod.executeArea.isThird)
            { ShowThirdDirectSymbol(theSrcTile, attExeMap); }
            else
            { ShowDirectSymbol(theSrcTile, theDstTile); }
            bool isNotAttack = usingCardFlags.HasFlag(CardFlagType.IsNotAttack);
            bool isPush = usingCardFlags.HasFlag(CardFlagType.Push);
            foreach (var mapUnit in attExeMap)
            {
                CharacterBase dstChar = mapUnit.tile.charaBase;
                symbolCtrl.ShowSelectTile(mapUnit.tile.transform.position, SymbolTileSelectType.Attack);
                ShowDamageNumber(dstChar);
                if (isPush) ShowPushSymbol(mapUnit);
                if (!isNotAttack)
                {
                    if (mapUnit.tile.HasTrap()) symbolCtrl.ShowTrapHit(mapUnit.tile.transform.position);
                }
            }

        }

        /// <summary>
        /// Moves srcChar onto preDstTile for real (location, position and sorting layer) so the
        /// preview shows the board after the move, storing the original tile first. A character
        /// already in preMoveChars is refused with an error log, so an intermediate tile can never
        /// overwrite the stored original.
        /// </summary>
        protected virtual void AddPreMoveChar(CharacterBase srcChar, TileUnit preDstTile)
        {
            if (preMoveChars.ContainsKey(srcChar))
            { Debug.LogError("[ActionMapBase] AddPreMoveChar fail, preMoveChar is still in dic"); return; }
            //最原始位置
            TileUnit srcTile_ = srcChar.locationTile;

            //將單位資訊存至 暫存空間，並將單位當前位置 清空 且 指定至 即將想要移動的目標 tileUnit (先行移動)
            preMoveChars.Add(srcChar, srcTile_);
            srcChar.ResetLocationTile(preDstTile);

            //設定 srcChar 移動到指定位置, 並且將圖層與階層順序一併做改變 
            srcChar.SetPostion(preDstTile);
            srcChar.SetViewSortingLayer(preDstTile);

            //單位原始位置與 即將移動位置都要更新視覺化圖示
            srcTile_.UpdateItemView();
            preDstTile.UpdateItemView();
        }

        // 結束預顯示
        public virtual bool ResumePreMoveChars()
        {
            // Moves every recorded character back. Returns true if at least one was restored, and
            // false when nothing was previewed.
            bool isActive = false;
            //還原之前預顯示的移動
            foreach (KeyValuePair<CharacterBase, TileUnit> preMoveData in preMoveChars)
            {
                // 取出 可移動的單位在地圖上的當前位置 跟 預計要移動到哪一個位置
                TileUnit srcTile = preMoveData.Key.locationTile;
                TileUnit preDstTile = preMoveData.Value;

                preMoveData.Key.ResetLocationTile(preDstTile);

                //設定單位該有的位置與圖層階層
                preMoveData.Key.SetPostion(preDstTile);
                preMoveData.Key.SetViewSortingLayer(preDstTile);

                //更新 tileUnit 的 item 視覺化
                srcTile.UpdateItemView();
                preDstTile.UpdateItemView();

                isActive = true;
            }
            //刪除字典
            preMoveChars.Clear();
            return isActive;
        }
        /// <summary>
        /// Clears every kind of preview symbol the show methods draw. It leaves preMoveChars
        /// untouched, so pre-moved characters stay moved until ResumePreMoveChars.
        /// </summary>
        public virtual void HideReadyMap()
        {
            symbolCtrl.RecycleAllPlayerDirect();
            symbolCtrl.RecycleAllPlayerParabola();
            symbolCtrl.HideAllMovePath();
            symbolCtrl.RecycleAllSymbolNumbers();
            symbolCtrl.RecycleAllSelectTile();
            symbolCtrl.RecycleAllPush();
            symbolCtrl.RecycleAllSwap();
            symbolCtrl.RecycleAllStaticText();
            symbolCtrl.RecycleAllTrapHit();
        }
        /// <summary>
        /// The base version has nothing to warn about and runs callback at once.
        /// </summary>
        public virtual void TryDoWarning(TileUnit dstTile, Action callback)
        {
            callback();
        }
        /// <summary>
        /// Decides whether dstChar shows a damage number. A non-attack card shows one only with
        /// AddDmgByIgnite. An attack card shows one unless the target carries Dodge, in which case
        /// a Dodge text is placed on its tile instead.
        /// </summary>
        protected virtual void ShowDamageNumber(CharacterBase dstChar)
        {
            if (dstChar == null) return;
            bool isDodge = false;
            //迴避 動畫顯示
            bool isNotAttack = usingCardFlags.HasFlag(CardFlagType.IsNotAttack);
            UsingCharacterFlags usingCharaFlags = dstChar.usingCharaFlags;
            if (usingCharaFlags != null)
                isDodge = usingCharaFlags.HasFlag(CharacterFlagType.Dodge);

            //一般攻擊情況下 持續燃燒傷害，要顯示該數值
            bool isDisplayDmg = false;

            if (isNotAttack)
            {
                isDisplayDmg = false;
                if (usingCardFlags.HasFlag(CardFlagType.AddDmgByIgnite))
                    isDisplayDmg = true;
            }
            else
            {
                isDisplayDmg = true;
                //迴避 動畫顯示
                if (isDodge)
                {
                    Vector3 position = dstChar.transform.position;
                    // Falls back to the character's own transform when it has no tile.
                    if (dstChar.locationTile != null)
                        position = dstChar.locationTile.transform.position;

                    //圖示顯示在地板上(tile)
                    string str = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.Dodge);
                    symbolCtrl.ShowStaticText(position, str);
                    isDisplayDmg = false;
                }
            }
            if (isDisplayDmg)
            {
                // The number shown is GetOnceMaxDmg of the per-target damage and the card's
                // multi-attack count, not the bare GetDamage result.
                int modifyValue = usingCardFlags.GetMultiAttackCount();
                int dmgValue = attDmgCalculator.GetDamage(dstChar);
                int dmgMaxValue = attDmgCalculator.GetOnceMaxDmg(dmgValue, modifyValue);
                symbolCtrl.ShowDamageNumber(dstChar.transform.position, dmgMaxValue, GameColorData.instance.COLOR_ATTACK);
            }
        }
        protected virtual void ShowHealNumber(CharacterBase dstChar, int healPower)
        {
            if (dstChar == null) return;
            //如果數值為 0 就不要顯示
            if (healPower == 0) return;
            symbolCtrl.ShowHealNumber(dstChar.transform.position, healPower);
        }
        //顯示移動路徑的箭頭
        protected virtual void ShowMovePathSymbols(MapUnit dstUnit)
        {
            // The path is computed over this map's units, ending at dstUnit.
            List<TileUnit> path = new MovablePath(map.mapUnits).GetPath(dstUnit);
            symbolCtrl.ShowMovePath(path);
        }
        protected virtual void ShowPushSymbol(MapUnit unit)
        {
            // A push arrow is drawn only for an occupied tile whose character can be pushed and
            // whose unit carries a push direction.
            if (unit == null) return;
            if (unit.tile.charaBase == null) return;
            if (!unit.tile.charaBase.CanBePush()) return;
            if (unit.pushToDirect == null) return;
            symbolCtrl.ShowPush(unit.tile.transform.position,
                unit.pushToDirect.Value, GameColorData.instance.COLOR_ATTACK);
        }
        protected virtual void ShowDirectSymbol(TileUnit srcTile, TileUnit dstTile)
        {
            // Only direct-fire cards get the line. The direction lookup also returns range, which
            // sizes the DirectMap; when no direction is found, nothing is drawn.
            if (!usingCardFlags.HasFlag(CardFlagType.IsRangeAttDirect))
                return;
            int range;
            HexDirect? direct = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile, out range);
            if (!direct.HasValue) return;
            DirectMap directMap = new DirectMap(srcTile, direct.Value, range, true);
            Color color = Color.yellow;
            // Segment types: Start on srcTile, End on dstTile, Link on every other tile of the
            // line.
            foreach (var mapUnit in directMap)
            {
                if (mapUnit.tile == srcTile)
                    symbolCtrl.ShowPlayerDirect(srcTile.transform.position, color,
                        direct.Value, SymbolDirectType.Start);
                else if (mapUnit.tile == dstTile)
                    symbolCtrl.ShowPlayerDirect(mapUnit.tile.transform.position, color,
                        direct.Value, SymbolDirectType.End);
                else
                    symbolCtrl.ShowPlayerDirect(mapUnit.tile.transform.position, color,
                        direct.Value, SymbolDirectType.Link);
            }
        }

        protected virtual void ShowThirdDirectSymbol(TileUnit srcTile, AttackExecuteMap executeMap)
        {
            if (!usingCardFlags.HasFlag(CardFlagType.IsRangeAttDirect))
                return;
            foreach (var mapUnit in executeMap)
            {
                if (mapUnit.HasUnitType(MapUnitType.Last))
                {
                    TileUnit dstTile = mapUnit.tile;
                    ShowDirectSymbol(srcTile, dstTile);
                }
            }
        }

        protected virtual void ShowParabolaSymbol(TileUnit srcTile, TileUnit dstTile)
        {
            if (!usingCardFlags.HasFlag(CardFlagType.IsRangeAttParabola))
                return;
            // Two arcs: the start arc on srcTile facing dstTile, and the end arc on dstTile facing
            // the reverse direction.
            HexDirect direct = TileUnit.GetTileHexDirect(srcTile.transform.position, dstTile.transform.position);
            Vector3 startPos = srcTile.transform.position;
            symbolCtrl.ShowPlayerParabola(startPos, direct, SymbolDirectType.Start, Color.yellow);
            HexDirect reverseDirect = TileUnit.GetNegativeHexDirect(direct);
            Vector3 endPos = dstTile.transform.position;
            symbolCtrl.ShowPlayerParabola(endPos, reverseDirect, SymbolDirectType.End, Color.yellow);
        }
        //播放動畫過場
        protected virtual IEnumerator PlayActionVisual(TileUnit dstTile, ActionVisual actVisual)
        {
            if (actVisual == null) yield break;
            AudioController audioCtrl = gamePlayCtrl.audioCtrl;
            EffectController effCtrl = gamePlayCtrl.effectCtrl;
            Vector3 execDirect = (dstTile.transform.position - srcTile.transform.position).normalized;

            //開啟效果，並且調整方向
            audioCtrl.PlaySFX(actVisual.actionSFX);
            audioCtrl.PlaySFX(actVisual.underSFX);
            Vector3 pos = srcTile.transform.position;
            effCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, pos, execDirect);
            effCtrl.PlayActionEffectIOP(actVisual.underActEffIOP, pos, execDirect);
            yield return null;
        }
    }

}
