/*
 * Runs real fights through the FightWorld helpers and checks how each enemy AI prepares an action,
 * shows it as pending damage through GetPrepareDamageTo, and lands it when the turn ends. Each
 * test passes StartFight a callback that configures the enemy prefab's action components through
 * Set before the fight spawns it. Most tests follow the same order: StartFight, optional player
 * cards through Play, then EndTurn and RunUntil("PlayerRound") before checking hp. The assertions
 * treat 70 as the hero's untouched hp and 20 as the enemy's.
 */
using UnityEngine;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// The AI actions in a real fight: an enemy prepares on its round, the player sees and answers it, and the
    /// prepared action strikes when the turn ends.
    /// </summary>
    public class FightAITests : FightWorld
    {
        /// <summary>
        /// Returns a prefab callback rather than configuring at once, so it can be passed straight
        /// to StartFight or called inside a larger callback, as the out-of-reach and difficulty
        /// tests do.
        /// </summary>
        private static System.Action<GameObject> Melee(int power, AIActionStopType stopType = AIActionStopType.General, int count = 1)
        {
            return prefab =>
            {
                var melee = prefab.GetComponent<AIActionMeleeAttack>();
                Set(melee, "attackPower", power);
                Set(melee, "stopType", stopType);
                Set(melee, "attackCount", count);
                // Hands the configured component to the general melee behaviour as its
                // meleeAction, so power, stop type and count all come from the values set above.
                prefab.GetComponent<AIGeneralMeleeBehaviour>().meleeAction = melee;
            };
        }

        /// <summary>
        /// Each case pairs a stop type with whether the hit carries a stop flag; 70 means the
        /// attack was stopped, 66 means its 4 power landed (70 - 4). A General attack yields only
        /// to a stop card, a Hit attack to any hit, and a Never attack to nothing.
        /// </summary>
        [Theory]
        [InlineData(AIActionStopType.General, false, 66)]
        [InlineData(AIActionStopType.General, true, 70)]
        [InlineData(AIActionStopType.Hit, false, 70)]
        [InlineData(AIActionStopType.Never, true, 66)]
        public void APreparedAttackIsStoppedOnlyByWhatItsStopTypeAllows(AIActionStopType stopType, bool isStopCard, int heroHpAfter)
        {
            this.StartFight(Melee(4, stopType));
            if (isStopCard)
            {
                // Gives the player's attack card a StopAction flag, so its hit on the enemy
                // carries a stop.
                this.attack.cardFlags.Add(new CardFlag(CardFlagType.StopAction, 0));
            }

            this.Play(this.attack, this.theEnemy.locationTile);
            // Derives the expectation from the case: only a stopped attack leaves the hero at 70.
            bool isStopped = heroHpAfter == 70;
            // Checked right after the hit, before the turn ends: a stopped action reports 0
            // pending damage, one still pending reports 4.
            Assert.Equal(isStopped ? 0 : 4, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.EndTurn();
            this.RunUntil("PlayerRound");
            Assert.Equal(heroHpAfter, this.theHero.hp);
            // Whether or not the last attack was stopped, the enemy prepares a new 4-power attack
            // for the next round.
            Assert.Equal(4, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
        }

        [Fact]
        public void AMeleeAttackStaysOnItsTileSoTheHeroCanStepOutOfIt()
        {
            this.StartFight(Melee(4));

            // The prepared melee stays on the hero's old tile, so once the hero walks away it
            // reports 0 pending damage against the hero.
            this.Play(this.move, this.FreeTileAwayFromEnemy());
            Assert.Equal(0, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(70, this.theHero.hp);
        }

        [Fact]
        public void AnEnemyOutOfReachAimsTowardTheHeroButNeverAtAnAlly()
        {
            // Two enemies with movePoint 0, so neither can walk and each must attack from the tile
            // it is put on.
            this.enemyCount = 2;
            this.StartFight(prefab =>
            {
                Melee(4)(prefab);
                prefab.GetComponent<AIGeneralMeleeBehaviour>().movePoint = 0;
            });
            var enemies = this.game.charaCtrl.enemyCamp.characters;
            var tiles = this.game.tileCtrl;
            // Both enemies are moved by hand to fixed tiles after spawning, so the aim is worked
            // out from these positions.
            enemies[0].ResetLocationTile(tiles.GetTile(new Vector3Int(2, 0, -2)));
            enemies[1].ResetLocationTile(tiles.GetTile(new Vector3Int(1, 0, -1)));
            // The first round lets the enemies aim from their new tiles. The hp read afterwards is
            // the baseline, so only the second round's strikes are counted.
            this.EndTurn();
            this.RunUntil("PlayerRound");
            int heroHp = this.theHero.hp, allyHp = enemies[1].hp;

            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(allyHp, enemies[1].hp);
            // Exactly one 4-power hit lands on the hero and none on the ally.
            Assert.Equal(heroHp - 4, this.theHero.hp);
        }

        [Fact]
        public void APushedEnemyKeepsTheDirectionOfItsAttackAndStrikesTheEmptyTile()
        {
            this.StartFight(Melee(4));
            // A Push flag on the attack card moves the enemy away when it is hit.
            this.attack.cardFlags.Add(new CardFlag(CardFlagType.Push, 0));
            var enemyTile = this.theEnemy.locationTile;

            this.Play(this.attack, enemyTile);
            // The push leaves the enemy two tiles from the hero. Its attack keeps its original
            // direction and now points at an empty tile, so it reports 0 pending damage.
            Assert.Equal(2, this.theHero.locationTile.GetHexDistance(this.theEnemy.locationTile));
            Assert.Equal(0, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(70, this.theHero.hp);
        }

        [Fact]
        public void DifficultyAddsItsRoundedShareToTheAttack()
        {
            // With difficulty 3 and a rate of 0.5 the extra share is 1.5, rounded to 2, so the
            // prepared attack is 4 + 2 = 6 and the hero drops to 70 - 6 = 64.
            this.difficulty = 3;
            this.StartFight(prefab =>
            {
                Melee(4)(prefab);
                Set(prefab.GetComponent<AIActionMeleeAttack>(), "attackDifficultyRate", 0.5f);
            });
            Assert.Equal(6, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(64, this.theHero.hp);
        }

        [Fact]
        public void EachHitOfAMultiHitAttackMeetsWhatBlockIsLeft()
        {
            // Two hits of 4 are prepared together, so the pending damage is 8.
            this.StartFight(Melee(4, AIActionStopType.General, 2));
            Assert.Equal(8, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.Play(this.defend, this.theHero.locationTile);
            this.EndTurn();
            this.RunUntil("PlayerRound");

            // Of the 8 only 3 get through, so the block absorbs 5 in total. Each hit is met only
            // by the block the earlier hit left.
            Assert.Equal(67, this.theHero.hp);
        }

        [Fact]
        public void AChargerInLineRunsIntoTheHeroHitsAndPushesIt()
        {
            this.enemyRing = 3;
            this.StartFight(prefab =>
            {
                var charge = prefab.GetComponent<AIActionCharge>();
                Set(charge, "selectArea", new SelectArea(SelectAreaType.CircleLine, 3));
                Set(charge, "attackPower", 5);
                var ai = prefab.GetComponent<AIChargeBehaviour>();
                ai.chargeAction = charge;
                ai.meleeAction = prefab.GetComponent<AIActionMeleeAttack>();
            });
            var heroTile = this.theHero.locationTile;
            var enemyTile = this.theEnemy.locationTile;
            Assert.Equal(5, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
            Assert.True(enemyTile.GetHexDistance(heroTile) > 1);

            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(65, this.theHero.hp);
            // The two tiles lie in line, so a hex direction exists and Value is safe. The hero
            // must end one tile farther along that direction.
            var direct = TileUnit.GetTileDeltaHexDirect(enemyTile, heroTile).Value;
            Assert.Same(heroTile.GetNeighborTile(direct), this.theHero.locationTile);
        }

        [Fact]
        public void AShieldEnemyWithoutBlockPreparesBlockAndTheHerosNextHitMeetsIt()
        {
            this.StartFight(prefab =>
            {
                var ai = prefab.GetComponent<AIShieldBehaviour>();
                ai.meleeAction = prefab.GetComponent<AIActionMeleeAttack>();
                ai.addBlockAct = prefab.GetComponent<AIActionAddBlock>();
            });
            // The shield enemy starts without block, so it prepares to add block instead of
            // attacking, and the hero faces no damage.
            Assert.Equal(0, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.EndTurn();
            this.RunUntil("PlayerRound");
            Assert.Equal(10, this.theEnemy.blockValue);
            this.Play(this.attack, this.theEnemy.locationTile);

            // The block drops from 10 to 4, so the hero's hit did 6 and all of it went into block:
            // the enemy's hp stays at 20.
            Assert.Equal(4, this.theEnemy.blockValue);
            Assert.Equal(20, this.theEnemy.hp);
            Assert.Equal(70, this.theHero.hp);
        }

        [Fact]
        public void AnArcherShootsTheHeroAlongALineFromAfar()
        {
            this.enemyRing = 3;
            this.StartFight(prefab =>
            {
                var shoot = prefab.GetComponent<AIActionDirectShoot>();
                Set(shoot, "selectArea", new SelectArea(SelectAreaType.CircleLine, 3));
                Set(shoot, "attackPower", 3);
                prefab.GetComponent<AIArcherBehaviour>().shootAction = shoot;
            });
            // The archer is more than one tile away, so the 3 damage it prepares comes from the
            // line shot.
            Assert.True(this.theEnemy.locationTile.GetHexDistance(this.theHero.locationTile) > 1);
            Assert.Equal(3, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(67, this.theHero.hp);
        }

        [Fact]
        public void ARoyalArcherFiresItsRocketWhenTheRocketChancePasses()
        {
            this.enemyRing = 3;
            this.StartFight(prefab =>
            {
                var ai = prefab.GetComponent<AIArcherRoyalBehaviour>();
                ai.shootAction = prefab.GetComponent<AIActionDirectShoot>();
                ai.rocketAct = prefab.GetComponent<AIActionDirectRocket>();
                ai.paraSplitAct = prefab.GetComponent<AIActionParabola>();
                Set(ai.shootAction, "selectArea", new SelectArea(SelectAreaType.CircleLine, 3));
                Set(ai.shootAction, "attackPower", 3);
                Set(ai.rocketAct, "selectArea", new SelectArea(SelectAreaType.CircleLine, 3));
                Set(ai.rocketAct, "attackPower", 5);
                ((AIChance)Get(ai, "rocketChance")).chance = 100;
            });

            // With rocketChance forced to 100 the rocket is always chosen, so the pending damage
            // is the rocket's 5, not the shot's 3.
            Assert.Equal(5, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
        }

        [Fact]
        public void ACircleAttackHitsEveryoneAroundTheAttackerButItself()
        {
            this.StartFight(prefab =>
            {
                var circle = prefab.GetComponent<AIActionCircleAttack>();
                Set(circle, "executeArea", new ExecuteArea(ExecuteAreaType.Circle));
                Set(circle, "attackPower", 3);
                var ai = prefab.GetComponent<AIFireSpiritBehaviour>();
                ai.circleAttack = circle;
                ai.selfBombAtt = prefab.GetComponent<AIActionSelfBomb>();
            });
            Assert.Equal(3, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            this.EndTurn();
            this.RunUntil("PlayerRound");

            Assert.Equal(67, this.theHero.hp);
            Assert.Equal(20, this.theEnemy.hp);
        }

        [Fact]
        public void ADogHoldsTheHeroInPlaceUntilTheHeroHitsIt()
        {
            this.StartFight(prefab =>
            {
                var ai = prefab.GetComponent<AIDogBehaviour>();
                ai.meleeAction = prefab.GetComponent<AIActionMeleeAttack>();
                ai.struggleAct = prefab.GetComponent<AIActionStruggle>();
            });
            // Links a flag data named Struggling in CharacterFlagDataLinker before the first enemy
            // round; the hold is then read through theHero.IsStruggling.
            var held = ScriptableObject.CreateInstance<CharacterFlagData>();
            held.name = "Struggling";
            held.parameters = new string[0];
            CharacterFlagDataLinker.instance.linkDatas.Add(new CharacterFlagDataLinkData { inGameFlagType = held.name, data = held });
            this.EndTurn();
            this.RunUntil("PlayerRound");
            var heroTile = this.theHero.locationTile;
            Assert.True(this.theHero.IsStruggling());

            // While the hero is held, a move card leaves it on the same tile.
            this.Play(this.move, this.FreeTileAwayFromEnemy());
            Assert.Same(heroTile, this.theHero.locationTile);

            // Hitting the dog releases the hold, and the next move goes through to the chosen
            // tile.
            this.Play(this.attack, this.theEnemy.locationTile);
            Assert.False(this.theHero.IsStruggling());
            var to = this.FreeTileAwayFromEnemy();
            this.Play(this.move, to);
            Assert.Same(to, this.theHero.locationTile);
        }

        [Fact]
        public void AnEnemyJumpingOffAnItemLeavesTheItemShownOnTheTileItLeft()
        {
            this.StartFight(prefab =>
            {
                var ai = prefab.GetComponent<AIEmptyArmorBehaviour>();
                // The one melee component serves as both meleeAction and doubleAction.
                // directSlashChance at 100 and an interval limit of 0 leave the chance roll and
                // the interval no way to hold back the direct slash.
                ai.meleeAction = ai.doubleAction = prefab.GetComponent<AIActionMeleeAttack>();
                ai.sectorAction = prefab.GetComponent<AIActionSectorAttack>();
                ai.prepareDirSlashAct = prefab.GetComponent<AIActionPrepare>();
                ai.directSlashAct = prefab.GetComponent<AIActionDirectSlash>();
                ai.dodgeFlagData = ScriptableObject.CreateInstance<CharacterFlagData>();
                ai.dodgeFlagData.parameters = new string[0];
                ai.dirSlashIntervalLimit = 0;
                ai.directSlashChance.chance = 100;
            });
            var left = this.theEnemy.locationTile;
            // Puts a Potion on the enemy's own tile, so the enemy stands on an item at the start.
            var item = this.game.itemCtrl.PutDownItemForce(left, new Card(MainController.instance.itemDB.GetData("Potion")));
            left.UpdateItemView();   // as a piece landing on an item hides it
            // With the enemy standing on it, the item's view starts hidden.
            Assert.False(item.itemView.enabled);

            this.EndTurn();
            // Steps at 30 frames a second, for at most 300 frames (10 simulated seconds), until
            // the enemy has changed tiles and its transform has reached the new tile's position.
            for (int i = 0; i < 300 && (this.theEnemy.locationTile == left || this.theEnemy.transform.position != this.theEnemy.locationTile.transform.position); i++)
            {
                StandIn.Step(1f / 30f);
            }

            Assert.NotSame(left, this.theEnemy.locationTile);
            Assert.True(item.itemView.enabled);   // on landing, not only when the round's end redraws every tile
        }
    }
}
