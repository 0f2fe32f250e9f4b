/*
 * Drives card play with made-up drag events against the full fight that FightWorld starts. Fight
 * starts that fight with a blank enemy whose melee attack has power 4 and lets each test fill in
 * the hero's setting. Card builds test cards on the base one-energy card. Drag sends begin-drag,
 * drag, an optional drop and end-drag events straight to the handler components, then plays two
 * seconds of frames. InHand looks the result up in the hand, and each test asserts on hp, block,
 * energy and equipment afterwards.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// Cards played by drag and drop as the player drags them (begin drag on the card, drop on a slot or end the drag
    /// over the arena), reload by dropping a combat card on the slot of its weapon, and the two-handed equipment rules.
    /// </summary>
    public class FightDragTests : FightWorld
    {
        /// <summary>
        /// Screen points: Unity counts y from the bottom, so y 100 lies low over the hand and y 700
        /// higher, over the arena.
        /// </summary>
        private static readonly Vector2 OverArena = new Vector2(960, 700), OverHand = new Vector2(960, 100);

        private UIGamePlayController Ui => MainController.instance.uiRootCtrl.uiGamePlayCtrl;

        private void Fight(System.Action<StartCharacterSetting> heroParts)
        {
            // The hero parts run inside the enemy callback because FitGamePlay calls it after
            // this.hero is read from the scene and before the fight starts, so the hero's setting
            // changes in time.
            this.StartFight(prefab =>
            {
                var melee = prefab.GetComponent<AIActionMeleeAttack>();
                Set(melee, "attackPower", 4);
                // The behaviour is pointed at the same melee component that was just given power
                // 4.
                prefab.GetComponent<AIGeneralMeleeBehaviour>().meleeAction = melee;
                heroParts(this.hero);
            });
        }

        private CardData Card(string name, CardActionMap map, int attack, CardType type)
        {
            var card = this.Card(name, map);
            card.attack = attack;
            card.cardType = type;
            return card;
        }

        private static void Send<T>(GameObject target, System.Action<T, PointerEventData> call, Vector2 at) where T : IEventSystemHandler
        {
            // One left-button event at the end point serves every handler of that kind; each Send
            // builds a fresh one, so the drop and end-drag handlers both see the drag's final
            // position.
            var eventData = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = at };
            foreach (var handler in target.GetComponents<T>())
            {
                call(handler, eventData);
            }
        }

        /// <summary>Drags the card from its place; drops it on dropOn if given, then ends the drag at the point.</summary>
        private void Drag(Component card, Vector2 endAt, Component dropOn = null)
        {
            // The order follows the EventSystem's: drop reaches the slot before end-drag reaches
            // the card, so a dropped card is handled by the slot first; without dropOn, the end
            // point alone decides whether the card plays.
            Send<IBeginDragHandler>(card.gameObject, (h, e) => h.OnBeginDrag(e), endAt);
            Send<IDragHandler>(card.gameObject, (h, e) => h.OnDrag(e), endAt);
            if (dropOn != null) Send<IDropHandler>(dropOn.gameObject, (h, e) => h.OnDrop(e), endAt);
            Send<IEndDragHandler>(card.gameObject, (h, e) => h.OnEndDrag(e), endAt);
            // 60 frames at 1/30 s give the action two seconds of game time before the asserts.
            StandIn.Frames(60, 1f / 30f);
        }

        private UICardItem InHand(CardData data)
        {
            // Matches by CardData reference and gives null once the card has left the hand, which
            // the tests use to tell that a card was played.
            return this.Ui.uiCardView.usingCardItems.Find(item => item.GetCard().data == data);
        }

        [Fact]
        public void ACardNeedingNoTileIsPlayedByDroppingItOverTheArenaButNotOverTheHand()
        {
            this.Fight(h => { });

            // Defend needs no tile, yet released over the hand it is not played: block stays 0 and
            // the card stays in the hand.
            this.Drag(this.InHand(this.defend), OverHand);
            Assert.Equal(0, this.theHero.blockValue);
            Assert.NotNull(this.InHand(this.defend));

            // Strike needs a target tile, so releasing it over the arena plays nothing and the
            // enemy keeps its 20 hp.
            this.Drag(this.InHand(this.attack), OverArena);
            Assert.Equal(20, this.theEnemy.hp);
            Assert.NotNull(this.InHand(this.attack));

            this.Drag(this.InHand(this.defend), OverArena);
            Assert.Equal(5, this.theHero.blockValue);
            Assert.Null(this.InHand(this.defend));
            // Energy 3 − 1 for Defend leaves 2.
            Assert.Equal(2, this.game.arenaInfo.energyCnt);
        }

        [Fact]
        public void ACombatCardOfAWeaponNeedingReloadReloadsItWhenDroppedOnTheWeaponsSlotNotOverTheArena()
        {
            CardData slash = null, slash2 = null;
            this.Fight(h =>
            {
                h.leftEquipment = this.Card("Sword", CardActionMap.Attack, 3, CardType.Equipment);
                h.leftEquipment.cardFlags.Add(new CardFlag(CardFlagType.Reload, 0));
                h.prefab.GetComponent<CharacterBaseAnimatorController>();
                h.cardsOfStartLeft.Add(slash = this.Card("Slash", CardActionMap.Attack, 2, CardType.UseEquip));
                h.cardsOfStartLeft.Add(slash2 = this.Card("Slash2", CardActionMap.Attack, 2, CardType.UseEquip));
            });
            var equipment = this.theHero.GetEquipment(CardAttackColor.Left);
            // After one Slash the Reload flag leaves the sword needing a reload; energy falls from
            // 3 to 2.
            this.Play(slash, this.theEnemy.locationTile);
            Assert.True(equipment.IsNeedReload());

            this.Drag(this.InHand(slash2), OverArena);
            Assert.True(equipment.IsNeedReload());
            // Still 2: dropping over the arena neither played the card nor spent energy.
            Assert.Equal(2, this.game.arenaInfo.energyCnt);

            this.Drag(this.InHand(slash2), OverHand, this.Ui.uiEquipGroup.leftEquip);
            Assert.False(equipment.IsNeedReload());
            Assert.Null(this.InHand(slash2));
            // 20 − 5 comes from the first Slash alone, so the reload drop deals no damage; it does
            // cost the card's one energy, 2 to 1.
            Assert.Equal(15, this.theEnemy.hp);
            Assert.Equal(1, this.game.arenaInfo.energyCnt);
        }

        [Fact]
        public void ATwoHandedWeaponTakesBothHandsAddsToTheCombatCardAndLocksBothHandsForTheRound()
        {
            CardData slash = null;
            this.Fight(h =>
            {
                h.leftEquipment = this.Card("Club", CardActionMap.Attack, 1, CardType.Equipment);
                h.prefab.GetComponent<CharacterBaseAnimatorController>();
                h.cardsOfStartLeft.Add(slash = this.Card("Slash", CardActionMap.Attack, 2, CardType.UseEquip));
            });
            var axe = this.Card("Axe", CardActionMap.Attack, 3, CardType.Equipment);
            axe.cardFlags.Add(new CardFlag(CardFlagType.RequireTwoHandsToEquip, 0));
            // A free neighbour still one step from the enemy, so Slash can reach the enemy after
            // the move there.
            var heroTile = System.Array.Find(this.theHero.locationTile.neighborTiles, t => t != null && t.charaBase == null && t.GetHexDistance(this.theEnemy.locationTile) == 1);
            this.game.itemCtrl.PutDownItemForce(heroTile, new Card(axe));   // as the audience throws it
            this.Play(this.move, heroTile);
            CharacterEquipment left = this.theHero.GetEquipment(CardAttackColor.Left), right = this.theHero.GetEquipment(CardAttackColor.Right);

            // Equipping the two-handed Axe into the left slot fills both hands with one card and
            // puts the Club down on the tile.
            StandInPointer.Click(this.Ui.uiCardOfTile.cardItem.gameObject);
            StandInPointer.Click(this.Ui.uiEquipGroup.leftEquip.gameObject);
            StandIn.Frames(60, 1f / 30f);
            Assert.Same(axe, left.card.data);
            Assert.Same(left.card, right.card);
            Assert.True(right.IsEquippingTwoHand());
            Assert.Equal("Club", heroTile.itemBase.card.data.name);

            this.Play(slash, this.theEnemy.locationTile);
            // 20 − 5: Slash's 2 plus the Axe's 3.
            Assert.Equal(15, this.theEnemy.hp);

            // Trying the Club on the right hand in the same round fails: the Axe stays in that
            // hand and the Club stays on the tile.
            StandInPointer.Click(this.Ui.uiCardOfTile.cardItem.gameObject);
            StandInPointer.Click(this.Ui.uiEquipGroup.rightEquip.gameObject);
            StandIn.Frames(60, 1f / 30f);
            Assert.Same(axe, right.card.data);
            Assert.Equal("Club", heroTile.itemBase.card.data.name);
        }
    }
}
