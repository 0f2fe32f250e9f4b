/*
 * Resolves a trap item lying on a tile. Every character in the card's execute area takes the
 * card's adjusted attack and may receive character flags, with all visuals collected in one paused
 * DOTween sequence queued on the VisualActionsCommand. The class holds only the root system and
 * reaches the attack helper and controllers through it at call time. The item is freed at once but
 * recycled only when the sequence reaches that step, and a curse or burn tile status is applied
 * after the sequence is queued. The result carries hitters, deaths, and total and largest damage.
 */
using DG.Tweening;
using UnityEngine;

namespace Survivor
{
    public class CharacterExecuteTrap
    {
        CharacterExecuteSystem rootSys;

        public CharacterExecuteTrap(CharacterExecuteSystem rootSys)
        {
            this.rootSys = rootSys;
        }

        /// <summary>
        /// dstTile must hold an item whose card has data and an action method, since each link is
        /// dereferenced directly.
        /// </summary>
        public CharacterExecuteResult ExecuteTrap(VisualActionsCommand visualCmd, TileUnit dstTile)
        {
            var attack = rootSys.attack;
            var itemBase = dstTile.itemBase;
            var card = itemBase.card;
            var cardData = card.data;
            var actMethod = cardData.actionMethod;
            var actVisual = actMethod.actionVisual;
            var audioCtrl = rootSys.gamePlayCtrl.audioCtrl;
            var effectCtrl = rootSys.gamePlayCtrl.effectCtrl;
            var itemCtrl = rootSys.gamePlayCtrl.itemCtrl;
            var symbolCtrl = rootSys.gamePlayCtrl.symbolCtrl;
            var executeResult = new CharacterExecuteResult();
            var cardSeq = DOTween.Sequence();
            cardSeq.Pause();

            // Check if need to add tile flag
            var tileStatus = TileStatusType.None;
            var elementFlags = new UsingCardFlags(card);
            if (elementFlags != null)
            {
                // Curse wins when the card carries both flags; only one status is ever applied.
                if (elementFlags.HasFlag(CardFlagType.AddTileSatusCurse))
                {
                    tileStatus = TileStatusType.Curse;
                }
                else if (elementFlags.HasFlag(CardFlagType.AddTileStatusBurn))
                {
                    tileStatus = TileStatusType.Burn;
                }
            }

            // Do attack
            int attackDmg = card.GetAdjustedAttack();
            // The area uses dstTile as both origin and target; tiles without a character are
            // skipped.
            var executeArea = new AttackExecuteMap(dstTile, dstTile, cardData.actionMethod.executeArea);
            foreach (var mu in executeArea)
            {
                CharacterBase dstChar = mu.tile.charaBase;
                if (dstChar == null)
                {
                    continue;
                }
                // Sound and effect play at dstTile, once for each character hit, not at that
                // character's tile.
                cardSeq.AppendCallback(() =>
                {
                    audioCtrl.PlaySFX(actVisual.actionSFX);
                    effectCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, dstTile.transform.position, Vector3.zero);
                });
                var underAttackInfo = new CharacterUnderAttackInfo(dstChar, attackDmg);
                // UnderAttack returns true when the hit kills; the kill is recorded for
                // DeadProcessBy below.
                if (attack.UnderAttack(dstChar, cardSeq, underAttackInfo))
                {
                    executeResult.AddDieInfo(underAttackInfo);
                }
                cardSeq.Append(attack.VisualUnderAttack(dstChar, actVisual, underAttackInfo));
                executeResult.TryAddHitter(underAttackInfo);
                // Totals use attackDmg as passed, not a value read back from underAttackInfo.
                executeResult.totalAttackDmg += attackDmg;
                executeResult.UpdateOnceMaxDmg(attackDmg);
                var addCharaFlags = cardData.addCharaFlagsToDstCharas;
                // Characters that are items get no flags. Each flag is added now; its view update
                // and text wait in the sequence and appear only if the add succeeded and the
                // character is active.
                if (!dstChar.IsItem() && addCharaFlags != null && addCharaFlags.Count > 0)
                {
                    foreach (var fd in addCharaFlags)
                    {
                        var resultFlag = dstChar.usingCharaFlags.AddNewFlag(fd.flagData, fd.amount);
                        if (dstChar.usingCharaFlags.IsSuccessAddNewFlag(resultFlag) && dstChar.isActive)
                        {
                            string msg = fd.flagData.GetStrOfUpdatedCharaFlag(resultFlag);
                            var icon = fd.flagData.sprite;
                            // dstChar, msg and icon belong to this iteration, so each callback
                            // shows its own flag.
                            cardSeq.AppendCallback(() =>
                            {
                                dstChar.UpdateFlagViews();
                                symbolCtrl.ShowActionText(dstChar, msg, false, icon);
                            });
                        }
                    }
                }
            }
            attack.DeadProcessBy(executeResult, cardSeq);
            // Freed before the sequence plays; recycling waits for this callback, appended after
            // all steps so far.
            itemBase.Free();
            cardSeq.AppendCallback(() =>
            {
                itemCtrl.RecycleUsingItem(itemBase);
            });
            visualCmd.Add(rootSys.WaitForPlaySequence(cardSeq), cardSeq.Duration(includeLoops: true), CommandWaitRate.Long);

            // 攻擊後 - 地塊效果
            if (tileStatus != TileStatusType.None)
            {
                // Tile status is set now, after queuing the sequence but before it plays; the flag
                // refresh is queued after it.
                rootSys.attack.AddTileStatus(executeArea, tileStatus);
                visualCmd.Add(rootSys.attack.UpdateCharacterFlagsOfTiles(executeArea));
            }

            return executeResult;
        }
    }
}
