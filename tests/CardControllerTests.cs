/*
 * Checks a run's card rules against a sleeping scene: the constructor builds an inactive GamePlay
 * root that carries only the controllers the card code reaches. Each test then calls StartRun to
 * put a fresh CardController over a chosen start deck. It drives that controller by calling
 * ResetAllPilesOnStartFight, DrawCards, PlayHandCard and the round-end steps in the order the game
 * would, and asserts pile counts. Coroutines are drained by RunToEnd without frames.
 * MainController.instance is a shared static, set in the constructor and cleared on dispose, so
 * one test's controller does not reach the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// The player's cards through a run: the fight piles (start, draw, play, round end), the item
    /// pack, and the reward and store offers.
    /// </summary>
    public class CardControllerTests : TestWorld, System.IDisposable
    {
        /// <summary>
        /// The scene root's GamePlayController. The card code reaches the UI, hero, progress and
        /// arena data through it, and code handed only this object finds the CardController through
        /// game.cardCtrl.
        /// </summary>
        private readonly GamePlayController game;
        /// <summary>
        /// Both databases belong to the test and start empty. Their datas lists are filled through
        /// Set: StartRun fills the card list, the reward test widens it and the item-pack test
        /// fills the item list.
        /// </summary>
        private readonly CardDatabase cardDB = ScriptableObject.CreateInstance<CardDatabase>();
        private readonly ItemDatabase itemDB = ScriptableObject.CreateInstance<ItemDatabase>();
        /// <summary>
        /// Stays null until StartRun adds a new CardController to the root. Every test calls
        /// StartRun before using it.
        /// </summary>
        private CardController cardCtrl;

        public CardControllerTests()
        {
            // The scene's objects, asleep: only the references the card rules reach are set.
            GameObject root = new GameObject("GamePlay");
            // The root is deactivated before components are added, so their startup methods do not
            // run while only some references are wired.
            root.SetActive(false);
            this.game = root.AddComponent<GamePlayController>();
            this.game.uiGamePlayCtrl = root.AddComponent<UIGamePlayController>();
            this.game.uiGamePlayCtrl.uiCardView = root.AddComponent<UICardView>();
            this.game.charaCtrl = root.AddComponent<CharacterBaseController>();
            this.game.gameProgressCtrl = root.AddComponent<GameProgressController>();
            // The saved progress that CardController.Init reads in StartRun. The item-pack test
            // edits this same object before StartRun, so Init loads its pack.
            this.game.gameProgressCtrl.currentGameProgress = new GameProgress("run", "1");
            // An empty ArenaData. The store test later gives it an upgrade chance.
            this.game.arenaInfo.arenaData = ScriptableObject.CreateInstance<ArenaData>();
            // The reward test reads this instance's unlockedInfo to decide which locked cards may
            // be offered.
            MainController.instance = root.AddComponent<MainController>();
            MainController.instance.unlockedInfo = new UnlockedInfo();
        }

        void System.IDisposable.Dispose()
        {
            // The static is cleared before the base class's cleanup runs, so a later test cannot
            // reach this test's MainController.
            MainController.instance = null;
            this.Dispose();
        }

        /// <summary>
        /// Shorthand for CardTests.Data with energy 1 and attack 0. Each flag given is added with
        /// value 1.
        /// </summary>
        private static CardData Data(string name, CardType type, CardRare rare = CardRare.Normal, params CardFlagType[] flags)
        {
            return CardTests.Data(name, type, rare, 1, 0, flags);
        }

        /// <summary>A new run whose start deck holds these cards, as GamePlayController.Init starts it.</summary>
        private void StartRun(params CardData[] startDeck)
        {
            // The database holds exactly the start deck. The reward test later replaces this list
            // with a wider one.
            Set(this.cardDB, "datas", new List<CardData>(startDeck));
            this.cardCtrl = this.game.gameObject.AddComponent<CardController>();
            Set(this.cardCtrl, "cardDB", this.cardDB);
            Set(this.cardCtrl, "itemDB", this.itemDB);
            // Set before Init, so code given only the GamePlayController reaches this controller.
            // Examples are GetRewardCardDatas and UsingCardFlags.
            this.game.cardCtrl = this.cardCtrl;
            StartCharacterSetting setting = ScriptableObject.CreateInstance<StartCharacterSetting>();
            setting.cardsOfStartAct.AddRange(startDeck);
            // Init takes the deck from the setting's start cards and the item pack from the saved
            // progress.
            this.cardCtrl.Init(this.game, this.game.gameProgressCtrl.currentGameProgress, setting, false);
        }

        /// <summary>
        /// Calls MoveNext until the coroutine ends. A yielded wait object such as WaitForSeconds is
        /// skipped rather than waited for, so timed steps finish at once.
        /// </summary>
        private static void RunToEnd(IEnumerator process)
        {
            while (process.MoveNext())
            {
            }
        }

        [Fact]
        public void EveryFightStartsFromTheWholeDeckWithInnateCardsOnTop()
        {
            // Four cards with the innate one in third place. Drawing it first shows innate cards
            // are put on top rather than drawn by chance.
            this.StartRun(Data("A", CardType.Action), Data("B", CardType.Action), Data("Opening", CardType.Skill, CardRare.Normal, CardFlagType.Innate), Data("C", CardType.Action));

            for (int fight = 0; fight < 2; fight++)
            {
                // Each pass is one fight. The reset must return all four deck cards to the draw
                // pile, even though the previous pass left cards in the discard pile.
                this.cardCtrl.ResetAllPilesOnStartFight(null);
                Assert.Equal(4, this.cardCtrl.drawPileCount);
                Assert.Equal(0, this.cardCtrl.handCardCount + this.cardCtrl.discardPileCount + this.cardCtrl.exhaustPileCount);
                Assert.Equal("Opening", this.cardCtrl.DrawCards(1, 0).drawCards[0].data.name);
                // The true argument is the fight-end form. The round-end test shows that this form
                // empties the hand, retained cards included.
                RunToEnd(this.cardCtrl.DiscardHandCardsOnRoundEndProcess(true, 0));

                // The deck is what the save keeps between fights.
                Assert.Equal(4, this.cardCtrl.deckCardCount);
            }
        }

        [Fact]
        public void ADrawCardRunningOutOfDrawPileReshufflesTheDiscardPileWithItself()
        {
            // Prepare is innate, so it is the first card drawn. Its DrawCards flag with value 3
            // draws three cards when it is played.
            CardData prepare = Data("Prepare", CardType.Skill, CardRare.Normal, CardFlagType.Innate);
            prepare.cardFlags.Add(new CardFlag(CardFlagType.DrawCards, 3));
            this.StartRun(prepare, Data("A", CardType.Action), Data("B", CardType.Action), Data("C", CardType.Action), Data("D", CardType.Action));
            this.cardCtrl.ResetAllPilesOnStartFight(null);
            // Drawing three of the five cards takes Prepare and two others, leaving two in the
            // draw pile.
            this.cardCtrl.DrawCards(3, 0);
            Card played = this.cardCtrl.GetCardsFromHand().Find(o => o.data == prepare);
            // The two other cards go to the discard pile, so the hand holds only Prepare.
            this.cardCtrl.DiscardHandCards(this.cardCtrl.GetCardsFromHand().FindAll(o => o != played).ToArray());

            // As FinishAction does: the card leaves the hand, then its flags run.
            Assert.Equal(PlayedCardToType.DiscardPile, this.cardCtrl.PlayHandCard(played));
            // The bundle collects the draws that the played card's flags cause. The command and
            // texts objects are fresh and only receive what the flags add.
            DoActionResultBundle result = new DoActionResultBundle(DoActionResult.DoUseCard);
            ShowSymbolTextInfos texts = new ShowSymbolTextInfos();
            new UsingCardFlags(played).ExecuteUsingCardFlagsOnFinishAction(new VisualActionsCommand(), result, this.game, ref texts);

            // Worked counts: the draw pile holds 2 and the discard pile 3, the two discarded cards
            // plus Prepare. The flag draws 2, reshuffles all 3 and draws 1 more, leaving 2 to
            // draw. All three draws are reported in one DrawCardsInfo.
            DrawCardsInfo info = Assert.Single(result.drawCardsInfos);
            Assert.Equal(3, info.drawCards.Count);
            Assert.True(info.isResetDrawPile);
            Assert.Equal(3, info.resetDrawPileCardCnt);
            Assert.Equal(3, this.cardCtrl.handCardCount);
            Assert.Equal(2, this.cardCtrl.drawPileCount);
            Assert.Equal(0, this.cardCtrl.discardPileCount);
        }

        [Fact]
        public void DrawStopsAtAFullHandAndStatusCardsDrawMoreInTheNextBatch()
        {
            // Wound is innate, so both copies sit on top of the draw pile and are the first two
            // drawn.
            CardData wound = Data("Wound", CardType.Status, CardRare.Basic, CardFlagType.Innate);
            CardData[] deck = new CardData[12];
            for (int i = 0; i < deck.Length; i++)
            {
                // Indices 0 and 1 share one Wound data, and the other ten are distinct action
                // cards, twelve cards in all.
                deck[i] = i < 2 ? wound : Data("Card" + i, CardType.Action);
            }
            this.StartRun(deck);
            this.cardCtrl.ResetAllPilesOnStartFight(null);

            // One AddCardOnDrawStatus stack: each status card drawn draws one more, shown as the next batch.
            DrawCardsInfo info = this.cardCtrl.DrawCards(2, 1, true);
            Assert.Equal(new[] { wound, wound }, info.drawCards.ConvertAll(o => o.data));
            // Two status cards with one stack give two extra draws in next. Those draws are action
            // cards, so next has no further batch.
            Assert.Equal(2, info.next.drawCards.Count);
            Assert.Null(info.next.next);

            // The hand holds four cards after the first draw. The second draw asks for 20 but
            // stops at the hand limit, so it draws the limit minus those four, and isFull records
            // the stop.
            int inHand = this.cardCtrl.handCardCount;
            info = this.cardCtrl.DrawCards(20, 0, true);
            Assert.Equal(this.game.arenaInfo.handLimit, this.cardCtrl.handCardCount);
            Assert.Equal(this.game.arenaInfo.handLimit - inHand, info.drawCards.Count);
            Assert.True(info.isFull);
        }

        [Fact]
        public void RoundEndKeepsRetainedAndKeptCardsAndSendsTheRestWhereTheirFlagsSay()
        {
            // Patient has Retain and an AddTempDmgByRetain of 2. After one retained round end, its
            // attack is 3 + 2 = 5.
            CardData patient = Data("Patient", CardType.Action, CardRare.Normal, CardFlagType.Retain);
            patient.attack = 3;
            patient.cardFlags.Add(new CardFlag(CardFlagType.AddTempDmgByRetain, 2));
            // Dazed is unplayable and exhausting. It is put into the hand directly and must end in
            // the exhaust pile at round end.
            CardData dazed = Data("Dazed", CardType.Status, CardRare.Basic, CardFlagType.Unplayable, CardFlagType.Exhaust);
            this.StartRun(Data("A", CardType.Action), Data("B", CardType.Action), patient);
            this.cardCtrl.ResetAllPilesOnStartFight(null);
            this.cardCtrl.DrawCards(3, 0);
            // A GeneralMove card given to the hand. The round end takes it out of play rather than
            // discarding it.
            Card move = new Card(Data("Move", CardType.GeneralMove));
            this.cardCtrl.AddCardsToHands(new[] { move, new Card(dazed) });

            // PlayerRound_Exit, with one KeepCards stack on the hero.
            this.cardCtrl.ExecuteHandCardsOnPlayerRoundEnd();
            // The second argument is the KeepCards stack count. Of the five cards in hand, Patient
            // stays by Retain and one more plain card is kept. The other plain card goes to the
            // discard pile, Dazed to the exhaust pile, and Move leaves play, which gives a hand of
            // 2 and a discard pile of 1.
            RunToEnd(this.cardCtrl.DiscardHandCardsOnRoundEndProcess(false, 1));
            // Retain bonuses are applied after the discard. The asserted attack of 5 shows that
            // the +2 outlasts the round temp reset that follows.
            this.cardCtrl.ExecuteRetainHandsCardFlagsOnRoundEnd();
            foreach (Card card in this.cardCtrl.GetTotalFightingCards(true))
            {
                card.ResetRoundTempInfo();
            }

            List<Card> hand = this.cardCtrl.GetCardsFromHand();
            Card retained = hand.Find(o => o.data == patient);
            Assert.Equal(2, hand.Count);
            Assert.Equal(5, retained.GetAdjustedAttack());
            Assert.Equal(1, this.cardCtrl.discardPileCount);
            Assert.Equal("Dazed", Assert.Single(this.cardCtrl.GetExhaustPile()).data.name);
            Assert.DoesNotContain(move, this.cardCtrl.GetTotalFightingCards(true));

            // The end of the fight empties the hand, retained or not.
            RunToEnd(this.cardCtrl.DiscardHandCardsOnRoundEndProcess(true, 0));
            Assert.Equal(0, this.cardCtrl.handCardCount);
            // At fight end, the two hand cards join the one already discarded, giving 3.
            Assert.Equal(3, this.cardCtrl.discardPileCount);
        }

        [Fact]
        public void PlayedAndAddedCardsGoToThePileTheirKindAndFlagsSay()
        {
            // An empty start deck, so the piles hold only the cards added below.
            this.StartRun();
            this.cardCtrl.ResetAllPilesOnStartFight(null);
            Card strike = new Card(Data("Strike", CardType.Action));
            Card burn = new Card(Data("Burn", CardType.Skill, CardRare.Normal, CardFlagType.Exhaust));
            Card rage = new Card(Data("Rage", CardType.Power));
            Card bomb = new Card(Data("Bomb", CardType.Skill, CardRare.Normal, CardFlagType.Destroy));
            Card move = new Card(Data("Move", CardType.GeneralMove));
            // All five fit in an empty hand, and AddCardsToHands returns the cards it put in the
            // hand.
            Assert.Equal(5, this.cardCtrl.AddCardsToHands(new[] { strike, burn, rage, bomb, move }).Count);

            // The expected destinations: a plain action goes to the discard pile, Exhaust and
            // Power cards go to the exhaust pile, and Destroy and GeneralMove cards leave play.
            Assert.Equal(PlayedCardToType.DiscardPile, this.cardCtrl.PlayHandCard(strike));
            Assert.Equal(PlayedCardToType.ExhaustPile, this.cardCtrl.PlayHandCard(burn));
            Assert.Equal(PlayedCardToType.ExhaustPile, this.cardCtrl.PlayHandCard(rage));
            Assert.Equal(PlayedCardToType.Destroy, this.cardCtrl.PlayHandCard(bomb));
            Assert.Equal(PlayedCardToType.Destroy, this.cardCtrl.PlayHandCard(move));
            Assert.Equal(new[] { strike }, this.cardCtrl.GetDiscardPile());
            Assert.Equal(new[] { burn, rage }, this.cardCtrl.GetExhaustPile());
            Assert.Equal(0, this.cardCtrl.handCardCount);

            // Cards given to a full hand fall into the discard pile; a spare move card is dropped.
            Card[] stuns = this.cardCtrl.CreateNewCards(Data("Stun", CardType.Status), this.game.arenaInfo.handLimit + 1);
            Assert.Equal(this.game.arenaInfo.handLimit, this.cardCtrl.AddCardsToHands(stuns).Count);
            Assert.Empty(this.cardCtrl.AddCardsToHands(new[] { move }));
            Assert.Equal(2, this.cardCtrl.discardPileCount);
        }

        [Fact]
        public void RewardsOfferDifferentUnlockedCardsAndOnlyThoseThatCanBeOffered()
        {
            // A locked card that the player has unlocked, so it may be offered. Hidden stays
            // locked and must not be offered.
            CardData lockedButUnlocked = Data("Secret", CardType.Skill);
            lockedButUnlocked._isLock = true;
            CardData locked = Data("Hidden", CardType.Skill);
            locked._isLock = true;
            // SlashPlus is a level-up card and is not offered itself. Slash names it as its
            // level-up, so ForceUpgradeCards can swap one for the other.
            CardData plus = Data("SlashPlus", CardType.UseEquip, CardRare.Rare);
            plus.isLevelupCard = true;
            CardData slash = Data("Slash", CardType.UseEquip, CardRare.Rare);
            slash.levelupCard = plus;
            CardData[] offerable = { slash, lockedButUnlocked, Data("Guard", CardType.Skill, CardRare.SuperRare), Data("Dash", CardType.Action) };
            // StartRun sets the database to the start deck, and the list below then replaces it.
            this.StartRun(Data("Strike", CardType.Action, CardRare.Basic));
            // Beyond the offerable four, the database holds a locked card, a level-up card, a
            // Basic, a Status and a GeneralMove card, and all of these are expected to be left
            // out.
            List<CardData> all = new List<CardData>(offerable) { locked, plus, Data("Strike", CardType.Action, CardRare.Basic), Data("Wound", CardType.Status), Data("Move", CardType.GeneralMove) };
            Set(this.cardDB, "datas", all);
            MainController.instance.unlockedInfo.UnlockCard(lockedButUnlocked);

            // GamePlayController's reward holds 3 different cards, drawn from the offerable four.
            List<CardData> reward = this.game.GetRewardCardDatas(3);
            Assert.Equal(3, new HashSet<CardData>(reward).Count);
            Assert.All(reward, o => Assert.Contains(o, offerable));
            // Asking for 10 when only four cards qualify still yields exactly the offerable set.
            List<CardData> everything = this.cardCtrl.GetRewardCardDatas(10, 0, 0);
            Assert.Equal(new HashSet<CardData>(offerable), new HashSet<CardData>(everything));

            // The launch store adds only cards not already on sale.
            List<CardData> onSale = new List<CardData> { slash, lockedButUnlocked };
            // Slash and Secret are already on sale and stay. The additions bring the set up to the
            // offerable four.
            this.cardCtrl.FetchCardDatasForLaunchStore(ref onSale, 3);
            Assert.Equal(new HashSet<CardData>(offerable), new HashSet<CardData>(onSale));

            // Slash, the only card here with a levelupCard, is replaced by SlashPlus.
            this.cardCtrl.ForceUpgradeCards(ref everything);
            Assert.Contains(plus, everything);
            Assert.DoesNotContain(slash, everything);
        }

        [Fact]
        public void StoreOffersFromTheSecondStageComeLevelledUpByTheArenaChance()
        {
            // A Normal Slash and its level-up. Both are in the start deck and so in the database.
            CardData plus = Data("SlashPlus", CardType.UseEquip, CardRare.Normal);
            plus.isLevelupCard = true;
            CardData slash = Data("Slash", CardType.UseEquip, CardRare.Normal);
            slash.levelupCard = plus;
            this.StartRun(slash, plus);
            ArenaData arenaData = this.game.arenaInfo.arenaData;
            // A start chance and a limit of 100 make the level-up certain whenever it applies. The
            // call at index 0 shows that it does not apply at the first stage.
            arenaData.upgradeStoreChanceStage1 = new UpgradeRewardChance { startChance = 100, chanceLimit = 100 };
            UIStoreController store = new GameObject("Store").AddComponent<UIStoreController>();
            // The store's private references are set by reflection, in place of scene wiring.
            Set(store, "gamePlayCtrl", this.game);
            Set(store, "cardCtrl", this.cardCtrl);

            Assert.Equal(new[] { slash }, store.CreateSellDatasForCardStoreMode());
            this.game.gameProgressCtrl.currentGameProgress.indexOfStage = 1;
            Assert.Equal(new[] { plus }, store.CreateSellDatasForCardStoreMode());
            // The reward list does not take the store's chance, so the same stage still gives
            // plain Slash.
            Assert.Equal(new[] { slash }, this.cardCtrl.GetRewardCardDatas(6, 1, 0));
        }

        [Fact]
        public void ShrinkingTheItemPackMovesCardsIntoFreeSlotsAndReturnsOnlyThoseThatDoNotFit()
        {
            CardData potion = Data("Potion", CardType.Item);
            CardData bomb = Data("Bomb", CardType.Item);
            // The item database resolves the saved item names to card data when Init loads the
            // pack.
            Set(this.itemDB, "datas", new List<CardData> { potion, bomb });
            GameProgress saved = this.game.gameProgressCtrl.currentGameProgress;
            saved.SetStatus(GameProgressStatus.Normal);
            // Three slots with the middle one empty, and a saved limit of 3.
            saved.itemPack = new List<CardInfo> { new CardInfo("Potion"), null, new CardInfo("Bomb") };
            saved.itemPackLimit = 3;
            this.StartRun();
            // The loaded pack keeps the empty slot as an entry whose card is null.
            Assert.Equal(new[] { "Potion", null, "Bomb" }, this.cardCtrl.itemPack.ConvertAll(o => o.card == null ? null : o.card.data.name));

            CharacterBase hero = new GameObject("Hero").AddComponent<CharacterBase>();
            hero.usingCharaFlags = new UsingCharacterFlags(hero);
            foreach (string flagName in new[] { "SmallBag", "HoleInTheBag" })
            {
                CharacterFlagData flag = ScriptableObject.CreateInstance<CharacterFlagData>();
                flag.name = flagName;
                flag.functions.Add(new CharacterFlagFunction { _type = CharacterFlagType.SubItemPackLimit.ToString(), value = 1 });
                hero.usingCharaFlags.AddNewFlag(flag, 1);
                if (flagName == "SmallBag")
                {
                    // Each flag lowers the limit by 1 through one SubItemPackLimit stack of value
                    // 1. After the first flag the limit is 2, and Bomb moves into the freed slot,
                    // so nothing is returned.
                    Assert.Empty(this.cardCtrl.ResetItemPack(hero));
                    Assert.Equal(new[] { "Potion", "Bomb" }, this.cardCtrl.itemPack.ConvertAll(o => o.card.data.name));
                }
            }

            // With both flags the limit is 1. Potion keeps the only slot, and Bomb is returned as
            // the card that does not fit.
            Assert.Equal("Bomb", Assert.Single(this.cardCtrl.ResetItemPack(hero)).data.name);
            Assert.Single(this.cardCtrl.itemPack);

            // Unlocking a slot (launch store) grows the pack again.
            this.cardCtrl.SetItemPackLimit(this.cardCtrl.itemPackLimit + 1);
            Assert.Empty(this.cardCtrl.ResetItemPack(hero));
            Assert.Equal(2, this.cardCtrl.itemPack.Count);
        }
    }
}
