/*
 * Resolves attack actions on a hex board and schedules their animations. Each Execute method
 * changes game state at once (damage, death flags, tile occupancy, combo counts) and records the
 * outcome in a CharacterExecuteResult. At the same time it builds a paused DOTween Sequence that
 * replays those changes visually, then hands it to the VisualActionsCommand through the root
 * system's WaitForPlaySequence. Logic therefore runs ahead of the visuals, and view updates use
 * values captured when the sequence is built. Helpers such as UnderAttack, ReturnAttack, Push,
 * AddStun and DeadProcessBy are shared by the attack variants. Return damage is only recorded
 * during an attack and is applied later by DoReturnAttackProcess.
 */
namespace Survivor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using UnityEngine;

    /// <summary>
    /// 角色執行攻擊
    /// </summary>
    public class CharacterExecuteAttack
    {
        /// <summary>
        /// Owning system, set by the constructor. Every controller property below reads through it,
        /// so it must be non-null before any method runs.
        /// </summary>
        private CharacterExecuteSystem rootSys;

        /// <summary>
        /// These shortcuts are resolved on each access rather than cached, so they reflect whatever
        /// controllers the root system holds at that moment.
        /// </summary>
        private AudioController audioCtrl { get { return this.rootSys.audioCtrl; } }
        private EffectController effectCtrl { get { return this.rootSys.effectCtrl; } }
        private SymbolController symbolCtrl { get { return this.rootSys.symbolCtrl; } }
        private UIGamePlayController uiGamePlayCtrl { get { return this.rootSys.uiRootCtrl.uiGamePlayCtrl; } }
        private GamePlayController gamePlayCtrl { get { return this.rootSys.gamePlayCtrl; } }

        /// <summary>
        /// Only stores the root system; no other setup happens here.
        /// </summary>
        public CharacterExecuteAttack(CharacterExecuteSystem rootSystem)
        {
            this.rootSys = rootSystem;
        }

        /// <summary>
        /// AI entry point: same as ExecuteAttack with no arena info. As a result TryCountCombo
        /// counts no combo and the trap-cleaning step is skipped.
        /// </summary>
        public CharacterExecuteResult ExecuteAttackAI(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, AttackExecuteMap executeMap, AttackDamageCalculator attDmgCalculator, ActionVisual actVisual, UsingCardFlags usingCardFlags = null)
        {
            return ExecuteAttack(visualCmd, srcChar, dstTile, executeMap, attDmgCalculator, actVisual, usingCardFlags, null);
        }

        /// <summary>
        /// Runs a possibly repeated attack over every tile of executeMap. State changes happen as
        /// the loop runs; visuals go into localSeq at offsets of waitTime + i * intervalAttack. For
        /// example, with waitTime 0.3 and intervalAttack 0.2, round i = 2 is inserted at 0.7 s.
        /// After the rounds, deaths, the swap-direction flag, trap cleaning and new tile statuses
        /// are queued as separate commands behind the sequence.
        /// </summary>
        public CharacterExecuteResult ExecuteAttack(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, AttackExecuteMap executeMap, AttackDamageCalculator attDmgCalculator, ActionVisual actVisual, UsingCardFlags usingCardFlags, ArenaInfo arenaInfo)
        {
            CharacterExecuteResult result = new CharacterExecuteResult(srcChar);

            bool isRangeAttack = attDmgCalculator.isRangeAttack;

            bool isSelfKillAttack = attDmgCalculator.isSelfKillAttack;

            // A missing arena marks the AI path; it is used below to skip trap cleaning.
            bool isNoneArena = arenaInfo == null;

            // Built paused so nothing plays until the visual command runs it; all later Insert
            // offsets are measured from its start.
            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();
            // The lunge toward dstTile is the first appended element, so it starts at time zero.
            localSeq.Append(VisualMeleeAttack(srcChar, dstTile, actVisual));

            // Time at which the attack animation callback and the first round of hit visuals are
            // placed.
            float waitTime = actVisual.GetDurationOfWaitAttackTime();

            // Looked up once from the attacker. When it is non-null, targets carrying that flag
            // may be healed instead of hurt (see DoHealDmgByFlagOnUnderAtt).
            CharacterFlagData aiFlagDataForHealOnUnderAtt = this.GetAIFlagDataForHealOnUnderAtt(srcChar);

            // Defaults for a plain single hit when no card flags are given.
            int multiAttackCount = 1;
            bool isPush = false;
            TileStatusType addTileStatus = TileStatusType.None;
            if (usingCardFlags != null)
            {
                multiAttackCount = usingCardFlags.GetMultiAttackCount();
                isPush = usingCardFlags.HasFlag(CardFlagType.Push);

                // 新增地形要求類型
                if (usingCardFlags.HasFlag(CardFlagType.AddTileSatusCurse))
                {
                    // Curse is checked first, so a card carrying both tile flags adds only Curse.
                    addTileStatus = TileStatusType.Curse;
                }
                else if (usingCardFlags.HasFlag(CardFlagType.AddTileStatusBurn))
                {
                    addTileStatus = TileStatusType.Burn;
                }
            }
            // Records the requested number of rounds. The loop can stop early when the attacker is
            // dead, but this value is not lowered.
            result.excecuteCount = multiAttackCount;

            if (isPush)
            {
                // Called before the loop so that, when pushing, targets are visited in the order
                // this call sets on the map.
                executeMap.OrderByPoint();
            }

            // The attack animation, sound and effect fire as one callback at waitTime, while the
            // lunge is already playing.
            localSeq.InsertCallback(waitTime, this.VisualCharaAttackAni(srcChar, dstTile, actVisual));

            float intervalAtt = actVisual.intervalAttack;

            // Slow motion and camera shake are added only once, for the first target actually
            // processed across all rounds.
            bool isPlaySlowMotion = true;
            for (int i = 0; i < multiAttackCount; i++)
            {
                // Stops further rounds once the attacker is marked dead, for example after a self
                // bomb in an earlier round.
                if(srcChar.isDead)
                {
                    break;
                }

                // Only the last round pushes targets and can record shield return damage.
                bool isLastAttack = i == multiAttackCount - 1;
                // Each round is offset by intervalAttack; throw durations below shift this round's
                // hit time further.
                float localWaitTime = waitTime + i * intervalAtt;

                // throw Vision
                ActionVisualThrow throwVision = actVisual.throwVisual;
                if (throwVision != null)
                {
                    switch (throwVision.throwType)
                    {
                        case ActionVisualThrowType.Direct:

                            // For third-type or ThirdCircle areas, one projectile flies to each
                            // unit tagged Last instead of a single one to dstTile.
                            if (executeMap.area.isThird || executeMap.area.areaType == ExecuteAreaType.ThirdCircle)
                            {
                                foreach (var mapUnit in executeMap)
                                {
                                    if (mapUnit.HasUnitType(MapUnitType.Last))
                                    {
                                        localSeq.Insert(localWaitTime, this.VisualThrowDirect(srcChar, mapUnit.tile, throwVision));
                                    }
                                }
                            }
                            else
                            {
                                localSeq.Insert(localWaitTime, this.VisualThrowDirect(srcChar, dstTile, throwVision));
                            }

                            // Hits of this round wait for the projectile to land.
                            localWaitTime += throwVision.duration;
                            break;
                        case ActionVisualThrowType.Parabola:
                            localSeq.Insert(localWaitTime, this.VisualThrowParabola(srcChar, dstTile, throwVision, throwVision.duration));
                            localWaitTime += throwVision.duration;
                            break;
                        // One arcing projectile per map tile, each with a random extra 0 to 0.3 s
                        // of flight so they land staggered. The hit time only waits the base
                        // duration, so hits can show before some projectiles arrive.
                        case ActionVisualThrowType.ParabolaSplit:

                            foreach (var mapUnit in executeMap)
                            {
                                float playTime = localWaitTime;
                                float throwDuration = throwVision.duration + UnityEngine.Random.Range(0f, 0.3f);
                                localSeq.Insert(playTime, this.VisualThrowParabola(srcChar, mapUnit.tile, throwVision, throwDuration));
                            }

                            localWaitTime += throwVision.duration;
                            break;
                    }
                }

                // The self bomb is resolved inside the round loop, before this round's targets,
                // and its death record joins the result.
                if (isSelfKillAttack)
                {
                    var selfBombUnderAttInfo = this.DoSelfBomb(srcChar, localSeq);
                    result.AddDieInfo(selfBombUnderAttInfo);
                }

                // attack
                bool isFirstCheckSuccessAtt = false;
                // Each map unit is one candidate tile; tiles without a character are skipped.
                foreach (var mapUnit in executeMap)
                {
                    CharacterBase dstChar = mapUnit.tile.charaBase;
                    if (dstChar == null)
                    {
                        continue;
                    }

                    TileUnit localDstTile = mapUnit.tile;

                    Sequence localActSeq = DOTween.Sequence();

                    // Damage is asked of the calculator separately for each target.
                    int totalDmg = attDmgCalculator.GetDamage(dstChar);

                    // When the heal flag applies, the target takes no damage, no hit is counted
                    // and no push happens. Only its heal visual, if any, is placed at this round's
                    // time.
                    if (DoHealDmgByFlagOnUnderAtt(aiFlagDataForHealOnUnderAtt, srcChar, dstChar, totalDmg, localActSeq))
                    {
                        localSeq.Insert(localWaitTime, localActSeq);
                        continue;
                    }

                    // Carries everything downstream steps need: damage, attacker, card flags, and
                    // whether this is a self-kill, last or ranged hit.
                    CharacterUnderAttackInfo underAttInfo = new CharacterUnderAttackInfo(dstChar, totalDmg, srcChar, usingCardFlags, isSelfKillAttack, isLastAttack, isRangeAttack);
                    // When the info reports a self kill, the target is skipped entirely: no
                    // damage, visuals or tallies.
                    if (underAttInfo.IsSelfKill())
                    {
                        continue;
                    }

                    // Applies the damage now. A true return means the target died; its record is
                    // kept so DeadProcessBy handles it after all rounds.
                    if (this.UnderAttack(dstChar, localActSeq, underAttInfo))
                    {
                        result.AddDieInfo(underAttInfo);
                    }

                    // successOfAttack and the combo grow by at most one per round, however many
                    // targets that round hits.
                    if (!isFirstCheckSuccessAtt)
                    {
                        isFirstCheckSuccessAtt = true;
                        result.successOfAttack++;

                        this.TryCountCombo(underAttInfo, arenaInfo, localActSeq);
                    }

                    // The hit reaction is appended after the HP and block view updates that
                    // UnderAttack added to the same sub-sequence.
                    localActSeq.Append(this.VisualUnderAttack(dstChar, actVisual, underAttInfo, srcChar));



                    // Result tallies. GetOnceMaxDmg is also given the round count so the
                    // calculator can work out the per-hit maximum.
                    result.TryAddHitter(underAttInfo);
                    result.totalAttackDmg += totalDmg;
                    result.UpdateOnceMaxDmg(attDmgCalculator.GetOnceMaxDmg(totalDmg, multiAttackCount));



                    // Only records spike and shield return damage into the result; nothing is
                    // applied until DoReturnAttackProcess runs.
                    this.ReturnAttack(isRangeAttack, isLastAttack, underAttInfo, ref result);

                    if (isPush)
                    {
                        // A push needs the last round, a pushable target, and a direction stored
                        // on the map unit.
                        if (isLastAttack && dstChar.CanBePush() && mapUnit.pushToDirect != null)
                        {
                            this.Push(localActSeq, dstChar, localDstTile, mapUnit.pushToDirect.Value, result);
                            // Lose-balance damage is checked after the push attempt, whether or
                            // not the target actually moved.
                            this.TryDoLoseBalance(dstChar, localActSeq, ref result);
                        }
                    }

                    if(isPlaySlowMotion)
                    {
                        isPlaySlowMotion = false;
                        // The slow-motion type depends on whether this is a multi-round attack
                        // (see PlaySlowMotion).
                        localSeq.InsertCallback(localWaitTime, this.PlaySlowMotion(multiAttackCount));
                        localSeq.Insert(localWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));
                    }

                    // Every target's sub-sequence starts at the same round time, so all targets
                    // react together.
                    localSeq.Insert(localWaitTime, localActSeq);
                }
            }

            // Deaths are processed after every round, appended at the end of localSeq.
            this.DeadProcessBy(result, localSeq);

            // Final step: puts the attacker's view back in place and ends its attack pose.
            localSeq.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.FinishAttackAnimation(); });

            // Queued with the sequence's full duration, loops included, as the time the command
            // waits.
            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);

            // swap attack direct
            if (usingCardFlags != null)
            {
                // Every distinct living target gets its AI attack direction swapped, each as its
                // own command after the attack visuals.
                if(usingCardFlags.HasFlag(CardFlagType.SwapAttackDirect))
                {
                    var uniqueUnderAttackers = result.GetUniqueUnderAttackers();

                    foreach (var underAttacker in uniqueUnderAttackers)
                    {
                        if( underAttacker == null )
                        {
                            continue;
                        }

                        if(underAttacker.isDead)
                        {
                            continue;
                        }

                        this.ExecuteSwapAttackDirect(visualCmd, srcChar, underAttacker);
                    }
                }
            }

            // clean trap traps 
            if (!isNoneArena)
            {
                // Traps in the area are cleared only on the arena path, and only when card flags
                // exist and do not mark the card as a non-attack.
                if (usingCardFlags != null)
                {
                    if (!usingCardFlags.HasFlag(CardFlagType.IsNotAttack))
                    {
                        this.ExecuteCleanTraps(visualCmd, executeMap);
                    }
                }
            }

            // 增加地形要求
            if ( addTileStatus != TileStatusType.None )
            {
                // Tile statuses are applied to state now; a separate short command shows them
                // afterward.
                this.AddTileStatus(executeMap, addTileStatus);
                visualCmd.Add(this.UpdateCharacterFlagsOfTiles(executeMap), 0f, CommandWaitRate.Short);
            }

            return result;
        }

        /// <summary>
        /// Moves dstChar one tile from srcTile in pushToDirect. On success, the logical location
        /// changes at once and the slide is appended to seq. On failure, the target bumps and
        /// returns, and both it and any character on the blocking tile are stunned. Returns whether
        /// the move happened.
        /// </summary>
        public bool Push(Sequence seq, CharacterBase dstChar, TileUnit srcTile, HexDirect pushToDirect, CharacterExecuteResult result)
        {
            TileUnit dstTile = null;
            // dstTile comes back as the tile in that direction, free or blocking. It may be null,
            // which the failure branch checks.
            bool canPushToDirect = srcTile.CanPushToTile(pushToDirect, out dstTile);
            if (canPushToDirect)
            {
                // State moves before the visual plays, so any later logic in the same attack
                // already sees the new tile.
                dstChar.ResetLocationTile(dstTile);

                seq.Append(this.VisualPushTo(dstChar, srcTile, dstTile));

                // Characters struggling with the pushed one are released, and their visuals are
                // reset at this point of the sequence.
                var strugglingCharacters = dstChar.RemoveStrugglingOfStrugglingTargets();
                this.AddVisualAtTheTimeForCharacters(seq, strugglingCharacters);

                return true;
            }
            else
            {
                seq.Append(this.VisualPushAndBounceBack(dstChar, srcTile, pushToDirect, dstTile));

                // 彈撞後加暈
                {
                    // A character standing on the blocking tile is stunned as well.
                    if (dstTile != null)
                    {
                        if (dstTile.charaBase != null)
                        {
                            // 撞到了其他人
                            this.AddStun(dstTile.charaBase, seq, result);
                        }
                    }

                    // 彈撞自己會被暈
                    this.AddStun(dstChar, seq, result);
                }

                return false;
            }
        }

        /// <summary>
        /// Applies pierce damage equal to the total LoseBalance amount carried by dstChar and
        /// appends its visuals to seq. A missing character, missing flags or a missing LoseBalance
        /// flag means nothing happens.
        /// </summary>
        public void TryDoLoseBalance(CharacterBase dstChar, Sequence seq, ref CharacterExecuteResult result)
        {
            // no char
            if (dstChar == null)
            {
                return;
            }

            // no flags
            if (dstChar.usingCharaFlags == null)
            {
                return;
            }

            // no has lose balance
            if (!dstChar.usingCharaFlags.HasFlag(CharacterFlagType.LoseBalance))
            {
                return;
            }

            int dmg = dstChar.usingCharaFlags.GetAllAmount(CharacterFlagType.LoseBalance);

            // This info has no attacker or card flags, is marked as a last hit with forced pierce,
            // and is not passed to ReturnAttack.
            CharacterUnderAttackInfo underAttInfo = new CharacterUnderAttackInfo(dstChar, dmg, null, null, false, true, false).SetForcePierceAttack();

            // Uses the root system's lose-balance visual rather than the attack's own.
            var av = this.rootSys.loseBalanceAV;

            if (this.UnderAttack(dstChar, seq, underAttInfo))
            {
                result.AddDieInfo(underAttInfo);
            }

            seq.Append(this.VisualUnderAttack(dstChar, av, underAttInfo));
        }

        /// <summary>
        /// AI entry point to ExecuteCharge with no arena, so no combo is counted.
        /// </summary>
        public CharacterExecuteResult ExecuteChargeAI(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, CharacterBase dstChar, AttackDamageCalculator attDmgCalculator, ActionVisual actVisual, bool isPush)
        {
            return ExecuteCharge(visualCmd, srcChar, dstTile, dstChar, attDmgCalculator, actVisual, isPush, null);
        }

        /// <summary>
        /// Charges from srcChar's tile toward dstTile and hits dstChar once. Afterwards, if the
        /// target died, the attacker moves onto dstTile. If pushing and the tile beyond is free,
        /// both advance one tile. Otherwise the attacker bounces back to the neighbour of dstTile
        /// on its own side, and on a blocked push the target and any blocker are stunned.
        /// </summary>
        public CharacterExecuteResult ExecuteCharge(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, CharacterBase dstChar, AttackDamageCalculator attDmgCalculator, ActionVisual actVisual, bool isPush, ArenaInfo arenaInfo)
        {
            CharacterExecuteResult result = new CharacterExecuteResult(srcChar);

            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            TileUnit srcTile = srcChar.locationTile;

            // Hex direction from GetTileDeltaHexDirect(srcTile, dstTile). It sets the stop offset
            // and is also the direction the target is pushed from dstTile.
            HexDirect? directOfDstToSrc = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);


            Vector3 deltaPos = TileUnit.GetDeltaPosition(directOfDstToSrc.Value);
            Vector3 deltaNormalized = deltaPos.normalized;

            // Scales with hex distance and is clamped (see GetChargeDuration).
            float chargeDuration = this.GetChargeDuration(srcTile, dstTile);

            var attValue = attDmgCalculator.GetDamage(dstChar);

            int multiAttackCount = 1;

            // on hit pos
            Vector3 localDstPos = dstTile.transform.position + deltaNormalized * -0.5f;
            // The stop point is dstTile's position offset by half a unit against deltaNormalized;
            // ExecuteChargeOnBounchBackBorder uses +0.5 instead.
            localSeq.Append(this.VisualChargeMove(srcChar, dstTile, localDstPos, chargeDuration, actVisual));


            CharacterUnderAttackInfo underAttInfo = new CharacterUnderAttackInfo(dstChar, attValue, srcChar, null, false, true, false);
            // Damage is applied before any movement is decided, because the death result chooses
            // between moving in, pushing and bouncing.
            bool isDied = this.UnderAttack(dstChar, localSeq, underAttInfo);
            this.TryCountCombo(underAttInfo, arenaInfo, localSeq);

            // Slow motion and shake line up with the moment the charge arrives.
            float insertWaitTime = chargeDuration;
            localSeq.Append(this.VisualUnderAttack(dstChar, actVisual, underAttInfo, srcChar));
            localSeq.InsertCallback(insertWaitTime, this.PlaySlowMotion(1));
            localSeq.Insert(insertWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));

            result.TryAddHitter(underAttInfo);

            result.totalAttackDmg += attValue;
            result.UpdateOnceMaxDmg(attDmgCalculator.GetOnceMaxDmg(attValue, multiAttackCount));
            // A charge counts as exactly one successful attack, whatever the hit outcome.
            result.successOfAttack++;

            // Treated as a melee last hit, so both spike and shield returns can be recorded.
            this.ReturnAttack(false, true, underAttInfo, ref result);

            if (isDied)
            {
                result.AddDieInfo(underAttInfo);

                // Killed target: the attacker finishes the step onto dstTile and also takes it in
                // state.
                localSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));

                srcChar.ResetLocationTile(dstTile);
            }
            else
            {
                if (isPush)
                {
                    TileUnit pushToTile = null;
                    // The push tile is one step beyond dstTile in the charge direction.
                    bool canPushToDirect = dstTile.CanPushToTile(directOfDstToSrc.Value, out pushToTile);
                    if (canPushToDirect)
                    {
                        localSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));

                        localSeq.Append(this.VisualPushTo(dstChar, dstTile, pushToTile));

                        // Both characters are relocated in state: the target one tile on, the
                        // attacker onto the vacated tile.
                        dstChar.ResetLocationTile(pushToTile);
                        srcChar.ResetLocationTile(dstTile);

                        var strugglingCharacters = dstChar.RemoveStrugglingOfStrugglingTargets();
                        this.AddVisualAtTheTimeForCharacters(localSeq, strugglingCharacters);
                    }
                    else
                    {
                        localSeq.Append(this.VisualPushAndBounceBack(dstChar, dstChar.locationTile, directOfDstToSrc.Value, pushToTile));

                        localSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

                        if (pushToTile != null)
                        {
                            if (pushToTile.charaBase != null)
                            {
                                // 撞到了其他人
                                this.AddStun(pushToTile.charaBase, localSeq, result);
                            }
                        }

                        // 彈撞自己會被暈
                        this.AddStun(dstChar, localSeq, result);


                        // bounch Back

                        var srcBounceBackTile = TileUnit.GetTileDeltaHexDirect(dstTile, srcChar.locationTile);
                        // The neighbour of dstTile on the attacker's side becomes its new tile.
                        // This differs from the starting tile when the charge covered more than
                        // one hex.
                        var newSrcTile = dstTile.GetNeighborTile(srcBounceBackTile.Value);
                        this.AddVisualBounceBackToSeq(localSeq, srcChar, newSrcTile, srcBounceBackTile.Value);

                        localSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

                        srcChar.ResetLocationTile(newSrcTile);

                        // sounce back , move done
                    }


                    // Lose-balance damage follows the push attempt on both the moved and the
                    // blocked branch.
                    this.TryDoLoseBalance(dstChar, localSeq, ref result);
                }
                else
                {
                    // Without a push, the attacker touches dstTile and then bounces back along the
                    // same line.
                    localSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));

                    localSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

                    // bounch Back

                    var srcBounceBackTile = TileUnit.GetTileDeltaHexDirect(dstTile, srcChar.locationTile);
                    var newSrcTile = dstTile.GetNeighborTile(srcBounceBackTile.Value);
                    this.AddVisualBounceBackToSeq(localSeq, srcChar, newSrcTile, srcBounceBackTile.Value);

                    srcChar.ResetLocationTile(newSrcTile);

                    // sounce back , move done
                }
            }

            this.DeadProcessBy(result, localSeq);

            localSeq.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.PlayIdleAnimation(); });

            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);

            return result;
        }

        /// <summary>
        /// A charge into dstTile followed by a multi-round area attack over executeMap. The
        /// character on dstTile is handled like ExecuteCharge (move in, push or bounce), except
        /// that a push also needs the target to be pushable. The loop then hits every other
        /// character in the map, skipping the charged target and the attacker. Rounds start at the
        /// charge arrival time.
        /// </summary>
        public CharacterExecuteResult ExecuteChargeAttackAI(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, AttackExecuteMap executeMap, AttackDamageCalculator attDmgCalculator, ActionVisual actVisual, UsingCardFlags usingCardFlags = null, ArenaInfo arenaInfo = null)
        {
            CharacterExecuteResult result = new CharacterExecuteResult(srcChar);

            int multiAttackCount = 1;
            bool isPush = false;
            TileStatusType addTileStatus = TileStatusType.None; 
            if (usingCardFlags != null)
            {
                multiAttackCount = usingCardFlags.GetMultiAttackCount();
                isPush = usingCardFlags.HasFlag(CardFlagType.Push);

                // 新增地形要求類型
                if (usingCardFlags.HasFlag(CardFlagType.AddTileSatusCurse))
                {
                    addTileStatus = TileStatusType.Curse;
                }
                else if (usingCardFlags.HasFlag(CardFlagType.AddTileStatusBurn))
                {
                    addTileStatus = TileStatusType.Burn;
                }
            }
            result.excecuteCount = multiAttackCount;

            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            TileUnit srcTile = srcChar.locationTile;

            HexDirect? directOfDstToSrc = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);


            Vector3 deltaPos = TileUnit.GetDeltaPosition(directOfDstToSrc.Value);
            Vector3 deltaNormalized = deltaPos.normalized;

            float chargeDuration = this.GetChargeDuration(srcTile, dstTile);

            // on hit pos
            Vector3 localDstPos = dstTile.transform.position + deltaNormalized * -0.5f;
            localSeq.Append(this.VisualChargeMove(srcChar, dstTile, localDstPos, chargeDuration, actVisual));

            float insertWaitTime = chargeDuration;
            bool isPlaySlowMotion = true;

            // Empty landing tile: the attacker simply moves onto it, with no hit.
            CharacterBase dstChar = dstTile.charaBase;
            if (dstChar == null)
            {
                // first attack noting

                localSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));
                srcChar.ResetLocationTile(dstTile);
            }
            else
            {
                Sequence localActSeq = DOTween.Sequence();

                // first attack
                int attValue = attDmgCalculator.GetDamage(dstChar);

                CharacterUnderAttackInfo underAttInfo = new CharacterUnderAttackInfo(dstChar, attValue, srcChar, null, false, true, false);
                bool isDied = this.UnderAttack(dstChar, localActSeq, underAttInfo);
                // Pushability is read after the damage is applied, from the target's state at that
                // point.
                bool isMovePush = dstChar.CanBePush();
                this.TryCountCombo(underAttInfo, arenaInfo, localActSeq);

                localActSeq.Append(this.VisualUnderAttack(dstChar, actVisual, underAttInfo, srcChar));

                // With an occupied landing tile this is still true, so the charge hit takes the
                // slow motion and the loop below adds none. Offsets inside localActSeq add to its
                // own insertion at insertWaitTime, so with a chargeDuration of 0.15 this callback
                // fires 0.3 s into localSeq.
                if (isPlaySlowMotion)
                {
                    isPlaySlowMotion = false;
                    localActSeq.InsertCallback(insertWaitTime, this.PlaySlowMotion(1));
                    localActSeq.Insert(insertWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));
                }

                result.TryAddHitter(underAttInfo);

                result.totalAttackDmg += attValue;
                result.UpdateOnceMaxDmg(attDmgCalculator.GetOnceMaxDmg(attValue, multiAttackCount));
                result.successOfAttack++;

                this.ReturnAttack(false, true, underAttInfo, ref result);

                if (isDied)
                {
                    result.AddDieInfo(underAttInfo);

                    localActSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));

                    srcChar.ResetLocationTile(dstTile);
                }
                else if (isPush && isMovePush)
                {
                    TileUnit pushToTile = null;
                    bool canPushToDirect = dstTile.CanPushToTile(directOfDstToSrc.Value, out pushToTile);
                    if (canPushToDirect)
                    {
                        localActSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));

                        localActSeq.Append(this.VisualPushTo(dstChar, dstTile, pushToTile));
                        dstChar.ResetLocationTile(pushToTile);
                        srcChar.ResetLocationTile(dstTile);

                        var strugglingCharacters = dstChar.RemoveStrugglingOfStrugglingTargets();
                        this.AddVisualAtTheTimeForCharacters(localActSeq, strugglingCharacters);
                    }
                    else
                    {
                        localActSeq.Append(this.VisualPushAndBounceBack(dstChar, dstChar.locationTile, directOfDstToSrc.Value, pushToTile));

                        localActSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

                        if (pushToTile != null)
                        {
                            if (pushToTile.charaBase != null)
                            {
                                // 撞到了其他人
                                this.AddStun(pushToTile.charaBase, localActSeq, result);
                            }
                        }

                        // 彈撞自己會被暈
                        this.AddStun(dstChar, localActSeq, result);


                        // bounch Back

                        var srcBounceBackTile = TileUnit.GetTileDeltaHexDirect(dstTile, srcChar.locationTile);
                        var newSrcTile = dstTile.GetNeighborTile(srcBounceBackTile.Value);
                        this.AddVisualBounceBackToSeq(localActSeq, srcChar, newSrcTile, srcBounceBackTile.Value);

                        localActSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

                        srcChar.ResetLocationTile(newSrcTile);

                        // sounce back , move done
                    }

                    this.TryDoLoseBalance(dstChar, localActSeq, ref result);
                }
                else
                {
                    localActSeq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.05f));

                    localActSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

                    // bounch Back

                    var srcBounceBackTile = TileUnit.GetTileDeltaHexDirect(dstTile, srcChar.locationTile);
                    var newSrcTile = dstTile.GetNeighborTile(srcBounceBackTile.Value);
                    this.AddVisualBounceBackToSeq(localActSeq, srcChar, newSrcTile, srcBounceBackTile.Value);

                    srcChar.ResetLocationTile(newSrcTile);

                    // sounce back , move done
                }

                localSeq.Insert(insertWaitTime, localActSeq);
            }


            // Called before the area loop so that, when pushing, targets are visited in the order
            // this call sets.
            if (isPush)
            {
                executeMap.OrderByPoint();
            }

            float intervalAtt = actVisual.intervalAttack;
            for (int i = 0; i < multiAttackCount; i++)
            {
                if(srcChar.isDead)
                {
                    break;
                }

                bool isLastAttack = i == multiAttackCount - 1;
                // Rounds start at charge arrival. With chargeDuration 0.2 and intervalAttack 0.1,
                // round i = 1 sits at 0.3 s.
                float localWaitTime = insertWaitTime + i * intervalAtt;

                //  attack

                bool isFirstCheckSuccessAtt = false;

                foreach (var mapUnit in executeMap)
                {
                    CharacterBase localDstChar = mapUnit.tile.charaBase;
                    if (localDstChar == null)
                    {
                        continue;
                    }
                    // The charged target was already hit above and is not hit again by the area.
                    if (ReferenceEquals(localDstChar, dstChar))
                    {
                        continue;
                    }
                    // After moving, the attacker may stand inside the area itself, so it is
                    // excluded.
                    if (ReferenceEquals(localDstChar, srcChar))
                    {
                        continue;
                    }

                    TileUnit localDstTile = mapUnit.tile;

                    Sequence localActSeq = DOTween.Sequence();

                    int totalDmg = attDmgCalculator.GetDamage(localDstChar);

                    // Area hits are never marked ranged or self-kill, so return damage can apply
                    // to them.
                    CharacterUnderAttackInfo localUnderAttInfo = new CharacterUnderAttackInfo(localDstChar, totalDmg, srcChar, usingCardFlags, false, isLastAttack, false);
                    if (this.UnderAttack(localDstChar, localActSeq, localUnderAttInfo))
                    {
                        result.AddDieInfo(localUnderAttInfo);
                    }

                    if (!isFirstCheckSuccessAtt)
                    {
                        isFirstCheckSuccessAtt = true;
                        result.successOfAttack++;

                        this.TryCountCombo(localUnderAttInfo, arenaInfo, localActSeq);
                    }

                    localActSeq.Append(this.VisualUnderAttack(localDstChar, actVisual, localUnderAttInfo, srcChar));

                    result.TryAddHitter(localUnderAttInfo);

                    result.totalAttackDmg += totalDmg;
                    result.UpdateOnceMaxDmg(attDmgCalculator.GetOnceMaxDmg(totalDmg, multiAttackCount));

                    // Range flag is false, so spike returns are recorded for every round and
                    // shield returns on the last.
                    this.ReturnAttack(false, isLastAttack, localUnderAttInfo, ref result);

                    if (isPush)
                    {
                        if (isLastAttack && localDstChar.CanBePush() && mapUnit.pushToDirect != null)
                        {
                            this.Push(localActSeq, localDstChar, localDstTile, mapUnit.pushToDirect.Value, result);
                            this.TryDoLoseBalance(localDstChar, localActSeq, ref result);
                        }
                    }

                    if (isPlaySlowMotion)
                    {
                        isPlaySlowMotion = false;
                        localSeq.InsertCallback(localWaitTime, this.PlaySlowMotion(multiAttackCount));
                        localSeq.Insert(localWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));
                    }

                    localSeq.Insert(localWaitTime, localActSeq);
                }
            }

            this.DeadProcessBy(result, localSeq);

            localSeq.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.PlayIdleAnimation(); });

            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);

            // 增加地形要求
            if (addTileStatus != TileStatusType.None)
            {
                this.AddTileStatus(executeMap, addTileStatus);
                visualCmd.Add(this.UpdateCharacterFlagsOfTiles(executeMap), 0f, CommandWaitRate.Short);
            }

            return result;
        }

        /// <summary>
        /// Records counter-damage the target deals back to its attacker, without applying it. Spike
        /// return (the total of BackAttack flag values) applies on every melee hit. Shield return
        /// uses the target's block value and needs the last hit and the BackAttackByShield flag.
        /// Each amount passes through GetReturnDamage and is added to the attack info and the
        /// result totals.
        /// </summary>
        private void ReturnAttack(bool isRangeAttack, bool isLastAttack, CharacterUnderAttackInfo underAttackInfo, ref CharacterExecuteResult result)
        {
            // Ranged hits never trigger either return.
            if (isRangeAttack)
            {
                return;
            }

            if (underAttackInfo == null)
            {
                return;
            }

            if (underAttackInfo.IsNotAttackAction())
            {
                return;
            }

            // A target that was already dead before this hit returns nothing.
            if (underAttackInfo.isAlreadyDead)
            {
                return;
            }

            CharacterBase underAttacker = underAttackInfo.underAttacker; // 實際攻擊到的目標
            if (underAttacker == null)
            {
                return;
            }

            CharacterBase attacker = underAttackInfo.attacker; // 攻擊者
            if (attacker == null)
            {
                return;
            }

            // 尖刺回傷
            {
                // Sum of the target's BackAttack flag values; zero or less skips the spike return.
                int spikeDmg = underAttacker.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.BackAttack);

                if (spikeDmg > 0)
                {
                    spikeDmg = AttackDamageCalculator.GetReturnDamage(spikeDmg, attacker);

                    var returnDmgFromSpike = new CharacterUnderAttackInfo(attacker, spikeDmg, underAttacker, null, false, isLastAttack, isRangeAttack);

                    // custom view
                    returnDmgFromSpike.returnDmgType = CharacterUnderAttackInfo.ReturnDmgType.Spike;

                    result.AddReturnAttackerInfo(returnDmgFromSpike);

                    // self info
                    underAttackInfo.beReturnDmg += spikeDmg;
                    underAttackInfo.UpdateBeReturnOnceMaxDmg(spikeDmg);

                    // system info
                    result.totalReturnDmg += spikeDmg;
                }
            }

            // 格擋回傷
            {
                if (isLastAttack)
                {
                    if (underAttacker.usingCharaFlags.HasFlag(CharacterFlagType.BackAttackByShield))
                    {
                        // Reads the block left after this hit, since every caller runs UnderAttack
                        // before ReturnAttack.
                        int backAttBlockDmg = underAttacker.blockValue;
                        if (backAttBlockDmg <= 0)
                        {
                            // Returning here only skips the shield part, which is the last block
                            // of the method.
                            return;
                        }

                        backAttBlockDmg = AttackDamageCalculator.GetReturnDamage(backAttBlockDmg, attacker);

                        var returnDmgFromBlock = new CharacterUnderAttackInfo(attacker, backAttBlockDmg, underAttacker, null, false, isLastAttack, isRangeAttack);

                        // custom view
                        returnDmgFromBlock.returnDmgType = CharacterUnderAttackInfo.ReturnDmgType.ShieldReturn;

                        result.AddReturnAttackerInfo(returnDmgFromBlock);

                        // self info
                        underAttackInfo.beReturnDmg += backAttBlockDmg;
                        underAttackInfo.UpdateBeReturnOnceMaxDmg(backAttBlockDmg);

                        // system info
                        result.totalReturnDmg += backAttBlockDmg;

                    }
                }
            }
        }

        /// <summary>
        /// Applies the return damage recorded by ReturnAttack, in list order, as a new paused
        /// sequence queued on visualCmd. Deaths here are handled inline rather than by
        /// DeadProcessBy, though they are also added to the result's die list.
        /// </summary>
        public void DoReturnAttackProcess(DoActionResultBundle actResult, VisualActionsCommand visualCmd)
        {
            if (actResult == null)
            {
                return;
            }

            if (actResult.charaExeResult == null)
            {
                return;
            }

            CharacterExecuteResult result = actResult.charaExeResult;

            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            foreach (CharacterUnderAttackInfo returnDmgFromSpike in result.returnAttackList)
            {
                bool isDied = false;

                CharacterBase returnAttacker = returnDmgFromSpike.attacker;
                CharacterBase returnUnderAttacker = returnDmgFromSpike.underAttacker;

                // The damage lands on the original attacker, stored as underAttacker of the return
                // info.
                if (this.UnderAttack(returnUnderAttacker, localSeq, returnDmgFromSpike))
                {
                    // Marked dead at once so later logic sees it; the death visuals are appended
                    // after the hit reaction below.
                    returnUnderAttacker.SetDead(false);
                    isDied = true;

                    result.AddDieInfo(returnDmgFromSpike);
                }

                ActionVisual spikeActVisual = null;
                switch (returnDmgFromSpike.returnDmgType)
                {
                    case CharacterUnderAttackInfo.ReturnDmgType.Spike:
                        spikeActVisual = this.rootSys.backAttackAV;
                        break;
                    case CharacterUnderAttackInfo.ReturnDmgType.ShieldReturn:
                        spikeActVisual = this.rootSys.backAttackByShieldAV;
                        break;
                }

                // A return type without a matching visual keeps its state change but gets neither
                // hit nor death visuals.
                if (spikeActVisual == null)
                {
                    continue;
                }

                localSeq.Append(this.VisualUnderAttack(returnUnderAttacker, spikeActVisual, returnDmgFromSpike, returnAttacker));

                if (isDied)
                {
                    localSeq.AppendCallback(() =>
                    {
                        returnUnderAttacker.PlayDead();
                        returnUnderAttacker.SetDeadVisual();
                        returnUnderAttacker.ClearAIAllAttackMaps();
                    });
                }
            }

            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);
        }

        /// <summary>
        /// Stuns a character. A hero adds one to result.addStunCardCnt when a result is given; any
        /// other character gets the stun flag and stops here if it cannot be added. Both then clear
        /// their AI attack maps and get a stun text with icon appended to seq.
        /// </summary>
        private void AddStun(CharacterBase dstChar, Sequence seq, CharacterExecuteResult result)
        {
            if (dstChar == null)
            {
                return;
            }

            bool isHero = dstChar.IsHero();

            // 英雄也能被暈
            if(isHero)
            {
                // 被棄牌
                if(result != null)
                {
                    result.addStunCardCnt++;
                }
            }
            else
            {
                // A non-hero that cannot take the flag gets no visuals and keeps its attack maps.
                if (!dstChar.TryAddStunFlag())
                {
                    return;
                }
            }

            dstChar.ClearAIAllAttackMaps();

            CharacterFlagData stunData = CharacterFlagDataLinker.instance.GetData(CharacterFlagTypeInGame.Stun);

            // Text for a single stack of the stun flag.
            string stunStr = stunData.GetStrOfUpdatedCharaFlag(1, false);
            Sprite icon = stunData.sprite;

            seq.AppendCallback(
                () =>
                {
                    dstChar.UpdateFlagViews();

                    this.symbolCtrl.ShowActionText(dstChar, stunStr, false, icon);
                });
         
            // Only non-heroes release struggling characters here.
            if (!isHero)
            {
                var strugglingCharacters = dstChar.RemoveStrugglingOfStrugglingTargets();
                this.AddVisualAtTheTimeForCharacters(seq, strugglingCharacters);
            }
        }

        /// <summary>
        /// Lunge: moves the attacker's view locally along the unit direction to dstTile, scaled by
        /// actMoveDirRate, and turns it that way as the tween starts. ResetViewPostion at the end
        /// of each attack brings the view back.
        /// </summary>
        private Tweener VisualMeleeAttack(CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
        {
            Vector3 direct = (dstTile.transform.position - srcChar.locationTile.transform.position).normalized;
            CharacterView srcView = srcChar.view;

            Vector3 dstPos = direct * actVisual.actMoveDirRate;

            return srcView.transform.DOLocalMove(dstPos, actVisual.actDuration).SetEase(actVisual.actAniCurve).OnStart(() => { srcChar.SetViewDirect(direct); });
        }

        private TweenCallback VisualCharaAttackAni(CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
        {

            // Values are captured now, when the sequence is built, so the callback uses the
            // attacker's tile from before any later relocation.
            Vector3 direct = (dstTile.transform.position - srcChar.locationTile.transform.position).normalized;

            TileUnit srcTile = srcChar.locationTile;
            // The tile's local position, shifted by the throw visual's global offset when one
            // exists, is where the action effect spawns.
            Vector3 srcPos = srcTile.transform.localPosition;

            if (actVisual.throwVisual != null)
            {
                srcPos += actVisual.throwVisual.globalOffSet;
            }

            return () =>
            {
                if (actVisual.isOverrideAni)
                {
                    srcChar.PlayOverrideAnimation(actVisual.specialAni);
                }
                else
                {
                    srcChar.PlayAttackAnimation();
                }

                this.audioCtrl.PlaySFX(actVisual.actionSFX);

                this.effectCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, srcPos, direct);

                // This shake tween is created inside the callback and is not part of the sequence.
                if (actVisual.isSharkCam)
                {
                    this.rootSys.PlayShakeCam(0.2f, 0.2f, 30);
                }
            };
        }

        /// <summary>
        /// World move of the attacker to dstPos with OutSine easing. On start it plays the sound,
        /// refreshes the left tile's item view, starts the charge animation and dust, and sorts
        /// against dstTile. On completion it refreshes the target tile, stops the dust and plays
        /// the action effect at dstPos.
        /// </summary>
        private Tweener VisualChargeMove(CharacterBase srcChar, TileUnit dstTile, Vector3 dstPos, float duration, ActionVisual actVisual)
        {
            TileUnit srcTile = srcChar.locationTile;

            Vector3 direct = (dstTile.transform.position - srcTile.transform.position).normalized;

            return srcChar.transform.DOMove(dstPos, duration).SetEase(Ease.OutSine).OnStart(() =>
            {
                this.audioCtrl.PlaySFX(actVisual.actionSFX);

                srcTile.UpdateItemView();

                srcChar.PlayChargeAnimation();
                srcChar.SetViewSortingLayer(dstTile);
                srcChar.PlayRunDustEffect();
                srcChar.SetViewDirect(direct);

            }).OnComplete(() =>
            {
                dstTile.UpdateItemView();

                srcChar.StopRunDustEffect();

                this.effectCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, dstPos, direct);
            });
        }

        /// <summary>
        /// Hit reaction: a relative shake of the target's view, whose start callback picks effects
        /// from the hit info. Zero damage with nothing defended shows a 0. Positive damage plays
        /// animation, sound, effect and number. Non-attack actions always play animation and
        /// effect, with a number only for positive damage. Block loss, a broken block or a defended
        /// hit then add their own feedback.
        /// </summary>
        public Tweener VisualUnderAttack(CharacterBase dstChar, ActionVisual actVisual, CharacterUnderAttackInfo underAttInfo, CharacterBase srcChar = null)
        {
            // Without srcChar the effect direction stays zero.
            Vector3 direct = Vector3.zero;
            if(srcChar != null)
            {
                 direct = (dstChar.transform.position - srcChar.transform.position).normalized;
            }

            var dstView = dstChar.view;

            return dstView.transform.DOShakePosition(0.2f, 0.2f, 30, 90, false, true).SetRelative().OnStart(() =>
            {
                Vector3 effectWorldPos = dstView.transform.position;
                Vector3 effIOPStartPos = dstView.transform.position;

                if (actVisual.throwVisual != null)
                {
                    effIOPStartPos = effIOPStartPos + actVisual.throwVisual.globalOffSet;
                }

                if (!underAttInfo.IsNotAttackAction())
                {
                    #region UnderAttack 執行受擊
                    // When damage is zero but some was defended, nothing plays in this branch; the
                    // block feedback below covers it.
                    if (underAttInfo.underDamage == 0 && !underAttInfo.hasDefendDmg)
                    {
                        this.effectCtrl.PlayDamageNumber(underAttInfo.underDamage, effectWorldPos);
                    }
                    else if (underAttInfo.underDamage > 0)
                    {
                        dstChar.PlayUnderAttackAnimation();

                        this.audioCtrl.PlaySFX(actVisual.underSFX);

                        this.effectCtrl.PlayActionEffectIOP(actVisual.underActEffIOP, effIOPStartPos, direct);

                        this.effectCtrl.PlayDamageNumber(underAttInfo.underDamage, effectWorldPos);

                        if (dstChar.IsHero())
                        {
                            effectCtrl.ShowUnderAttackEffect();
                        }
                    }
                    #endregion
                }
                else
                {
                    #region NotAttackAction 非受擊動畫
                    {
                        dstChar.PlayUnderAttackAnimation();

                        this.audioCtrl.PlaySFX(actVisual.underSFX);

                        this.effectCtrl.PlayActionEffectIOP(actVisual.underActEffIOP, effIOPStartPos, direct);

                        if (underAttInfo.underDamage > 0)
                        {
                            this.effectCtrl.PlayDamageNumber(underAttInfo.underDamage, effectWorldPos);
                        }

                        if (dstChar.IsHero())
                        {
                            effectCtrl.ShowUnderAttackEffect();
                        }
                    }
                    #endregion
                }

                // 失去的護盾
                if (underAttInfo.lostBlock > 0)
                {
                    // Shown in addition to any damage number.
                    effectCtrl.PlayLostBlockNumber(underAttInfo.lostBlock, effectWorldPos);
                }

                // 打破護盾
                if (underAttInfo.isBeBrokenBlock)
                {
                    // A broken block takes precedence over the defended-hit effect below.
                    audioCtrl.PlaySFX(GameSFX.BrokenDefend);

                    // 打破護盾後加暈
                    {
                        // Shows the stun text and refreshes flag views; no stun flag is added
                        // here.
                        if(underAttInfo.isAddStunOfBeBrokenBlock)
                        {
                            CharacterFlagData stunData = CharacterFlagDataLinker.instance.GetData(CharacterFlagTypeInGame.Stun);

                            string beBrokenDefenceStunStr = StringDB_CharaBeha.instance.GetLocString(StringDB_CharaBeha_Keys.AddBrokenDefStun);

                            symbolCtrl.ShowActionText(dstChar, beBrokenDefenceStunStr, false, stunData.sprite);

                            dstChar.UpdateFlagViews();
                        }
                    }

                }
                else if(underAttInfo.hasDefendDmg)
                {
                    effectCtrl.PlayActionEffect(ActionEffect.DefBlocked, effectWorldPos, direct);

                    audioCtrl.PlaySFX(GameSFX.SuccessDefend);
                }


            }).OnComplete(() =>
            {
                // Reset not move
                dstChar.PlayIdleAnimation();
                dstChar.ResetViewPostion();
            });
        }

        /// <summary>
        /// Straight projectile from the attacker to dstTile. The object is positioned at once but
        /// shows its sprite and trail only when the tween starts. On landing it plays the sound and
        /// effect and is disabled.
        /// </summary>
        private Tweener VisualThrowDirect(CharacterBase srcChar, TileUnit dstTile, ActionVisualThrow throwVisual)
        {
            Vector3 direct = (dstTile.transform.position - srcChar.locationTile.transform.position).normalized;

            var item = this.effectCtrl.GetThrowObj();
            item.SetSprite(null); // 先清空以免有殘影
            item.SetDirect(direct);

            // Both ends get the same global offset.
            var srcPos = srcChar.transform.position + throwVisual.globalOffSet;
            var dstPos = dstTile.transform.position + throwVisual.globalOffSet;

            item.transform.position = srcPos;

            return item.transform.DOMove(dstPos, throwVisual.duration).OnStart(() =>
            {
                item.SetSprite(throwVisual.sprite);
                item.SetTrailEffect(throwVisual.trailEff);
            }).OnComplete(() =>
            {
                this.audioCtrl.PlaySFX(throwVisual.dstTileSFX);
                this.effectCtrl.PlayActionEffectIOP(throwVisual.dstTileEffIOP, dstPos, Vector3.zero);
                item.Disable();
            });
        }

        /// <summary>
        /// Like VisualThrowDirect but along a single DOJump arc of jumpPower with jumpCurve easing.
        /// throwDuration lets callers vary the flight time, as ParabolaSplit does.
        /// </summary>
        private Sequence VisualThrowParabola(CharacterBase srcChar, TileUnit dstTile, ActionVisualThrow throwVisual, float throwDuration)
        {
            var item = this.effectCtrl.GetThrowObj();
            item.SetSprite(null); // 先清空以免有殘影

            // set shadow
            var shadow = this.effectCtrl.GetShadowEffect();

            var srcPos = srcChar.transform.position + throwVisual.globalOffSet;
            var dstPos = dstTile.transform.position + throwVisual.globalOffSet;

            item.transform.position = srcPos;

            float localDuration = throwDuration;

            var sequence = item.transform.DOJump(dstPos, throwVisual.jumpPower, 1, localDuration).SetEase(throwVisual.jumpCurve).OnStart(() =>
            {
                item.SetSprite(throwVisual.sprite);
                item.SetTrailEffect(throwVisual.trailEff);
            }).OnComplete(() =>
            {
                this.audioCtrl.PlaySFX(throwVisual.dstTileSFX);
                this.effectCtrl.PlayActionEffectIOP(throwVisual.dstTileEffIOP, dstPos, Vector3.zero);
                item.Disable();
            });

            // The shadow tween is joined so it runs alongside the arc for the same duration.
            sequence.Join(shadow.PlayMove(ShadowType.ItemShadow, this.effectCtrl, srcPos, dstPos, localDuration, true));

            return sequence;
        }

        /// <summary>
        /// Builds a death record for the self-bombing character with damage equal to its current
        /// HP, calls SetSelfBomb, and appends an HP view update. It does not call UnderAttack; the
        /// caller adds the record to the die list.
        /// </summary>
        public CharacterUnderAttackInfo DoSelfBomb(CharacterBase dstChar, Sequence sequence)
        {
            // only for do self
            CharacterUnderAttackInfo underAttInfo = new CharacterUnderAttackInfo(dstChar, dstChar.hp, null, null, false, true, false);

            dstChar.SetSelfBomb();
            // Read after SetSelfBomb so the view shows the value that call leaves.
            int attHp = dstChar.hp;

            if(dstChar.IsEnemy())
            {
                var strugglingCharacters = dstChar.RemoveStrugglingOfStrugglingTargets();
                this.AddVisualAtTheTimeForCharacters(sequence, strugglingCharacters);
            }

            sequence.AppendCallback(() =>
            {
                dstChar.UpdateHpViews(attHp);
            });

            return underAttInfo;
        }

        /// <summary>
        /// Applies the hit to state through the character's own UnderAttack, then appends a
        /// callback that shows HP and block as they were right after this hit. Capturing the
        /// numbers here matters: later hits in the same sequence change the live values before
        /// these callbacks run.
        /// </summary>
        public bool UnderAttack(CharacterBase dstChar, Sequence sequence, CharacterUnderAttackInfo underAttInfo)
        {
            bool hasDeadThis = dstChar.UnderAttack(underAttInfo, sequence);

            int attHp = dstChar.hp;
            int attDef = dstChar.blockValue;



            // Only enemies release struggling characters on being hit.
            if(dstChar.IsEnemy())
            {
                var strugglingCharacters = dstChar.RemoveStrugglingOfStrugglingTargets();
                this.AddVisualAtTheTimeForCharacters(sequence, strugglingCharacters);
            }

            sequence.AppendCallback(() =>
            {
                dstChar.UpdateHpViews(attHp);
                dstChar.UpdateBlockNum(attDef);
            });

            return hasDeadThis;
        }

        /// <summary>
        /// Counts a combo only in arenas and only for a successful hit, and appends a UI callback
        /// showing the count reached at that point.
        /// </summary>
        public void TryCountCombo(CharacterUnderAttackInfo underAttInfo, ArenaInfo arenaInfo, Sequence sequence)
        {
            if (arenaInfo == null)
            {
                return;
            }

            if (!underAttInfo.IsSuccessHit())
            {
                return;
            }

            arenaInfo.AddComboCnt(1);

            // Captured now so each callback shows its own count, e.g. 3 then 4, rather than the
            // final total.
            int currentComboCnt = arenaInfo.comboCount;

            sequence.AppendCallback(() =>
            {
                uiGamePlayCtrl.uiComboCtrl.PlayCombo(currentComboCnt);
            });
        }

        /// <summary>
        /// Runs DeadProcess for the target of each die entry, in list order; null entries are
        /// skipped.
        /// </summary>
        public void DeadProcessBy(CharacterExecuteResult result, Sequence sequence)
        {
            foreach (var dieUnderAtt in result.dieList)
            {
                if (dieUnderAtt == null)
                {
                    continue;
                }

                CharacterBase beKiller = dieUnderAtt.underAttacker;

                this.DeadProcess(beKiller, sequence);
            }
        }

        /// <summary>
        /// Marks the character dead in state now and appends the death animation, dead visual and
        /// AI attack map clearing.
        /// </summary>
        public void DeadProcess(CharacterBase beKiller, Sequence sequence)
        {
            // Characters struggling with the dying one are released before it is marked dead.
            var strugglingCharacters = beKiller.RemoveStrugglingOfStrugglingTargets();
            this.AddVisualAtTheTimeForCharacters(sequence, strugglingCharacters);

            beKiller.SetDead(false);

            sequence.AppendCallback(() =>
            {
                beKiller.PlayDead();
                beKiller.SetDeadVisual();
                beKiller.ClearAIAllAttackMaps();
            });
        }

        /// <summary>
        /// Appends one reset callback per character, each built with values captured at this
        /// moment; null or empty lists add nothing.
        /// </summary>
        private void AddVisualAtTheTimeForCharacters(Sequence sequence, List<CharacterBase> targets)
        {
            if (targets == null)
            {
                return;
            }

            if (targets.Count == 0)
            {
                return;
            }

            foreach (var character in targets)
            {
                sequence.AppendCallback(this.VisualAtTheTime(character));
            }
        }

        /// <summary>
        /// Captures isActionDone and isDead now and restores the view with them when the callback
        /// plays.
        /// </summary>
        private TweenCallback VisualAtTheTime(CharacterBase character)
        {
            bool attActDone = character.isActionDone;
            bool attIsDead = character.isDead;

            return () =>
            {
                character.ResetVisual(attActDone, attIsDead);
                character.CheckRecycleStrugglingSymbols();
            };
        }

        /// <summary>
        /// 0.15 s OutBack move to dstTile. On start it hides AI maps and refreshes the old tile's
        /// item view. On completion it refreshes the new tile and snaps position and sorting.
        /// Callers do the logical relocation.
        /// </summary>
        public Tweener VisualPushTo(CharacterBase srcChar, TileUnit srcTile, TileUnit dstTile)
        {
            return srcChar.transform.DOMove(dstTile.transform.position, 0.15f).SetEase(Ease.OutBack).OnStart(() =>
            {
                srcChar.HideAIAttackMaps();
                srcTile.UpdateItemView();
            }).OnComplete(() =>
            {
                dstTile.UpdateItemView();
                srcChar.SetPostion(dstTile);
                srcChar.SetViewSortingLayer(dstTile);
            });
        }

        /// <summary>
        /// Blocked push: the character moves to half a unit short of the neighbour tile's centre in
        /// direct. It then either shakes the blocking character with the "other" sound, or waits
        /// 0.2 s with the border sound, and finally returns to srcTile.
        /// </summary>
        private Sequence VisualPushAndBounceBack(CharacterBase srcChar, TileUnit srcTile, HexDirect direct, TileUnit dstTile)
        {
            Sequence seq = DOTween.Sequence();

            Vector3 deltaPos = TileUnit.GetDeltaPosition(direct);
            Vector3 normalizedDeltaPos = deltaPos.normalized;

            // Centre of the neighbour tile in the push direction, from srcTile plus the
            // direction's delta.
            var baseAttackPos = srcTile.transform.position + deltaPos;

            //pre bounch
            seq.Append(srcChar.transform.DOMove(baseAttackPos - 0.5f * normalizedDeltaPos, 0.1f).SetEase(Ease.Linear));

            // bounch
            if (dstTile != null && dstTile.charaBase != null)
            {
                // The blocker's own view shakes and is reset afterward; its state is unchanged
                // here.
                var dstChar = dstTile.charaBase;

                var dstView = dstChar.view;

                seq.AppendCallback(() =>
                {
                    this.audioCtrl.PlaySFX(GameSFX.BounceBack_Other);
                });

                seq.Append(dstView.transform.DOShakePosition(0.2f, 0.2f, 30, 90, false, true).SetRelative().OnComplete(() =>
                {
                    dstChar.ResetViewPostion();
                }));
            }
            else
            {
                seq.AppendCallback(() =>
                {
                    this.audioCtrl.PlaySFX(GameSFX.BounceBack_Border);
                });

                seq.AppendInterval(0.2f);
            }

            // ** bounch back
            this.AddVisualBounceBackToSeq(seq, srcChar, srcTile, direct);

            return seq;
        }

        /// <summary>
        /// Moves the character to dstTile in 0.15 s. Directions whose normalized x is about zero
        /// get a straight move; others get a 0.4 jump. Both finish by refreshing the tile item view
        /// and snapping position and sorting.
        /// </summary>
        private void AddVisualBounceBackToSeq(Sequence seq, CharacterBase srcChar, TileUnit dstTile, HexDirect direct)
        {
            Vector3 deltaPos = TileUnit.GetDeltaPosition(direct);

            if (Mathf.Approximately(deltaPos.normalized.x, 0))
            {
                seq.Append(srcChar.transform.DOMove(dstTile.transform.position, 0.15f).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    dstTile.UpdateItemView();
                    srcChar.SetPostion(dstTile);
                    srcChar.SetViewSortingLayer(dstTile);
                }));
            }
            else
            {
                seq.Append(srcChar.transform.DOJump(dstTile.transform.position, 0.4f, 1, 0.15f).SetEase(Ease.OutSine).OnComplete(() =>
                {
                    dstTile.UpdateItemView();
                    srcChar.SetPostion(dstTile);
                    srcChar.SetViewSortingLayer(dstTile);
                }));
            }
        }

        /// <summary>
        /// The type is chosen when the callback runs. Since state changes happen before the
        /// sequence plays, IsWinCombat already sees kills made by this attack. A win gives LastHit
        /// for one hit and LastComboHit for more; otherwise it is Hit or ComboHit. For example,
        /// attackCount 3 without a win gives ComboHit.
        /// </summary>
        private TweenCallback PlaySlowMotion(int attackCount = 1)
        {
            return () =>
            {
                SlowMotionType type = SlowMotionType.Hit;

                if(this.gamePlayCtrl.IsWinCombat())
                {
                    if (attackCount <= 1)
                    {
                        type = SlowMotionType.LastHit;
                    } 
                    else
                    {
                        type = SlowMotionType.LastComboHit;
                    } 
                }
                else
                {
                    if (attackCount <= 1)
                    {
                        type = SlowMotionType.Hit;
                    }
                    else
                    {
                        type = SlowMotionType.ComboHit;
                    }
                }

                this.gamePlayCtrl.slowMotionCtrl.Play(type);
            };
        }

        /// <summary>
        /// 0.075 s per hex, clamped to 0.1–0.3 s: distance 1 gives 0.1, 3 gives 0.225, and 5
        /// (0.375) gives 0.3.
        /// </summary>
        private float GetChargeDuration(TileUnit srcTile, TileUnit dstTile)
        {
            return Mathf.Clamp(TileUnit.GetHexDistance(srcTile.hexPosition, dstTile.hexPosition) * 0.075f, 0.1f, 0.3f);
        }

        /// <summary>
        /// A charge that hits a border. The attacker runs toward dstTile and stops half a unit
        /// offset along +deltaNormalized, with the border sound and shake on arrival. It then
        /// bounces onto dstTile and is stunned. The null result means a hero attacker adds no stun
        /// card count.
        /// </summary>
        public void ExecuteChargeOnBounchBackBorder(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
        {
            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            TileUnit srcTile = srcChar.locationTile;

            HexDirect? directOfDstToSrc = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);

            Vector3 deltaPos = TileUnit.GetDeltaPosition(directOfDstToSrc.Value);
            Vector3 deltaNormalized = deltaPos.normalized;


            float chargeDuration = this.GetChargeDuration(srcTile, dstTile);

            // on hit pos
            Vector3 localDstPos = dstTile.transform.position + deltaNormalized * 0.5f;
            localSeq.Append(this.VisualChargeMove(srcChar, dstTile, localDstPos, chargeDuration, actVisual));

            float insertWaitTime = chargeDuration;
            //no damage play shark cam
            localSeq.InsertCallback(insertWaitTime, () =>
            {
                     audioCtrl.PlaySFX(GameSFX.BounceBack_Border);
            });

            localSeq.Insert(insertWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));


            // hit bounch Back

            this.AddVisualBounceBackToSeq(localSeq, srcChar, dstTile, directOfDstToSrc.Value);

            // A smaller shake runs alongside the bounce.
            localSeq.Join(this.rootSys.PlayShakeCam(0.1f, 0.1f, 15));

            // 失去重心
            this.AddStun(srcChar, localSeq, null);

            localSeq.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.PlayIdleAnimation(); });

            // State moves to dstTile immediately; the sequence only shows the move later.
            srcChar.ResetLocationTile(dstTile);

            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);
        }

        /// <summary>
        /// Plain charge movement with no hit. It is queued with chargeDuration as the wait and a
        /// short rate, not the sequence's full length.
        /// </summary>
        public void ExecuteChargeMove(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
        {
            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            TileUnit srcTile = srcChar.locationTile;

            // on hit pos
            Vector3 localDstPos = dstTile.transform.position;
            float chargeDuration = this.GetChargeDuration(srcTile, dstTile);
            localSeq.Append(this.VisualChargeMove(srcChar, dstTile, localDstPos, chargeDuration, actVisual));

            localSeq.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.PlayIdleAnimation(); });

            srcChar.ResetLocationTile(dstTile);

            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), chargeDuration, CommandWaitRate.Short);
        }

        /// <summary>
        /// Applies burn damage through TrueAttack; if it kills, DeadProcess fills localSeq. The
        /// burn effect coroutine is queued first, then the death sequence, which is empty when the
        /// target survives.
        /// </summary>
        public void ExecuteBurn(VisualActionsCommand visualCmd, CharacterBase dstChar, int burnAttPower)
        {
            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            if (dstChar.TrueAttack(burnAttPower, false))
            {
                DeadProcess(dstChar, localSeq);
            }

            float waitTime = 0.25f;
            visualCmd.Add(PlayBurnAttackEffect(dstChar, burnAttPower, waitTime), waitTime, CommandWaitRate.Normal);
            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);
        }

        /// <summary>
        /// Immediate burn feedback: shake, hurt animation, HP view from current HP, camera shake,
        /// sound, coloured damage number and effect. After duration it returns to idle. The shake
        /// is started directly, not inside a sequence.
        /// </summary>
        public IEnumerator PlayBurnAttackEffect(CharacterBase dstChar, int dmg, float duration = 0.25f)
        {
            CharacterView dstView = dstChar.view;

            dstView.transform.DOShakePosition(0.1f, 0.1f, 15, 90, false, true);

            dstChar.PlayUnderAttackAnimation();
            dstChar.UpdateHpViews(dstChar.hp);

            this.rootSys.PlayShakeCam(0.1f, 0.1f, 15);

            this.audioCtrl.PlaySFX(GameSFX.BurnHurt);

            this.effectCtrl.PlayDamageNumber(dmg, dstView.transform.position, GameColorData.instance.DMG_NUMBER_BURNATTACK);

            this.effectCtrl.PlayActionEffect(ActionEffect.BurnHurt, dstView.transform.position, Vector3.zero);

            if (dstChar.IsHero())
            {
                effectCtrl.ShowUnderAttackEffect();
            }

            yield return new WaitForSeconds(duration);

            dstChar.PlayIdleAnimation();
        }

        /// <summary>
        /// Gives every tile in the map the status for a fixed number of turns: Curse 5, Burn 3, any
        /// other value 0. None or a null map does nothing.
        /// </summary>
        public void AddTileStatus(AttackExecuteMap executeMap, TileStatusType tileStatus)
        {
            if(tileStatus == TileStatusType.None)
            {
                return;
            }

            if (executeMap == null)
            {
                return;
            }

            UnityEngine.Debug.Log("執行增加 地形要求");
            int newTurnCnt = 0;
            switch (tileStatus)
            {
                case TileStatusType.Curse:
                    newTurnCnt = 5;
                    break;
                case TileStatusType.Burn:
                    newTurnCnt = 3;
                    break;
            }

            foreach (var mapUnit in executeMap)
            {
                if (mapUnit == null)
                {
                    continue;

                }

                if (mapUnit.tile == null)
                {

                    continue;

                }

                mapUnit.tile.AddTileStatus(tileStatus, newTurnCnt);
            }
        }

      

        /// <summary>
        /// Refreshes each tile's status visual within one frame; null units or tiles are skipped.
        /// </summary>
        public IEnumerator UpdateCharacterFlagsOfTiles(AttackExecuteMap executeMap)
        {
            foreach (var mapUnit in executeMap)
            {
                if (mapUnit == null)
                {
                    continue;

                }

                if (mapUnit.tile == null)
                {

                    continue;

                }

                mapUnit.tile.UpdateVisualTileStatus();
            }

            yield return null;

        }

        /// <summary>
        /// Coroutine for an action from srcChar to dstChar. It plays the caster animation, sound
        /// and effect, then waits for the Direct or Parabola projectile to land, or for actDuration
        /// when there is no throw visual. Finally it resets the caster and plays the under effect
        /// on the target. Other throw types log a warning and go on without waiting.
        /// </summary>
        public IEnumerator PlaySingingTo(CharacterBase srcChar, CharacterBase dstChar, ActionVisual actVisual)
        {
            TileUnit dstTile = dstChar.locationTile;


            Vector3 srcPos = srcChar.locationTile.transform.localPosition;

            if (actVisual.throwVisual != null)
            {
                srcPos += actVisual.throwVisual.globalOffSet;
            }

            {
                if (actVisual.isOverrideAni)
                {
                    srcChar.PlayOverrideAnimation(actVisual.specialAni);
                }
                else
                {
                    srcChar.PlayAttackAnimation();
                }

                this.audioCtrl.PlaySFX(actVisual.actionSFX);

                this.effectCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, srcPos, Vector3.zero);

                // throw Vision
                ActionVisualThrow throwVisual = actVisual.throwVisual;
                if (throwVisual != null)
                {
                    switch (throwVisual.throwType)
                    {
                        case ActionVisualThrowType.Direct:
                            var throwDirectResult = VisualThrowDirect(srcChar, dstTile, throwVisual);

                            // 等待直線法投擲物完成後攻擊
                            yield return throwDirectResult.WaitForCompletion();
                            break;
                        case ActionVisualThrowType.Parabola:
                            var throwParabolaResult = VisualThrowParabola(srcChar, dstTile, throwVisual, throwVisual.duration);

                            // 等待拋物線投擲物完成後攻擊
                            yield return throwParabolaResult.WaitForCompletion();
                            break;
                        default:
                            Debug.LogWarning("PlaySingingTo no this setting ActionVisualThrowType: " + throwVisual.throwType.ToString());
                            break;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(actVisual.actDuration);
                }

                srcChar.PlayIdleAnimation();
                srcChar.ResetViewPostion();

                // Read after the wait, so it follows the target's view wherever it is then.
                Vector3 dstPos = dstChar.view.transform.position;
                if (actVisual.throwVisual != null)
                {
                    dstPos += actVisual.throwVisual.globalOffSet;
                }  
                
                this.audioCtrl.PlaySFX(actVisual.underSFX);
                this.effectCtrl.PlayActionEffectIOP(actVisual.underActEffIOP, dstPos, Vector3.zero);
            }


          
        }
    

        /// <summary>
        /// Fires each active ball in magicBalls at the character on dstTile. A ball's HP is its
        /// attack power, turned into damage by GetAttackDamageForAI. Each ball is thrown at
        /// waitAttackTime + index * intervalAttack and hits as a ranged last hit, so no return
        /// damage is recorded. The ball itself is killed through DeadProcess.
        /// </summary>
        public CharacterExecuteResult ExecuteMagicBalls(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual, List<CharacterBase> magicBalls)
        {
            CharacterExecuteResult result = new CharacterExecuteResult(srcChar);

            Sequence overallSequence = DOTween.Sequence();
            overallSequence.Pause();

            overallSequence.Append(this.VisualMeleeAttack(srcChar, dstTile, actVisual));

            float waitAttackTime = actVisual.GetDurationOfWaitAttackTime();
            float intervalAtt = actVisual.intervalAttack;

            // Counts every list entry, including null or inactive balls that are skipped below.
            result.excecuteCount = magicBalls.Count;

            overallSequence.InsertCallback(waitAttackTime, this.VisualCharaAttackAni(srcChar, dstTile, actVisual));

            bool isPlaySlowMotion = true;

            CharacterBase dstChar = dstTile.charaBase; // 要彈到球的角色

            for (int ballIndex = 0; ballIndex < magicBalls.Count; ballIndex++)
            {
                CharacterBase srcBall = magicBalls[ballIndex];

                if (srcBall == null)
                {
                    continue;
                }

                if(!srcBall.isActive)
                {
                    continue;
                }

                TileUnit srcBallTile = srcBall.locationTile;

                int atkPowValue = srcBall.hp;

                // Index-based, so a skipped ball leaves its time slot empty.
                float currAttWaitTime = waitAttackTime + ballIndex * intervalAtt; 

                // throw Vision
                ActionVisualThrow throwVision = actVisual.throwVisual;

                if (throwVision != null)
                {
                    switch (throwVision.throwType)
                    {
                        case ActionVisualThrowType.Direct:

                            // visual dissappear
                            overallSequence.InsertCallback(currAttWaitTime, () => srcBall.PlayDead());

                            overallSequence.Insert(currAttWaitTime, this.VisualThrowDirect(srcBall, dstTile, throwVision));

                            currAttWaitTime += throwVision.duration;
                            break;


                        default:
                            Debug.LogWarning("ExecuteMagicBalls no this setting ActionVisualThrowType: " + throwVision.throwType.ToString());
                            break;
                    }
                }

                // attack
                {
                    Sequence localActSeq = DOTween.Sequence();

                    int totalDmg = AttackDamageCalculator.GetAttackDamageForAI(atkPowValue, srcChar, dstChar, null);

                    CharacterUnderAttackInfo localUnderAttInfo = new CharacterUnderAttackInfo(dstChar, totalDmg, srcChar, null, false, true, true);
                    if (this.UnderAttack(dstChar, localActSeq, localUnderAttInfo))
                    {
                        result.AddDieInfo(localUnderAttInfo);
                    }

                    // Each ball counts as one successful attack.
                    result.successOfAttack++;

                    localActSeq.Append(this.VisualUnderAttack(dstChar, actVisual, localUnderAttInfo, srcBall));

                    result.TryAddHitter(localUnderAttInfo);

                    result.totalAttackDmg += totalDmg;

                    if (isPlaySlowMotion)
                    {
                        isPlaySlowMotion = false;
                        overallSequence.InsertCallback(currAttWaitTime, this.PlaySlowMotion());
                        overallSequence.Insert(currAttWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));
                    }

                    overallSequence.Insert(currAttWaitTime, localActSeq);

                    // The ball dies in state now; its death visuals are appended at the sequence's
                    // current end.
                    this.DeadProcess(srcBall, overallSequence);
                }
            }

            // The single-hit maximum is set to the sum of all hits: balls dealing 4 and 6 give 10.
            result.UpdateOnceMaxDmg(result.totalAttackDmg);

            this.DeadProcessBy(result, overallSequence);

            overallSequence.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.FinishAttackAnimation(); });

            visualCmd.Add(this.rootSys.WaitForPlaySequence(overallSequence), overallSequence.Duration(true), CommandWaitRate.Long);

            return result;
        }

        // ai flag

        public CharacterFlagData GetAIFlagDataForHealOnUnderAtt(CharacterBase srcChar)
        {
            // Returns the data of the attacker's first AI_HealByHasFlagOnUnderAtt flag, or null
            // when it has none. That data names the flag a target must carry to be healed.
            CharacterFlagInfo firstFlagInfo = srcChar.usingCharaFlags.GetFirstFlagInfo(CharacterFlagType.AI_HealByHasFlagOnUnderAtt);

            if(firstFlagInfo == null)
            {
                return null;
            }

            return firstFlagInfo.data;
        }

        /// <summary>
        /// True means the hit is replaced. Once the target carries the flag it takes no damage,
        /// even when it is the attacker, at full HP, or the value is zero or less. Only in the
        /// remaining case is the value added as HP, with the shown heal amount captured for the
        /// effect. False means the normal hit proceeds.
        /// </summary>
        private  bool DoHealDmgByFlagOnUnderAtt(CharacterFlagData healDmgByFlagData,  CharacterBase srcChar, CharacterBase dstChar, int healValue, Sequence seq)
        {
            if (healDmgByFlagData == null)
            {
                return false;
            }

            if (dstChar == null)
            {
                return false;
            }

            if(!dstChar.usingCharaFlags.HasFlag(healDmgByFlagData))
            {
                return false;
            }

            // the same
            if (ReferenceEquals(dstChar, srcChar))
            {
                return true;
            }

            if (dstChar.hp == dstChar.GetHpMax())
            {
                return true;
            }

            if(healValue <= 0)
            {
                return true;
            }

            // source target
            if (healValue > 0)
            {
                int showHealValue = dstChar.AddHp(healValue, false);

                seq.AppendCallback(() =>
                {
                    rootSys.DoPlayHealEffect(dstChar, showHealValue); 
                });
            }

            return true;
        }

        /// <summary>
        /// Jump attack. The attacker is moved to dstTile in state at once, and a big jump visual is
        /// queued first with a Wait rate. The attack sequence is queued after it, with rounds
        /// starting at zero. The character originally on dstTile is still hit there and, on the
        /// last round, pushed to a random free neighbour.
        /// </summary>
        public CharacterExecuteResult ExecuteJumpAttackAI(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, AttackExecuteMap executeMap, AttackDamageCalculator attDmgCalculator, ActionVisual actVisual, UsingCardFlags usingCardFlags = null, ArenaInfo arenaInfo = null)
        {
            CharacterExecuteResult result = new CharacterExecuteResult(srcChar);

            int multiAttackCount = 1;
            bool isPush = false;
            TileStatusType addTileStatus = TileStatusType.None;
            if (usingCardFlags != null)
            {
                multiAttackCount = usingCardFlags.GetMultiAttackCount();
                isPush = usingCardFlags.HasFlag(CardFlagType.Push);

                // 新增地形要求類型
                if (usingCardFlags.HasFlag(CardFlagType.AddTileSatusCurse))
                {
                    addTileStatus = TileStatusType.Curse;
                }
                else if (usingCardFlags.HasFlag(CardFlagType.AddTileStatusBurn))
                {
                    addTileStatus = TileStatusType.Burn;
                }
            }
            result.excecuteCount = multiAttackCount;

            TileUnit srcTile = srcChar.locationTile;

            int distTileToTile = TileUnit.GetHexDistance(srcTile.hexPosition, dstTile.hexPosition);

            float duration = 0.75f;
            bool isPlaySlowMotion = true;
            // These values and the 0.75 s duration are handed to VisualBigJumpTo; the command
            // itself waits for duration.
            float waitTime = 3f;
            var jumpCurve = this.rootSys.bigJumpCurve;

            // ** 直接瞬移
            CharacterBase originDstChar = dstTile.charaBase;
            // State moves first, so area lookups below find the attacker on dstTile.
            srcChar.ResetLocationTile(dstTile);

            // ** Vision -> move to
            visualCmd.Add(this.rootSys.move.VisualBigJumpTo(srcChar, srcTile, dstTile, duration, waitTime, jumpCurve), duration, CommandWaitRate.Wait);

            // ** Attack flow
            Sequence localSeq = DOTween.Sequence();
            localSeq.Pause();

            if (isPush)
            {
                executeMap.OrderByPoint();
            }

            float intervalAtt = actVisual.intervalAttack;


            // attack
            for (int i = 0; i < multiAttackCount; i++)
            {
                if(srcChar.isDead)
                {
                    break;
                }

                bool isLastAttack = i == multiAttackCount - 1;
                float localWaitTime = i * intervalAtt;

                //  attack
                bool isFirstCheckSuccessAtt = false;
                foreach (var mapUnit in executeMap)
                {
                    CharacterBase localDstChar = mapUnit.tile.charaBase;
                    TileUnit localDstTile = mapUnit.tile;

                    // The landing tile now holds the attacker, so the saved original occupant is
                    // used instead.
                    if(ReferenceEquals(mapUnit.tile, dstTile))
                    {
                        localDstChar = originDstChar;

                        localDstTile = dstTile;
                    }

                    if (localDstChar == null)
                    {
                        continue;
                    }
                    if (ReferenceEquals(localDstChar, srcChar))
                    {
                        continue;
                    }


                    Sequence localActSeq = DOTween.Sequence();

                    int totalDmg = attDmgCalculator.GetDamage(localDstChar);

                    CharacterUnderAttackInfo localUnderAttInfo = new CharacterUnderAttackInfo(localDstChar, totalDmg, srcChar, usingCardFlags, false, isLastAttack, false);
                    if (this.UnderAttack(localDstChar, localActSeq, localUnderAttInfo))
                    {
                        result.AddDieInfo(localUnderAttInfo);
                    }

                    if (!isFirstCheckSuccessAtt)
                    {
                        isFirstCheckSuccessAtt = true;
                        result.successOfAttack++;


                        this.TryCountCombo(localUnderAttInfo, arenaInfo, localActSeq);
                    }

                    localActSeq.Append(this.VisualUnderAttack(localDstChar, actVisual, localUnderAttInfo, srcChar));

                    result.TryAddHitter(localUnderAttInfo);

                    result.totalAttackDmg += totalDmg;
                    result.UpdateOnceMaxDmg(attDmgCalculator.GetOnceMaxDmg(totalDmg, multiAttackCount));

                    this.ReturnAttack(false, isLastAttack, localUnderAttInfo, ref result);

                    if (isLastAttack)
                    {
                        if (ReferenceEquals(localDstChar, originDstChar))
                        {
                            // A random neighbour with no character is chosen as the push
                            // destination.
                            var oppositeTile = localDstTile.GetNoCharaRandomNeighborTile(1);

                            if (oppositeTile != null)
                            {
                                var pushDirect = localDstTile.GetNeighborTileDirect(oppositeTile);
                                if (pushDirect != null)
                                {
                                    this.Push(localActSeq, localDstChar, localDstTile, pushDirect.Value, result);
                                }
                            }
                            else
                            {
                                // With no free neighbour, the target is relocated to the result of
                                // a second lookup and slid there, bypassing the Push stun logic.
                                Debug.LogWarning("[ExecuteJumpAttackAI] warning, no any tile for originChara");

                                oppositeTile = localDstTile.GetNoCharaRandomNeighborTile(6);

                                localDstChar.ResetLocationTile(oppositeTile);

                                localActSeq.Join(this.rootSys.attack.VisualPushTo(localDstChar, localDstTile, oppositeTile));
                            }

                            this.TryDoLoseBalance(localDstChar, localActSeq, ref result);

                        }
                        else if (isPush)
                        {
                            // Other targets are pushed only with the Push card flag, as in
                            // ExecuteAttack.
                            if (localDstChar.CanBePush() && mapUnit.pushToDirect != null)
                            {
                                this.Push(localActSeq, localDstChar, localDstTile, mapUnit.pushToDirect.Value, result);
                                this.TryDoLoseBalance(localDstChar, localActSeq, ref result);
                            }
                        }
                    }

                    if (isPlaySlowMotion)
                    {
                        isPlaySlowMotion = false;
                        localSeq.InsertCallback(localWaitTime, this.PlaySlowMotion(multiAttackCount));
                        localSeq.Insert(localWaitTime, this.rootSys.PlayShakeCam(0.2f, 0.2f, 30));
                    }

                    localSeq.Insert(localWaitTime, localActSeq);
                }
            }

            this.DeadProcessBy(result, localSeq);

            localSeq.AppendCallback(() => { srcChar.ResetViewPostion(); srcChar.PlayIdleAnimation(); });

            visualCmd.Add(this.rootSys.WaitForPlaySequence(localSeq), localSeq.Duration(true), CommandWaitRate.Long);

            // 增加地形要求
            if (addTileStatus != TileStatusType.None)
            {
                this.AddTileStatus(executeMap, addTileStatus);
                visualCmd.Add(this.UpdateCharacterFlagsOfTiles(executeMap), 0f, CommandWaitRate.Short);
            }

            return result;
        }

        /// <summary>
        /// Flips an AI character's attack direction in state now and queues a 0.2 s flicker visual.
        /// Nothing happens when either character, either tile, or the AI behaviour is missing.
        /// </summary>
        public void ExecuteSwapAttackDirect(VisualActionsCommand visualCmd, CharacterBase srcChar, CharacterBase dstChar )
        {
            if( srcChar == null)
            {
                return;
            }

            if(dstChar == null)
            {
                return;
            }

            if(dstChar.aiBehaviour == null)
            {
                return;
            }

            var srcTile = srcChar.locationTile;
            var dstTile = dstChar.locationTile;

            if (srcTile == null)
            {
                return;
            }

            if (dstTile == null)
            {
                return;
            }

            // The direction is swapped in AI state before the flicker plays.
            dstChar.aiBehaviour.SwapAttackDirect();

            float duration = 0.2f;

            visualCmd.Add(this.PlaySwapAttackDirect(dstChar, duration), duration, CommandWaitRate.Normal);

            Debug.Log($"ExecuteSwapAttackDirect Done: {dstChar.name}");
        }

        /// <summary>
        /// Flicker: two steps, each turning the view away and back, with a step time of duration /
        /// 2 / 2 (0.05 s for 0.2, so 0.2 s in all). It then leaves the view flipped and refreshes
        /// the prepare symbols.
        /// </summary>
        private IEnumerator PlaySwapAttackDirect(CharacterBase dstChar, float duration)
        {
            if(dstChar == null)
            {
                yield break;
            }

            var dstView = dstChar.view;
            if(dstView == null)
            {
                yield break;
            }

            this.audioCtrl.PlaySFX(GameSFX.SwapAttackDirect);
            dstView.transform.DOShakePosition(duration, 0.1f, 15, 90, false, true).SetRelative();

            bool originDirect = dstView.GetDirect();

            int step = 2;

            float durationOfStep = duration / step / 2;

            for (int i = 0; i < step; i++)
            {
                dstView.SetDirect(!originDirect);
                yield return new WaitForSeconds(durationOfStep);

                dstView.SetDirect(originDirect);
                yield return new WaitForSeconds(durationOfStep);
            }

            dstView.SetDirect(!originDirect);

            // visual
            if(dstChar.aiBehaviour != null)
            {
                dstChar.aiBehaviour.ShowPrepareSymbols();
            }
        }

        /// <summary>
        /// Frees trap items on the map tiles in state and collects them. If there are any, a
        /// coroutine plays their removal.
        /// </summary>
        private void ExecuteCleanTraps(VisualActionsCommand visualCmd, AttackExecuteMap executeMap)
        {
            List<ItemBase> cleanTraps = new List<ItemBase>();

            foreach (var mapUnit in executeMap)
            {
                TileUnit localDstTile = mapUnit.tile;

                if (localDstTile == null)
                {
                    continue;
                }

                if (!localDstTile.HasTrap())
                {
                    continue;
                }

                var trap = localDstTile.itemBase;

                if(trap == null)
                {
                    continue;
                }

                // Freed now, so logic no longer sees the trap before the visual removes it.
                trap.Free();

                cleanTraps.Add(trap);
            }

            if (cleanTraps.Count <= 0)
            {
                return;
            }

            float duration = 0.1f;

            visualCmd.Add(this.PlayCleanTraps(cleanTraps), duration, CommandWaitRate.Normal);

            Debug.Log("ExecuteCleanTrap Done");
        }

        /// <summary>
        /// One sound for the whole batch, then an effect at each trap and its return to the item
        /// controller.
        /// </summary>
        private IEnumerator PlayCleanTraps(List<ItemBase> cleanTraps)
        {
            var actVisual = this.rootSys.cleanTrapAV;

            this.audioCtrl.PlaySFX(actVisual.actionSFX);

            foreach (var trap in cleanTraps)
            {
                this.effectCtrl.PlayActionEffectIOP(actVisual.actionEffIOP, trap.transform.position, Vector3.zero);

                this.gamePlayCtrl.itemCtrl.RecycleUsingItem(trap);
            }

            yield return null;
        }
    }
}
