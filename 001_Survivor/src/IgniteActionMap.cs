/*
 * Targets and runs an ignite action. CreateMap marks the tiles around the source as Actionable
 * when their occupant is Burning, and as ActionRange otherwise. The preview highlights the target,
 * shows damage and labels every other character that GetLinkers returns. DoAction reads the
 * target's first Burning flag, adds that flag's data and amount to each linked character at once,
 * and keeps only those where the add succeeded. It then attacks the target and queues a coroutine
 * that shows the spread group by group. The flags change when DoAction runs, but the effects, text
 * and flag views only update when the queued visuals play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class IgniteActionMap : ActionMapBase
    {
        /// <summary>
        /// Every tile of the CircleMap built around srcTile goes into the map. Empty tiles and
        /// tiles whose occupant lacks the Burning flag can be seen but not chosen.
        /// </summary>
        public override void CreateMap()
        {
            map = new MapBase();
            map.Init(srcTile, null);
            CircleMap circleMap = new CircleMap(srcTile, 1, -1);
            foreach(MapUnit mapUnit in circleMap)
            {
                TileUnit dstTile = mapUnit.tile;
                CharacterBase chara = mapUnit.tile.charaBase;
                if(chara == null)
                {
                    map.AddorUpdateMapUnit(dstTile, -1, MapUnitType.ActionRange);
                    continue;
                }

                if(!chara.usingCharaFlags.HasFlag(CharacterFlagType.Burning))
                {
                    map.AddorUpdateMapUnit(dstTile, -1, MapUnitType.ActionRange);
                    continue;
                }
                map.AddorUpdateMapUnit(dstTile, -1, MapUnitType.Actionable);
            }
        }

        /// <summary>
        /// Returns false unless the tile is Actionable and occupied. The linked characters are
        /// recomputed here, separately from DoAction, and the target itself is skipped if it
        /// appears among them.
        /// </summary>
        public override bool ShowReadyMapAndAddPreMoveChars(TileUnit dstTile)
        {
            MapUnit mapUnit = map.GetMapUnit(dstTile);

            if (mapUnit == null)
            {
                return false;
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                return false;
            }

            CharacterBase chara = dstTile.charaBase;
            if (chara == null)
            {
                return false;
            }

            symbolCtrl.ShowSelectTile(dstTile.transform.position, SymbolTileSelectType.Attack);
            ShowDamageNumber(dstTile.charaBase);

            List<List<IgniteLinkerGroup>> linkers = this.GetLinkers(chara);
            foreach (List<IgniteLinkerGroup> linker in linkers)
            {
                foreach(IgniteLinkerGroup igniteLinkerGroup in linker)
                {
                    CharacterBase linkerChar = igniteLinkerGroup.character;
                    if(linkerChar == chara)
                    {
                        continue;
                    }

                    TileUnit linkerTile = linkerChar.locationTile;
                    if(linkerTile == null)
                    {
                        continue;
                    }

                    string burnStr = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.IgniteBurn);
                    symbolCtrl.ShowStaticText(linkerTile.transform.position, burnStr);
                }
            }

            return true;
        }

        public override DoActionResultBundle DoAction(TileUnit dstTile, VisualActionsCommand visualActsCmd)
        {
            MapUnit mapUnit = map.GetMapUnit(dstTile);

            if (mapUnit == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            if (!mapUnit.HasUnitType(MapUnitType.Actionable))
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            // Despite its name, this is the character on the target tile, not the actor.
            CharacterBase srcChar = dstTile.charaBase;
            if (srcChar == null || dstTile == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            // burningがなければ実行しない
            List<CharacterFlagInfo> burnings = srcChar.usingCharaFlags.GetFlagInfos(CharacterFlagType.Burning);
            if(burnings == null || burnings.Count <= 0)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }
            // Only the first Burning entry is used, and its data and amount are what spread to the
            // linked characters.
            CharacterFlagInfo burning = burnings[0];
            if(burning == null)
            {
                return new DoActionResultBundle(DoActionResult.NotIncludeActionMap);
            }

            // linkersとして動作する通常burningが侵食する
            List<List<IgniteLinkerGroup>> linkers = this.GetLinkers(srcChar);
            CharacterFlagData addFlagData = burning.data;
            int addAmount = burning.amount;
            for (int i = 0; i < linkers.Count; i++)
            {
                List<IgniteLinkerGroup> linker = linkers[i];

                // Walks backwards because groups are removed while looping. Removing item j shifts
                // only items already visited, so no group is skipped.
                for (int j = linker.Count - 1; j >= 0; j--)
                {
                    IgniteLinkerGroup linkerGroup = linker[j];

                    if (linkerGroup.character == srcChar)
                    {
                        linker.Remove(linkerGroup);
                        continue;
                    }

                    // 侵食できるburning量を確認する
                    linkerGroup.addAmount = linkerGroup.character.usingCharaFlags.AddNewFlag(addFlagData, addAmount);
                    if (!linkerGroup.character.usingCharaFlags.IsSuccessAddNewFlag(linkerGroup.addAmount))
                    {
                        // Groups whose add failed are dropped, so they get no effect or text
                        // later.
                        linker.Remove(linkerGroup);
                        continue;
                    }
                }
            }

            // 焼く
            AttackExecuteMap attackMap = new AttackExecuteMap(srcTile, dstTile, new ExecuteArea(ExecuteAreaType.Single, 1));
            ActionVisual actVisual = this.usingActMethod.actionVisual;
            CharacterExecuteResult charaExeResult = null;
            // The attack is made by the acting character, charaBase, from srcTile against the
            // target tile only, using the single-area map built above.
            charaExeResult = executeSystem.attack.ExecuteAttack(visualActsCmd, charaBase, dstTile, attackMap, attDmgCalculator, actVisual, usingCardFlags, arenaInfo);

            // Queued only after ExecuteAttack has received the same command object.
            visualActsCmd.Add(PlayCloneCharacterFlagsToLinkers(linkers, addFlagData, actVisual));

            return new DoActionResultBundle(DoActionResult.DoAttack, charaExeResult);
        }

        /// <summary>
        /// Plays the effect, sound and flag text for all groups in one inner list together, then
        /// waits 0.15 s before the next list. The wait also happens for lists that DoAction
        /// emptied.
        /// </summary>
        IEnumerator PlayCloneCharacterFlagsToLinkers(List<List<IgniteLinkerGroup>> linkers, CharacterFlagData addFlagData, ActionVisual actVisual)
        {
            foreach(List<IgniteLinkerGroup> linker in linkers)
            {
                foreach(IgniteLinkerGroup linkerGroup in linker)
                {
                    var addChar = linkerGroup.character;
                    var addFlagAmount = linkerGroup.addAmount;


                    // particleのlocalPosが原因でlocalPosをリセットしています
                    Vector3 localPos = Vector3.zero;
                    Vector3 worldPos = addChar.transform.position;

                    executeSystem.audioCtrl.PlaySFX(actVisual.underSFX);
                    executeSystem.effectCtrl.PlayActionEffectIOP(actVisual.underActEffIOP, worldPos, localPos);
                    string burnadamageStr = addFlagData.GetStrOfUpdatedCharaFlag(addFlagAmount);
                    Sprite flagIcon = addFlagData.sprite;
                    symbolCtrl.ShowActionText(addChar, burnadamageStr, false, flagIcon);
                    // Refreshes the view of a flag that DoAction already added, so the new icon
                    // shows only when this step plays.
                    addChar.UpdateFlagViews();
                }

                yield return new WaitForSeconds(0.15f);
            }
        }

        /// <summary>
        /// Starts the chain from dstChar and lets executeSystem.CreateLinkers fill modifiedLists.
        /// Each resulting list becomes a list of IgniteLinkerGroup with addAmount set to 0. Each
        /// call builds new lists, so the preview and DoAction do not share them.
        /// </summary>
        List<List<IgniteLinkerGroup>> GetLinkers(CharacterBase dstChar)
        {
            List<List<CharacterBase>> modifiedLists = new List<List<CharacterBase>>();
            List<CharacterBase> charsForChainUse = new List<CharacterBase>();
            charsForChainUse.Add(dstChar);
            executeSystem.CreateLinkers(ref modifiedLists, ref charsForChainUse, charaBase, 100);

            List<List<IgniteLinkerGroup>> mods = new List<List<IgniteLinkerGroup>>();
            foreach (List<CharacterBase> modifiedList in modifiedLists)
            {
                List<IgniteLinkerGroup> linkers = new List<IgniteLinkerGroup>();
                foreach (CharacterBase chara in modifiedList)
                {
                    IgniteLinkerGroup igniteLinkerGroup = new IgniteLinkerGroup(chara, 0);
                    linkers.Add(igniteLinkerGroup);
                }
                mods.Add(linkers);
            }
            return mods;
        }
    }

    /// <summary>
    /// Pairs a linked character with the value AddNewFlag returned for it. The value is 0 until
    /// DoAction fills it in.
    /// </summary>
    public class IgniteLinkerGroup
    {
        public CharacterBase character;
        public int addAmount;
        public IgniteLinkerGroup(CharacterBase character,int addAmount)
        {
            this.character = character;
            this.addAmount = addAmount;
        }
    }

}
