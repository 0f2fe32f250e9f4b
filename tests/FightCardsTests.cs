/*
 * Tests that play the hero's less common cards through the same clicks a player makes, then check
 * hit points, tiles, energy, the hand, equipment and on-screen text. Each test first calls Fight,
 * which starts the arena through the FightWorld base and lets the test add cards, equipment or
 * pack items to the hero's setting before the hero exists. Card builds each card's numbers, and
 * OnEnemyLine finds tiles along the hero–enemy line. Plays go through the base's Play or through
 * StandInPointer clicks, and StandIn.Frames advances time so that queued actions can finish before
 * the asserts run.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// Cards beyond move, attack and defend played as the player plays them (hand card, slot or pack item, then tile):
    /// the other action maps, equipment, reload, the increase power, item-pack cards, and the preview shown on hover.
    /// </summary>
    public class FightCardsTests : FightWorld
    {
        /// <summary>Starts the fight with the usual melee enemy; heroParts may add cards, equipment or items to the hero's setting.</summary>
        private void Fight(System.Action<StartCharacterSetting> heroParts)
        {
            // The callback runs on the enemy prefab before the fight is built, so every enemy
            // melee hit is 4; the hover-preview test expects exactly that 4 as the prepared
            // damage.
            this.StartFight(prefab =>
            {
                var melee = prefab.GetComponent<AIActionMeleeAttack>();
                Set(melee, "attackPower", 4);
                prefab.GetComponent<AIGeneralMeleeBehaviour>().meleeAction = melee;
                // Hero changes are applied inside the same callback so they land in the setting
                // before StartFight creates the hero from it.
                heroParts(this.hero);
            });
        }

        private CardData Card(string name, CardActionMap map, int move, int attack = 0, CardType type = CardType.Action)
        {
            // Starts from the base class's card for the given action map, then overwrites move,
            // attack and type, so one call gives a fully numbered card.
            var card = this.Card(name, map);
            card.move = move;
            card.attack = attack;
            card.cardType = type;
            return card;
        }

        /// <summary>The tile the given steps away from the hero along the line through the enemy.</summary>
        private TileUnit OnEnemyLine(int steps)
        {
            var tile = this.theHero.locationTile;
            // The direction is read from the hero's current tile to the enemy's current tile each
            // call, so moving the enemy further along the same line leaves the returned tiles
            // unchanged.
            var direct = TileUnit.GetTileDeltaHexDirect(tile, this.theEnemy.locationTile).Value;
            for (int i = 0; i < steps; i++)
            {
                // Each step moves one hex in that fixed direction; steps of 0 returns the hero's
                // own tile.
                tile = tile.GetNeighborTile(direct);
            }
            return tile;
        }

        private void Click(Component item)
        {
            StandInPointer.Click(item.gameObject);
        }

        /// <summary>
        /// Shortcut to the gameplay UI, which holds the hand, the equip group, the item pack and
        /// the tile-card view.
        /// </summary>
        private UIGamePlayController Ui => MainController.instance.uiRootCtrl.uiGamePlayCtrl;

        [Fact]
        public void ACardCostingMoreThanTheEnergyLeftOrUnplayableStaysInTheHand()
        {
            CardData heavy = null, cursed = null;
            this.Fight(h =>
            {
                // An energy cost of 4 is more than the 3 energy the turn has, as the energy assert
                // below confirms.
                h.cardsOfStartAct.Add(heavy = this.Card("Heavy", CardActionMap.Attack, 1, 9));
                heavy.energy = 4;
                h.cardsOfStartAct.Add(cursed = this.Card("Cursed", CardActionMap.Attack, 1, 9));
                // The Unplayable flag blocks the play whatever the energy.
                cursed.cardFlags.Add(new CardFlag(CardFlagType.Unplayable, 0));
            });

            this.Play(heavy, this.theEnemy.locationTile);
            this.Play(cursed, this.theEnemy.locationTile);

            // Neither card lands: the enemy keeps its full 20, no energy is spent and all 5 hand
            // cards stay.
            Assert.Equal(20, this.theEnemy.hp);
            Assert.Equal(3, this.game.arenaInfo.energyCnt);
            Assert.Equal(5, this.Ui.uiCardView.usingCardItems.Count);
        }

        [Fact]
        public void AChargeRunsAlongItsLineHitsTheFirstEnemyAndKnocksItBack()
        {
            CardData charge = null;
            this.Fight(h => h.cardsOfStartAct.Add(charge = this.Card("Charge", CardActionMap.Charge, 3, 5)));
            TileUnit first = this.OnEnemyLine(1), second = this.OnEnemyLine(2), third = this.OnEnemyLine(3);
            // With the enemy two tiles out, the charge stops on the enemy's old tile and the
            // 5-damage hit pushes the enemy one tile further along the same line: 20 − 5 = 15.
            this.theEnemy.ResetLocationTile(second);

            this.Play(charge, first);

            Assert.Equal(15, this.theEnemy.hp);
            Assert.Same(second, this.theHero.locationTile);
            Assert.Same(third, this.theEnemy.locationTile);
        }

        [Fact]
        public void APullDragsAFarEnemyNextToTheHeroButStopsItOnATrapThatHurtsIt()
        {
            CardData pull = null, setTrap = null;
            this.Fight(h =>
            {
                h.cardsOfStartAct.Add(pull = this.Card("Pull", CardActionMap.Pull, 3));
                h.cardsOfStartAct.Add(setTrap = this.Card("SetTrap", CardActionMap.TrapSet, 3));
                var trap = this.Card("Trap", CardActionMap.None, 0, 4, CardType.Trap);
                // The SetTrap flag refers to a separate Trap card whose attack of 4 is the trap's
                // damage.
                setTrap.cardFlags.Add(new CardFlag(CardFlagType.SetTrap, 1) { cardDataRef = trap });
            });
            this.theEnemy.ResetLocationTile(this.OnEnemyLine(3));

            this.Play(setTrap, this.OnEnemyLine(2));
            Assert.True(this.OnEnemyLine(2).HasTrap());
            // The pull draws the enemy from three tiles out toward the hero, but the trap two
            // tiles out stops it there: 20 − 4 = 16, and the trap is used up.
            this.Play(pull, this.theEnemy.locationTile);

            Assert.Same(this.OnEnemyLine(2), this.theEnemy.locationTile);
            Assert.Equal(16, this.theEnemy.hp);
            Assert.False(this.OnEnemyLine(2).HasTrap());
        }

        [Fact]
        public void ASpikeStepsOneTileAndStabsOnInTheSameDirection()
        {
            CardData spike = null;
            this.Fight(h => h.cardsOfStartAct.Add(spike = this.Card("Spike", CardActionMap.Spike, 1, 5)));
            TileUnit first = this.OnEnemyLine(1), second = this.OnEnemyLine(2);
            this.theEnemy.ResetLocationTile(second);

            // The hero steps only to the first tile, and the stab carries on in that direction to
            // the enemy on the second tile: 20 − 5 = 15.
            this.Play(spike, first);

            Assert.Same(first, this.theHero.locationTile);
            Assert.Equal(15, this.theEnemy.hp);
        }

        [Fact]
        public void ASwapTileCardTradesPlacesWithTheNeighbour()
        {
            CardData swap = null;
            this.Fight(h => h.cardsOfStartAct.Add(swap = this.Card("Swap", CardActionMap.SwapTile, 1)));
            TileUnit heroTile = this.theHero.locationTile, enemyTile = this.theEnemy.locationTile;

            this.Play(swap, enemyTile);

            Assert.Same(enemyTile, this.theHero.locationTile);
            Assert.Same(heroTile, this.theEnemy.locationTile);
            // Besides the character's own tile, the tile's occupant is checked, so both sides of
            // the swap are updated.
            Assert.Same(this.theHero, enemyTile.charaBase);
        }

        [Fact]
        public void ASelfAroundCardHitsEveryEnemyAroundTheHero()
        {
            this.enemyCount = 2;
            CardData around = null;
            this.Fight(h => h.cardsOfStartAct.Add(around = this.Card("Whirl", CardActionMap.SelfAround, 0, 5)));
            // A Circle area makes the card hit every tile around the hero, which is played on its
            // own tile.
            around.actionMethod.executeArea = new ExecuteArea(ExecuteAreaType.Circle);
            var enemies = this.game.charaCtrl.enemyCamp.characters;
            // The second enemy is moved off its start tile so the two enemies stand on different
            // tiles around the hero.
            enemies[1].ResetLocationTile(this.FreeTileAwayFromEnemy());

            this.Play(around, this.theHero.locationTile);

            Assert.Equal(15, enemies[0].hp);
            Assert.Equal(15, enemies[1].hp);
            // The hero keeps 70, so the whirl's area does not hit the hero who plays it.
            Assert.Equal(70, this.theHero.hp);
        }

        [Fact]
        public void AnIgniteHitsABurningEnemyAndSpreadsItsBurnToTheEnemiesTouchingIt()
        {
            this.enemyCount = 2;
            CardData ignite = null;
            this.Fight(h => h.cardsOfStartAct.Add(ignite = this.Card("Ignite", CardActionMap.Ignite, 0, 2)));
            var burn = ScriptableObject.CreateInstance<CharacterFlagData>();
            burn.name = "Burning";
            burn.parameters = new string[0];
            // A bare Burning flag built in code; its 3 below is the count given when the flag is
            // added to the first enemy.
            burn.functions.Add(new CharacterFlagFunction { _type = nameof(CharacterFlagType.Burning) });
            var enemies = this.game.charaCtrl.enemyCamp.characters;
            // Two steps along the line puts the second enemy next to the first one, which is one
            // step from the hero.
            enemies[1].ResetLocationTile(this.OnEnemyLine(2));
            enemies[0].usingCharaFlags.AddNewFlag(burn, 3);

            this.Play(ignite, enemies[0].locationTile);

            // The burning target takes the card's 2 (20 − 2 = 18); its neighbour takes no damage
            // but catches Burning, and the hero beside the target does not.
            Assert.Equal(18, enemies[0].hp);
            Assert.Equal(20, enemies[1].hp);
            Assert.True(enemies[1].usingCharaFlags.HasFlag(CharacterFlagType.Burning));
            Assert.False(this.theHero.usingCharaFlags.HasFlag(CharacterFlagType.Burning));
        }

        [Fact]
        public void ABackCardHitsThenStepsTheHeroAwayFromTheTarget()
        {
            CardData back = null;
            this.Fight(h => h.cardsOfStartAct.Add(back = this.Card("Back", CardActionMap.Back, 1, 5)));
            var heroTile = this.theHero.locationTile;

            this.Play(back, this.theEnemy.locationTile);

            Assert.Equal(15, this.theEnemy.hp);
            // After the hit the hero ends one tile from where it stood and two tiles from the
            // enemy, so it stepped directly away.
            Assert.Equal(1, this.theHero.locationTile.GetHexDistance(heroTile));
            Assert.Equal(2, this.theHero.locationTile.GetHexDistance(this.theEnemy.locationTile));
        }

        [Fact]
        public void AnEquipmentAddsItsNumberToTheCombatCardUntilItMustBeReloaded()
        {
            CardData slash = null, slash2 = null;
            this.Fight(h =>
            {
                h.leftEquipment = this.Card("Sword", CardActionMap.Attack, 0, 3, CardType.Equipment);
                // Reload with value 0 makes the sword need reloading after one use.
                h.leftEquipment.cardFlags.Add(new CardFlag(CardFlagType.Reload, 0));
                h.prefab.GetComponent<CharacterBaseAnimatorController>();   // the hero's prefab poses for combat cards
                h.cardsOfStartLeft.Add(slash = this.Card("Slash", CardActionMap.Attack, 1, 2, CardType.UseEquip));
                h.cardsOfStartLeft.Add(slash2 = this.Card("Slash2", CardActionMap.Attack, 1, 2, CardType.UseEquip));
            });
            var hand = this.Ui.uiCardView.usingCardItems;
            var second = hand.Find(item => item.GetCard().data == slash2).GetCard();
            var equipment = this.theHero.GetEquipment(CardAttackColor.Left);

            // The combat card's 2 plus the sword's 3 deals 5, so 20 becomes 15, and the sword then
            // needs reloading.
            this.Play(slash, this.theEnemy.locationTile);
            Assert.Equal(15, this.theEnemy.hp);
            Assert.True(equipment.IsNeedReload());

            // While the sword needs reloading the second slash deals nothing and stays in the
            // hand.
            this.Play(slash2, this.theEnemy.locationTile);
            Assert.Equal(15, this.theEnemy.hp);
            Assert.Contains(hand, item => item.GetCard() == second);

            // Clicking the hero's own tile, with the second slash still selected, reloads the
            // sword; the frames let that action finish.
            StandInPointer.Click(this.theHero.locationTile.gameObject);
            StandIn.Frames(60, 1f / 30f);
            Assert.False(equipment.IsNeedReload());
            Assert.DoesNotContain(hand, item => item.GetCard() == second);
            // The second slash leaves the hand once used for the reload, and energy ends at 1, two
            // below the turn's 3, one for the slash and one for the reload.
            Assert.Equal(1, this.game.arenaInfo.energyCnt);
        }

        [Fact]
        public void TheIncreasePowerSwitchesOnAndOffFreelyAndIsSpentByTheNextMove()
        {
            CardData step = null;
            this.Fight(h =>
            {
                var boots = h.leftEquipment = this.Card("Boots", CardActionMap.Move, 0, 0, CardType.Equipment);
                // One charge of increase power whose extra data adds 1 move to the card it boosts.
                boots.increase = 1;
                boots.increaseData = ScriptableObject.CreateInstance<CardData>();
                boots.increaseData.move = 1;
                h.cardsOfStartLeft.Add(step = this.Card("Step", CardActionMap.Move, 1, 0, CardType.UseEquip));
            });
            // The increase button sits in private fields of the left equip view, so it is reached
            // by reflection.
            var button = ((UIButton)Get(Get(this.Ui.uiEquipGroup.leftEquip, "increaseBtn"), "btn")).button;
            var boots = this.theHero.GetEquipment(CardAttackColor.Left).card;
            var heroTile = this.theHero.locationTile;
            // A free tile two hexes from the hero, found among the neighbours of a free tile near
            // it; a move-1 card only reaches it with the +1 from the boots.
            var twoAway = System.Array.Find(this.FreeTileAwayFromEnemy().neighborTiles, t => t != null && t.GetHexDistance(heroTile) == 2 && t.charaBase == null);

            this.Click(button);
            this.Click(button);
            Assert.False(boots.isUsingIncrease);
            // Switching on and off again spends nothing: the one charge is still there.
            Assert.Equal(1, boots.GetAdjustedIncrease());
            this.Click(button);
            // The third click switches it on, so the step reaches two tiles away.
            this.Play(step, twoAway);

            Assert.Same(twoAway, this.theHero.locationTile);
            Assert.False(boots.isUsingIncrease);
            // The move spends the charge, so the count drops from 1 to 0 and the flag is cleared.
            Assert.Equal(0, boots.GetAdjustedIncrease());
            this.Click(button);
            // With no charge left the button no longer switches the increase on.
            Assert.False(boots.isUsingIncrease);
        }

        [Fact]
        public void AnItemFromThePackIsUsedOnTheHeroAndLeavesThePack()
        {
            // Starts the hero below full so the heal of 5 shows: 60 + 5 = 65.
            this.heroHp = 60;
            var potion = this.Card("Potion", CardActionMap.UseCard, 0, 0, CardType.Item);
            potion.cardFlags.Add(new CardFlag(CardFlagType.HealSelf, 5));
            this.Fight(h =>
            {
                h.itemPack.Add(potion);
                // The pack view's slot and its hotkey, as the player-info prefab and the hotkey database hold them.
                var key = ScriptableObject.CreateInstance<HotkeyData>();
                key.name = nameof(Hotkey.UIGamePlay_ItemPack_1);
                Set(MainController.instance.hotkeyDB, "datas", new List<HotkeyData> { key });
                var info = MainController.instance.uiRootCtrl.uiPlayerInfoCtrl;
                var prefab = (GameObject)Get(info, "viewPrefab");
                // Uses the live pack view if there is one, otherwise the one on the player-info
                // prefab, and gives it exactly one slot.
                var pack = info.GetItemPackView() ?? prefab.GetComponent<UIPlayerInfoView>().itemPackView;
                pack.smallItems = new[] { Object.Instantiate(prefab).GetComponent<UISmallItem>() };
            });
            Assert.Contains(this.game.cardCtrl.itemPack, info => info.card != null && info.card.data == potion);

            // Selecting the slot's card and then clicking the hero's tile uses the item on the
            // hero.
            this.Click(this.Ui.uiItemPackView.smallItems[0].smallCard);
            StandInPointer.Click(this.theHero.locationTile.gameObject);
            StandIn.Frames(60, 1f / 30f);

            Assert.Equal(65, this.theHero.hp);
            Assert.DoesNotContain(this.game.cardCtrl.itemPack, info => info.card != null && info.card.data == potion);
            // Using the potion costs 1 of the turn's 3 energy.
            Assert.Equal(2, this.game.arenaInfo.energyCnt);
        }

        [Fact]
        public void AnItemThrownOntoATileIsTakenUpByTheHeroStandingThereAndUsed()
        {
            this.heroHp = 60;
            this.Fight(h => { });
            var potion = this.Card("Potion", CardActionMap.UseCard, 0, 0, CardType.Item);
            potion.cardFlags.Add(new CardFlag(CardFlagType.HealSelf, 5));
            var to = this.FreeTileAwayFromEnemy();
            // Places the item directly on the tile, outside any card play.
            this.game.itemCtrl.PutDownItemForce(to, new Card(potion));   // as the audience throws it

            // Stepping onto the tile makes its item show in the tile-card view, where it can be
            // selected.
            this.Play(this.move, to);
            this.Click(this.Ui.uiCardOfTile.cardItem);
            StandInPointer.Click(to.gameObject);
            StandIn.Frames(60, 1f / 30f);

            Assert.Equal(65, this.theHero.hp);
            // The tile's item is gone once the hero has used it.
            Assert.Null(to.itemBase);
        }

        [Fact]
        public void AThrownEquipmentIsTakenIntoAFreeHandButNotIntoAHandUsedThisRound()
        {
            CardData slash = null;
            this.Fight(h =>
            {
                h.leftEquipment = this.Card("Club", CardActionMap.Attack, 0, 1, CardType.Equipment);
                h.prefab.GetComponent<CharacterBaseAnimatorController>();
                h.cardsOfStartLeft.Add(slash = this.Card("Slash", CardActionMap.Attack, 1, 2, CardType.UseEquip));
            });
            var sword = this.Card("Sword", CardActionMap.Attack, 0, 3, CardType.Equipment);
            var to = this.FreeTileAwayFromEnemy();
            this.game.itemCtrl.PutDownItemForce(to, new Card(sword));   // as the audience throws it
            // Using the left-hand slash this round marks the left hand as used.
            this.Play(slash, this.theEnemy.locationTile);
            this.Play(this.move, to);

            this.Click(this.Ui.uiCardOfTile.cardItem);
            // The left hand was used this round, so the club stays and the sword remains on the
            // tile.
            this.Click(this.Ui.uiEquipGroup.leftEquip);
            Assert.Equal("Club", this.theHero.GetEquipment(CardAttackColor.Left).card.data.name);
            Assert.Same(sword, to.itemBase.card.data);

            // The right hand is free, so the sword goes there and the tile is cleared once the
            // frames have run.
            this.Click(this.Ui.uiEquipGroup.rightEquip);
            StandIn.Frames(60, 1f / 30f);
            Assert.Same(sword, this.theHero.GetEquipment(CardAttackColor.Right).card.data);
            Assert.Null(to.itemBase);
        }

        [Fact]
        public void HoveringAHandCardShowsItsTextWithItsNumberAndTheKeywordsOfItsFlags()
        {
            CardData bash = null;
            this.Fight(h =>
            {
                h.cardsOfStartAct.Add(bash = this.Card("Bash", CardActionMap.Attack, 1, 6));
                Set(bash, "title", "Bash");
                // The <ATK> token in the text is replaced by the card's attack, 6.
                Set(bash, "desc", "Deal <ATK> damage.");
                bash.cardFlags.Add(new CardFlag(CardFlagType.Push, 1));
            });
            var strings = StringDB_CardFlag.instance;
            // The strings are read from the private localization list when there is one, otherwise
            // from the public data list.
            var texts = (List<StringData>)Get(strings, "localization") ?? strings.datas;
            // The Push entries are inserted at the front so they are found before any other
            // entries with the same keys.
            texts.Insert(0, new StringData { key = "Push", value = "Push" });
            // {0} is filled with the Push flag's value, 1.
            texts.Insert(1, new StringData { key = "PushDesc", value = "Push the target {0} tile." });

            StandInPointer.Enter(this.Ui.uiCardView.usingCardItems.Find(item => item.GetCard().data == bash).gameObject);

            var shown = new List<string>();
            // Collects the title and text of each active keyword item across all open keyword
            // views, in pool order.
            foreach (var view in (List<UIKeywordView>)Get(MainController.instance.uiRootCtrl.uiKeywordCtrl, "usingViews"))
            {
                foreach (var item in ((ObjectPool)Get(view, "keywordItemPool")).objPool)
                {
                    if (item.activeSelf)
                    {
                        var keyword = item.GetComponent<UIKeywordItem>();
                        shown.Add(((TMPro.TextMeshProUGUI)Get(keyword, "titleTxt")).text + ": " + ((TMPro.TextMeshProUGUI)Get(keyword, "descTxt")).text);
                    }
                }
            }
            // The card's own text comes first, then one line for each flag keyword.
            Assert.Equal(new[] { "Bash: Deal 6 damage.", "Push: Push the target 1 tile." }, shown);
        }

        [Fact]
        public void HoveringATileWithAMoveSelectedPreviewsTheStepAndLeavingUndoesIt()
        {
            this.Fight(h => { });
            var heroTile = this.theHero.locationTile;
            var away = this.FreeTileAwayFromEnemy();
            // Clicking the move card selects it without playing it.
            this.Click(this.Ui.uiCardView.usingCardItems.Find(item => item.GetCard().data == this.move));

            StandInPointer.Enter(away.gameObject);
            // Hovering moves the hero to the tile as a preview; from there the enemy plans no
            // damage to the hero.
            Assert.Same(away, this.theHero.locationTile);
            Assert.Equal(0, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));

            StandInPointer.Exit(away.gameObject);
            StandInPointer.Enter(this.theEnemy.locationTile.gameObject);
            // Leaving the tile puts the hero back, and hovering the enemy's own tile makes the
            // enemy plan its full 4 melee damage again.
            Assert.Same(heroTile, this.theHero.locationTile);
            Assert.Equal(4, this.theEnemy.aiBehaviour.GetPrepareDamageTo(this.theHero));
        }
    }
}
