/*
 * Runs a wizard that fights through summoned magic balls. Each turn, AIProcess clears the
 * selection and ticks its counters. If no balls remain, it teleports, spawns a new batch and
 * orders one ball to attack. Otherwise it either raises a magic block or teleports away from a
 * nearby hero, then fires all balls or just one. OnUnderAttack arms the magic block, and
 * DoDefendByMagicBlock consumes it on the next tree build. selectedMagicBalls is public so each
 * ball's own AI can check whether it was chosen.
 */
using System.Collections.Generic;
using NPBehave;
using UnityEngine;

namespace Survivor
{
    public class AIWizardBehaviour : AIBehaviourBase
    {
        public static string AIID = "Wizard";

        [SerializeField]
        public AIActionSpawn spawnAction;
        /// <summary>
        /// Upper bound for spawnAmount, which grows by one on every turn that starts with no balls;
        /// Init resets spawnAmount to 3.
        /// </summary>
        [SerializeField]
        private int spawnLimit = 5;
        [SerializeField]
        private int spawnAmount = 3;

        [SerializeField]
        public AIActionMagicBallAttack magicAttAct;
        [SerializeField]
        public AIActionMagicBallAttack magicAttActAll;

        [SerializeField]
        public EffectItem teleportEffect;

        [SerializeField]
        public AudioClipExten teleportSFX;

        [SerializeField]
        public CharacterFlagData magicBlockFlagData;
        [SerializeField]
        public ParticleSystem magicBlockEffect;
        [SerializeField]
        public ParticleSystem magicBlockOnHitEffect;
        [SerializeField]
        private bool isNeedToUseMagicBlock = false;
        [SerializeField]
        private int magicBlockCoolDown = 0;
        /// <summary>
        /// Turns to wait before a full volley. It counts down each turn and is only tested for
        /// being above zero.
        /// </summary>
        [SerializeField]
        private int allBallShootTimer = 0;

        public List<CharacterBase> selectedMagicBalls = new List<CharacterBase>();

        /// <summary>
        /// Holds the balls SpawnMagicBalls created during this turn's tree; it is null otherwise,
        /// and attacks then draw on active balls through AIShareInfo.
        /// </summary>
        private List<CharacterBase> createdMagicBallsInThisRound;

        public override void Init(CharacterBase characterBase, IAIBehaOutsideNeeded outsideNeeded)
        {
            this.aiID = AIWizardBehaviour.AIID;
            this.spawnAmount = 3;
            base.Init(characterBase, outsideNeeded);
        }

        public override void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, DG.Tweening.Sequence seq)
        {
            // Hit feedback plays only while the block effect is already playing.
            if (this.magicBlockEffect.isPlaying)
            {
                this.magicBlockOnHitEffect.Play(true);
            }

            // If hit by an attack action => Play Magic Defense
            if (false == underAttInfo.IsNotAttackAction())
            {
                // Any attack action arms the block once its cooldown is spent. Arming sets the
                // cooldown to 2, and two AIProcess decrements bring it back to 0.
                if (this.magicBlockCoolDown <= 0)
                {
                    this.isNeedToUseMagicBlock = true;
                    int cooldownCnt = 2;
                    this.magicBlockCoolDown = cooldownCnt;
                }
            }

            base.OnUnderAttack(underAttInfo, seq);
        }

