/*
 * Exercises single-card rules in isolation. Data builds a CardData asset with a given type,
 * rarity, energy, attack and flags, and HeroWith builds a bare hero carrying one character flag at
 * a given stack count. Each test creates Card objects over such data and checks the adjusted
 * numbers they report as temporary effects are added and reset. It also covers increase charges
 * being spent and restored, store upgrades being previewed and paid for, and a levelled card going
 * through the save and back.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// The rules of one card in play: its cost and numbers under temporary effects, its increase
    /// power, the store upgrades and level-ups, and how it is saved and sorted.
    /// </summary>
    public class CardTests : TestWorld
    {
        /// <summary>
        /// Shared with CardControllerTests. Each flag listed is added with value 1.
        /// </summary>
        internal static CardData Data(string name, CardType type, CardRare rare = CardRare.Normal, int energy = 1, int attack = 0, params CardFlagType[] flags)
        {
            CardData data = ScriptableObject.CreateInstance<CardData>();
            data.name = name;
            data.cardType = type;
            data.cardRare = rare;
            data.energy = energy;
            data.attack = attack;
            foreach (CardFlagType flag in flags)
            {
                data.cardFlags.Add(new CardFlag(flag, 1));
            }
            return data;
        }

        /// <summary>
        /// The flag data is named after its type and holds one function of that type with value 1.
        /// amount is the stack count, and cardRef is an optional card the function points to.
        /// </summary>
        private static CharacterBase HeroWith(CharacterFlagType type, int amount, CardData cardRef = null)
        {
            CharacterFlagData flagData = ScriptableObject.CreateInstance<CharacterFlagData>();
            flagData.name = type.ToString();
            flagData.functions.Add(new CharacterFlagFunction { _type = type.ToString(), value = 1, cardDataRef = cardRef });
            CharacterBase hero = new GameObject("Hero").AddComponent<CharacterBase>();
            hero.usingCharaFlags = new UsingCharacterFlags(hero);
            hero.usingCharaFlags.AddNewFlag(flagData, amount);
            return hero;
        }

        [Fact]
        public void CostFollowsTempNumbersAndCostFlagsUntilTheirScopeEnds()
        {
            ArenaInfo arena = new ArenaInfo();
            // One energy is enough for the cost-one card but not for the full cost of 3.
            arena.AddEnergy(1);
            Card card = new Card(Data("Bash", CardType.Action, energy: 3));

            // As GamePlayController gives a card "cost one" for the fight and "free" for the round.
            card.AddCardFlagToTempInfo(CardTempInfoAddTo.Fight, CardFlagType.SetCostOne, false);
            Assert.Equal(1, card.GetAdjustedEnergy(arena, null));
            Assert.True(card.HasEnoughEnergyToPlay(arena, null));
            card.AddCardFlagToTempInfo(CardTempInfoAddTo.Round, CardFlagType.SetCostZero, false);
            // The round-scoped SetCostZero takes precedence over the fight-scoped SetCostOne while
            // both are on.
            Assert.Equal(0, card.GetAdjustedEnergy(arena, null));

            // Each reset clears only its own scope. The round reset leaves cost one, and the fight
            // reset restores the data's 3.
            card.ResetRoundTempInfo();
            Assert.Equal(1, card.GetAdjustedEnergy(arena, null));
            card.ResetFightTempInfo();
            Assert.Equal(3, card.GetAdjustedEnergy(arena, null));
            Assert.False(card.HasEnoughEnergyToPlay(arena, null));

            // A temp energy change of -5 on a cost of 3 gives -2, which is reported as 0.
            card.AddTempNumbers(CardTempInfoAddTo.Action, 0, 0, -5, 0);
            Assert.Equal(0, card.GetAdjustedEnergy(arena, null));
            // Clears the action-scoped -5, so the hero checks below see a cost of 3 again.
            card.ResetActionTempInfo();

            // The hero's "status cards cost zero" frees status cards only.
            CharacterBase hero = HeroWith(CharacterFlagType.MakeStatusCostZero, 1);
            Assert.Equal(0, new Card(Data("Wound", CardType.Status, energy: 2)).GetAdjustedEnergy(arena, hero));
            // The non-status Bash keeps its cost of 3 under the same hero.
            Assert.Equal(3, card.GetAdjustedEnergy(arena, hero));

            // Unplayable is never playable, whatever the energy (ConfirmCard tells it apart).
            Card unplayable = new Card(Data("Curse", CardType.Status, energy: 0, flags: CardFlagType.Unplayable));
            // Even with cost 0 and 1 energy available, the Unplayable flag makes the check fail.
            Assert.False(unplayable.HasEnoughEnergyToPlay(arena, null));
        }

        [Fact]
        public void ShownNumberIsThePowerTheActionUsesWithTheWeaponOfItsHand()
        {
            ActionMethod attack = ScriptableObject.CreateInstance<ActionMethod>();
            attack.cardActMap = CardActionMap.Attack;
            attack.selectArea = new SelectArea(default(SelectAreaType));
            attack.executeArea = new ExecuteArea();
            CardData swordData = Data("Sword", CardType.Equipment, attack: 3);
            CardData slashData = Data("Slash", CardType.UseEquip, attack: 2);
            CardData shotData = Data("Shot", CardType.UseEquip, attack: 2);
            CardData punchData = Data("Punch", CardType.Action, attack: 4);
            foreach (CardData data in new[] { swordData, slashData, shotData, punchData })
            {
                data.actionMethod = attack;
                data.cardCombatType = data == shotData ? CardSubType.Long : CardSubType.Short;
            }

            CharacterBase hero = new GameObject("Hero").AddComponent<CharacterBase>();
            hero.usingCharaFlags = new UsingCharacterFlags(hero);
            CharacterEquipment left = new CharacterEquipment(CardAttackColor.Left);
            // Two hands set by reflection. Only the left one gets the sword.
            Set(hero, "equipments", new[] { left, new CharacterEquipment(CardAttackColor.Right) });
            Card sword = new Card(swordData, new CardInfo { attColor = CardAttackColor.Left });
            left.SetCard(sword);
            CardNumberEnvironment env = new CardNumberEnvironment(hero, null, new ArenaInfo(), null);

            Card slash = new Card(slashData, new CardInfo { attColor = CardAttackColor.Left });
            Card shot = new Card(shotData, new CardInfo { attColor = CardAttackColor.Left });
            // Worked numbers: Slash is 2 plus the left sword's 3, giving 5. Shot is Long while the
            // sword is Short, so Shot stays at 2. The sword shows its own 3, and Punch, an action
            // card, shows its own 4.
            int[] expected = { 5, 2, 3, 4 };
            Card[] cards = { slash, shot, sword, new Card(punchData) };
            for (int i = 0; i < cards.Length; i++)
            {
                // As CharacterAction.ShowActionMap builds what the action will use.
                CharacterEquipment equipment = hero.GetUsingEquipment(cards[i]);
                UsingActionMethod method = new UsingActionMethod(cards[i], equipment, new UsingCardFlags(cards[i], equipment));
                Assert.Equal(expected[i], method.attackPower);
                // For each of the four cards, the card's own shown number must equal the attack
                // power of the built action.
                Assert.Equal(expected[i], cards[i].GetAdjustNumberByEnvironment(env));
            }
        }

        [Fact]
        public void IncreasePowerAddsItsNumbersWhileOnAndSpendsOneUseAtATime()
        {
            CardData axe = Data("Axe", CardType.Equipment, attack: 2);
            // Two increase charges. While the power is on, AxeIncrease's attack of 3 is added to
            // Axe's 2.
            axe.increase = 2;
            axe.increaseData = Data("AxeIncrease", CardType.Equipment, attack: 3);
            Card card = new Card(axe);
            Assert.Equal(2, card.GetAdjustedIncrease());
            Assert.False(card.IsUsedAnyIncrease());

            for (int use = 1; use <= 2; use++)
            {
                // On each use, switching on gives 2 + 3 = 5. Spending a charge and switching off
                // drops the attack back to 2 with one charge fewer.
                Assert.True(card.SwitchIncrease());
                Assert.Equal(5, card.GetAdjustedAttack());
                // GamePlayController.DoCostUsingEquipmentIncrease after the action.
                card.CostIncrease();
                card.DisableIncrease();
                Assert.Equal(2, card.GetAdjustedAttack());
                Assert.Equal(2 - use, card.GetAdjustedIncrease());
            }

            // After two uses no charge is left, so the power cannot be switched on.
            Assert.False(card.CanUseIncreasePower());
            Assert.False(card.SwitchIncrease());
            Assert.True(card.IsUsedAnyIncrease());

            // Buying back charges stops at the card's uses per fight; a new fight restores them all.
            card.AddIncreaseCount(1);
            // From 0, adding 1 gives 1, and adding 5 more stops at the data's 2.
            Assert.Equal(1, card.GetAdjustedIncrease());
            card.AddIncreaseCount(5);
            Assert.Equal(2, card.GetAdjustedIncrease());
            card.CostIncrease();
            // After one more use leaves 1, the restore returns the count to the full 2.
            // UpgradeIncrease then raises the full count to 3 with no use counted.
            card.RestoreIncreaseTimes();
            Assert.Equal(2, card.GetAdjustedIncrease());
            card.UpgradeIncrease();
            Assert.Equal(3, card.GetAdjustedIncrease());
            Assert.False(card.IsUsedAnyIncrease());
        }

        [Fact]
        public void StoreUpgradeChargesThePricePreviewedAndTheNextOneCostsMore()
        {
            ArenaInfo arena = new ArenaInfo();
            arena.arenaData = ScriptableObject.CreateInstance<ArenaData>();
            CardData swordData = Data("Sword", CardType.Equipment, attack: 4);
            swordData.increase = 1;
            // Upgrading the equipment adds SwordIncrease's attack of 1 to the sword's 4, giving 5.
            swordData.increaseData = Data("SwordIncrease", CardType.Equipment, attack: 1);
            Card sword = new Card(swordData);
            UILevelupCardController preview = new GameObject("Levelup").AddComponent<UILevelupCardController>();

            // The preview works on a copy: the card in the deck is not upgraded by looking.
            Card right = preview.GetRightCardForUpgradeEquipment(sword);
            Assert.Equal(5, right.GetAdjustedAttack());
            Assert.Equal(4, sword.GetAdjustedAttack());
            // The increase preview shows 1 + 1 = 2 charges while the sword still has 1.
            Assert.Equal(2, preview.GetRightCardForUpgradeIncrease(sword).GetAdjustedIncrease());
            Assert.Equal(1, sword.GetAdjustedIncrease());

            // UILevelupCardController shows the price before (false); UIStoreController charges it after (true).
            int shown = sword.GetPriceOfUpgradeEquipment(arena, false);
            sword.UpgradeEquipment();
            // After the upgrade, the price with true equals the preview shown before it, and the
            // next preview is higher.
            Assert.Equal(shown, sword.GetPriceOfUpgradeEquipment(arena, true));
            Assert.True(sword.GetPriceOfUpgradeEquipment(arena, false) > shown);
            Assert.Equal(5, sword.GetAdjustedAttack());

            shown = sword.GetPriceOfUpgradeIncrease(arena, false);
            sword.UpgradeIncrease();
            Assert.Equal(shown, sword.GetPriceOfUpgradeIncrease(arena, true));
            Assert.True(sword.GetPriceOfUpgradeIncrease(arena, false) > shown);
        }

        [Fact]
        public void LevelupKeepsTheHandAndTheSaveBringsTheLevelledCardBack()
        {
            CardData slashPlus = Data("SlashPlus", CardType.UseEquip, attack: 6);
            slashPlus.isLevelupCard = true;
            CardData slash = Data("Slash", CardType.UseEquip, attack: 4);
            // Slash levels up into SlashPlus, which raises attack from 4 to 6.
            slash.levelupCard = slashPlus;
            CardData guard = Data("Guard", CardType.Skill);
            // A card saved under Slash's name and set to the left hand. The color must survive the
            // save.
            Card card = new Card(slash, new CardInfo(slash.name));
            card.SetCardColor(CardAttackColor.Left);

            // A bare CardController without Init. Only its deck list is used.
            CardController cardCtrl = new GameObject("Cards").AddComponent<CardController>();
            cardCtrl.AddCardsToDeck(card, new Card(guard));
            // Only Slash has a level-up, so it is the one card listed; once it levels up the list
            // is empty.
            Assert.Equal(new[] { card }, cardCtrl.GetNotLevelupCardsFromDeck());
            card.LevelupCard();
            Assert.Empty(cardCtrl.GetNotLevelupCardsFromDeck());
            Assert.Equal(6, card.GetAdjustedAttack());

            GameProgress gp = new GameProgress("run", "1");
            // The deck is written into the progress and read back through a database that holds
            // all three datas.
            gp.UpdateDeck(cardCtrl.GetDeckCards());
            CardDatabase cardDB = ScriptableObject.CreateInstance<CardDatabase>();
            Set(cardDB, "datas", new List<CardData> { slash, slashPlus, guard });
            Card loaded = gp.GetDeckCards(cardDB)[0];

            // The loaded card resolves to SlashPlus itself, keeps the left color and attack 6, and
            // gets a new CardInfo rather than the saved one.
            Assert.Same(slashPlus, loaded.data);
            Assert.Equal(CardAttackColor.Left, loaded.attColor);
            Assert.Equal(6, loaded.GetAdjustedAttack());
            Assert.NotSame(card.cardInfo, loaded.cardInfo);
        }
    }
}