        public override void PlayDead()
        {    
            // StopEmitting lets the particles already emitted fade out.
            if (this.magicBlockEffect.isPlaying)
            {
                this.magicBlockEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        protected override void ResetAIPreStart()
        {
            if (this.magicBlockEffect.isPlaying)
            {
                this.magicBlockEffect.Stop(true);
            }

            base.ResetAIPreStart();
        }

        protected override Node AIProcess()
        {
            // Cleared first, so balls building their trees afterwards see only this turn's
            // selection.
            this.selectedMagicBalls.Clear();
            this.createdMagicBallsInThisRound = null;

            int magicBallCnt = DrabeVan.Singleton<AIShareInfo>.instance.GetActiveAICount(AIWizardMagicBallBehaviour.AIID);

            this.AutoFetchTracingTarget(GameTags.Hero);

            this.magicBlockCoolDown -= 1;
            if (this.magicBlockCoolDown <= 0)
            {
                this.magicBlockCoolDown = 0;
            }

            // With two or fewer balls the volley delay is dropped. With more, the timer keeps
            // counting down and may go below zero, which still counts as ready.
            this.allBallShootTimer -= 1;
            if (magicBallCnt <= 2)
            {
                this.allBallShootTimer = 0;
            }

            // On an empty field, the batch grows (3 becomes 4, capped at spawnLimit) and the block
            // state is cleared. The volley delay is set to 2, so the new batch attacks singly
            // until it counts down.
            if (magicBallCnt <= 0)
            {
                this.spawnAmount += 1;
                if (this.spawnAmount >= this.spawnLimit)
                {
                    this.spawnAmount = this.spawnLimit;
                }

                this.magicBlockCoolDown = 0;

                this.allBallShootTimer = 2;

                this.isNeedToUseMagicBlock = false;

                // SpawnMagicBalls fills createdMagicBallsInThisRound before DoAttackByMagicBall
                // runs, so the single attacker comes from the new batch. SpawnMagicBalls returns
                // void, so its Action succeeds even when nothing spawned.
                return new Sequence(
                    new AITeleport(this, 3, true, this.teleportEffect, this.teleportSFX),
                    new NPBehave.Action("SpawnMagicBalls", SpawnMagicBalls),
                    this.DoAttackByMagicBall()
                );
            }

            var teleportRadius = 2;
            // Teleport radius grows from 2 to 3 once hp falls to half or below.
            if (characterBase.GetHpPercent() <= 0.5f)
            {
                teleportRadius = 3;
            }

            // In the first Selector, the magic block replaces movement on the turn it fires. The
            // second Selector fires a full volley when the timer allows, and a single ball
            // otherwise.
            return new Sequence(
                new Selector(
                    this.DoDefendByMagicBlock(),
                    this.DoTeleportOrStay(teleportRadius)
                ),
                new Selector(
                    this.DoAttackByMagicBalls(),
                    this.DoAttackByMagicBall()
                )
            );
        }

        private Node DoDefendByMagicBlock()
        {
            if (false == this.isNeedToUseMagicBlock)
            {
                return new AITaskFailer("No need to use Magic Block");
            }

            // Consumed while the tree is built, so one arming gives at most one block.
            this.isNeedToUseMagicBlock = false;

            this.magicBlockEffect.Play(true);
            
            if (DrabeVan.RandomHelper.IsPass(20))
            {
                var words = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Wizard_MagicBlock);
                this.DoPlayMurmurProcess(words, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            this.DoPlayAddCharaFlag(visualActsCmd, this.magicBlockFlagData, 1, 0.5f);
            return new AITaskDonothing("DoDefendByMagicBlock DONE");
        }

        private Node DoTeleportOrStay(int teleportRadius)
        {
            // Teleports only when a hero is within distance 1; otherwise the wizard stays put.
            if (this.IsAnyHeroClose(1))
            {
                return new AITeleport(this, teleportRadius, true, this.teleportEffect, this.teleportSFX);
            }

            return new AITaskDonothing("Stay no move");
        }

        private Node DoAttackByMagicBall()
        {
            return new NPBehave.Action("DoPrepareAttackByMagicBall", DoPrepareAttackByMagicBall);
        }

        private bool DoPrepareAttackByMagicBall()
        {
            CharacterBase magicBall = null;
            // Prefers a random ball from this turn's batch and falls back to the ball AIShareInfo
            // returns. Returning false when there is no ball makes the node fail.
            if (this.createdMagicBallsInThisRound == null || this.createdMagicBallsInThisRound.Count <= 0)
            {
                magicBall = DrabeVan.Singleton<AIShareInfo>.instance.GetAI(AIWizardMagicBallBehaviour.AIID);
            }
            else
            {
                magicBall = this.createdMagicBallsInThisRound[Random.Range(0, this.createdMagicBallsInThisRound.Count)];
            }

            if (magicBall == null)
            {
                return false;
            }

            Debug.Log("DoPrepareAttackByMagicBall: " + magicBall.name);
            // Recorded so the chosen ball's own tree can see that it was selected.
            this.selectedMagicBalls.Add(magicBall);
            this.magicAttAct.DoPrepareAction(magicBall);
            return true;
        }

        private Node DoAttackByMagicBalls()
        {
            // Fails while the delay is positive, so the Selector falls back to a single-ball
            // attack.
            if (this.allBallShootTimer > 0)
            {
                return new AITaskFailer("allBallShootTimer is in cd: " + this.allBallShootTimer);
            }
            return new NPBehave.Action("DoPrepareAttackByMagicBalls", DoPrepareAttackByMagicBalls);
        }

        private bool DoPrepareAttackByMagicBalls()
        {
            List<CharacterBase> magicBalls = null;
            if (this.createdMagicBallsInThisRound == null || this.createdMagicBallsInThisRound.Count <= 0)
            {
                magicBalls = DrabeVan.Singleton<AIShareInfo>.instance.GetAIs(AIWizardMagicBallBehaviour.AIID);
            }
            else
            {
                magicBalls = this.createdMagicBallsInThisRound;
            }

            // A null list fails the node and hands control to the single-ball attack.
            if (magicBalls == null)
            {
                return false;
            }

            if (DrabeVan.RandomHelper.IsPass(50))
            {
                var words = StringDB_CharacterMurmur.instance.GetLocStringsRandom(StringDB_CharacterMurmur_Keys.Wizard_MagicBalls);
                this.DoPlayMurmurProcess(words, GameColorData.instance.CHARACTER_MUMUR_ANGERY, 0.5f);
            }

            Debug.Log("DoPrepareAttackByMagicBall: " + magicBalls.Count);
            this.selectedMagicBalls.AddRange(magicBalls);
            this.magicAttActAll.DoPrepareAction(magicBalls);
            return true;
        }

        private void SpawnMagicBalls()
        {
            if (this.spawnAmount <= 0)
            {
                return;
            }

            if (this.characterBase.locationTile == null)
            {
                return;
            }

            // Candidate tiles keyed by the distance passed to the query, 3, 2 or 1; a distance
            // with no free tiles gets no key.
            Dictionary<int, List<TileUnit>> tileGroup = new Dictionary<int, List<TileUnit>>();

            // Find neighbors within distance
            var selfTile = this.characterBase.locationTile;
            var neighborDist = 3;
            for (int i = neighborDist; i > 0; i--)
            {
                var minDistance = i - 1;
                if (minDistance >= 0)
                {                    
                    // Queries free neighbor tiles with distance i and minDistance i - 1, for i =
                    // 3, 2, 1.
                    var neighbors = this.characterBase.locationTile.GetNoCharaNeighborTiles(i, minDistance);
                    if (neighbors != null && neighbors.Count > 0)
                    {
                        if (selfTile != null && this.tracingTarget != null && this.tracingTarget.tile != null)
                        {
                            var removeCount = 0;
                            // Removes tiles in a DirectMap running from the wizard toward the
                            // tracing target, keeping balls off that line.
                            var directTo = TileUnit.GetTileDeltaHexDirect(selfTile, this.tracingTarget.tile, out removeCount);
                            if (directTo != null)
                            {
                                var frontRemove = new DirectMap(selfTile, directTo.Value, removeCount, true);
                                neighbors.RemoveAll(o => frontRemove.Contains(o));
                            }
                        }

                        tileGroup.Add(i, neighbors);
                    }
                }
            }

            // Find amount
            var selectedTiles = new List<TileUnit>();

            // Attempts cycle through keys 3, 2, 1, 0, 3, and so on; key 0 is never filled, so
            // visiting it uses up one of the 10 attempts. For example, spawnAmount 3 can finish in
            // three attempts, while 5 needs at least six. Fewer balls spawn if the attempts run
            // out.
            var groupKey = neighborDist;
            var popedTileLimitCnt = 10;
            while (selectedTiles.Count < this.spawnAmount && popedTileLimitCnt > 0)
            {
                var dic_index = groupKey;

                groupKey--;
                if (groupKey < 0)
                {
                    groupKey = neighborDist;
                }

                popedTileLimitCnt--;

                var srcTiles = new List<TileUnit>();
                if (tileGroup.TryGetValue(dic_index, out srcTiles))
                {
                    // Scans the group circularly from a random start. It takes the first tile that
                    // is free, not yet chosen and not adjacent to a chosen tile, so each attempt
                    // adds at most one tile.
                    var index = Random.Range(0, srcTiles.Count);
                    for (int i = 0; i < srcTiles.Count; i++)
                    {
                        if (index < 0 || index >= srcTiles.Count)
                        {
                            Debug.LogErrorFormat("index[{0}], srcTiles[{1}]", index, srcTiles.Count);
                        }

                        var poolTile = srcTiles[index];
                        index++;
                        if (index >= srcTiles.Count)
                        {
                            index = 0;
                        }

                        if (poolTile == null) continue;
                        if (poolTile.charaBase != null) continue;
                        if (selectedTiles.Contains(poolTile)) continue;

                        if (selectedTiles.Count > 0)
                        {
                            var collides = false;
                            foreach(var neighbor in poolTile.neighborTiles)
                            {
                                if (neighbor == null) continue;
                                if (selectedTiles.Contains(neighbor))
                                {
                                    collides = true;
                                    break;
                                }
                            }
                            if (collides)
                            {
                                continue;
                            }                            
                        }

                        selectedTiles.Add(poolTile);
                        break;
                    }
                }
            }

            if (selectedTiles.Count <= 0)
            {
                Debug.LogWarning("DoSpawnMagicBalls fail, no any selectedTiles");
                return;
            }

            // The returned characters become this turn's batch for the attack actions that follow.
            this.createdMagicBallsInThisRound = this.spawnAction.DoSpawn(selectedTiles, this.visualActsCmd);
        }
    }
}
