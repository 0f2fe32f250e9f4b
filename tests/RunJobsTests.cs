/*
 * Drives whole runs of the game through its real scenes and UI. Each test starts the Main scene,
 * presses the menu's first button and confirms the difficulty for a new run, then waits for the
 * GamePlay state machine to reach the stage map. From there it clicks nodes, sub-menus, stores and
 * dialogs the way a player would. Private fields of controllers and views are read by reflection
 * through Get, and every wait goes through Until, which advances the frame loop in fixed steps and
 * fails with a named goal. Results are checked on live objects and on the progress read back from
 * the save. StartRun must come first in every test, because it sets main and play, which every
 * other helper uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Survivor.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// Run and stage-map jobs, each from a run started as the program starts it: the shipped
    /// Main scene, "New Game" (or "Continue"), the difficulty confirm, then the GamePlay scene's state
    /// machine up to the stage map, where the test clicks nodes, menus and buttons. The run data is
    /// the shipped one (hero of 70 hp with four Strikes and four Defends, cards, items, fights,
    /// arena numbers, events, views); what a test needs beyond the shipped start it sets on the run.
    /// </summary>
    public class RunJobsTests : TestWorld
    {
        /// <summary>
        /// Game seconds per simulated frame. Until's limit of 600 steps therefore allows 60 seconds
        /// of game time before a wait fails.
        /// </summary>
        private const float Dt = 0.1f;

        /// <summary>
        /// The shipped hero's starting deck in save order. Expected saved decks are built from it,
        /// so a change to the shipped start breaks every deck assertion that uses it.
        /// </summary>
        private static readonly string[] HeroDeck = { "Strike", "Strike", "Strike", "Strike", "Defend", "Defend", "Defend", "Defend" };

        /// <summary>
        /// Set by StartRun from MainController.instance once the main menu is up. Helpers reach the
        /// UI controllers and the save controller through it.
        /// </summary>
        private MainController main;
        /// <summary>
        /// Found by object name after the GamePlay scene loads. It is unset until StartRun has
        /// returned.
        /// </summary>
        private GamePlayController play;

        /// <summary>
        /// Reads an instance field by name, public or not. It walks from the runtime type up
        /// through its base types because GetField with these flags does not return private fields
        /// declared on a base class. The first type that declares the name wins, so a subclass
        /// field hides a base field of the same name. If no type in the chain has the field, it
        /// throws MissingFieldException naming the runtime type. A wrong T fails at the cast.
        /// </summary>
        private static T Get<T>(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return (T)info.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>
        /// Clicks the game object of the button field wrapped by the UIButton, not the UIButton
        /// component itself.
        /// </summary>
        private static void Click(UIButton button)
        {
            StandInPointer.Click(button.button.gameObject);
        }

        /// <summary>
        /// Gives the current state of the GamePlay controller's private fsm as the ToString of its
        /// State property. Tests compare the result with names such as SelectGameProgressEvent and
        /// StartFight.
        /// </summary>
        private string State()
        {
            var fsm = Get<object>(this.play, "fsm");
            return fsm.GetType().GetProperty("State").GetValue(fsm).ToString();
        }

        /// <summary>
        /// Checks done before each step and stops as soon as it holds, for at most 600 steps. The
        /// assertion evaluates done once more, so a condition that turns true on the last step
        /// still passes. Example: a wait that needs 25 frames returns after 2.5 s of game time,
        /// while one never met fails with the message "never reached: " followed by what.
        /// </summary>
        private static void Until(Func<bool> done, string what)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                StandIn.Step(Dt);
            }
            Assert.True(done(), "never reached: " + what);
        }

        /// <summary>A shipped card, item or equipment asset (the one the game's databases hold).</summary>
        private static CardData Data(string name)
        {
            return (CardData)DataLoader.Asset(typeof(CardData), name);
        }

        /// <summary>
        /// Builds the expected saved deck: the eight starting cards followed by the given names in
        /// order. This matches decks where new cards are appended at the end.
        /// </summary>
        private static List<string> DeckWith(params string[] more)
        {
            var deck = new List<string>(HeroDeck);
            deck.AddRange(more);
            return deck;
        }

        /// <summary>
        /// The program up to the stage map waiting for a click: the shipped Main scene, the menu's
        /// first button (New Game or Continue), the difficulty confirm for a new run, then the
        /// GamePlay scene. beforeRun changes the run's progress before the click.
        /// </summary>
        private UIGameProgressEventItem StartRun(Action<GameProgress> beforeRun = null)
        {
            // Runs before the Main scene is loaded. The wait that follows relies on
            // Scenes.AtMainMenu to know the menu is ready for clicks.
            Scenes.Install();
            SceneManager.LoadScene(GameScenes.Main);
            Until(Scenes.AtMainMenu, "main menu");
            // Read only after the menu is up, so MainController.instance is already set.
            this.main = MainController.instance;
            // A player who has seen the tutorials.
            this.main.tutorialCtrl.CompleteAllTutes();
            // beforeRun sees the progress as loaded at the menu, before the first button is
            // pressed. Changes to stage events, coins or the stage index are therefore what the
            // run starts with.
            if (beforeRun != null)
            {
                beforeRun(this.main.gameProgressCtrl.currentGameProgress);
            }

            var menu = Get<UIMainMenuView>(this.main.uiRootCtrl.uiMainMenuCtrl, "view");
            // usingBtns[0] is pressed whether it is New Game on a fresh save or Continue when a
            // run is saved.
            Click(Get<List<UIButton>>(menu, "usingBtns")[0]);
            // Only a new run shows the difficulty screen. A continued run goes straight on to the
            // GamePlay scene, so waiting for the difficulty screen there would time out.
            if (this.main.gameProgressCtrl.currentGameProgress.status == GameProgressStatus.New)
            {
                var difficulty = this.main.uiRootCtrl.uiDifficultyCtrl;
                // Waits for the difficulty controller's isPlaying so the confirm click is not lost
                // while the screen is still opening.
                Until(() => Get<bool>(difficulty, "isPlaying"), "difficulty");
                Click(Get<UIDifficultyView>(difficulty, "view").confirmBtn);
            }

            // The GamePlay scene is detected by finding its controller object by name. The
            // component found here stays in play for the rest of the test.
            Until(() => GameObject.Find("GamePlayController") != null, "GamePlay scene");
            this.play = GameObject.Find("GamePlayController").GetComponent<GamePlayController>();
            // Returns the map's first node only after the map's canvas group is interactable, so
            // the caller's first click is taken.
            return this.MapWaitingForClick().firstItem;
        }

        /// <summary>
        /// Starts a new run whose first map node is firstEvent and whose kept coin amount is coins.
        /// For example, StartNewRunAt(Store, 80) gives a store as the first node and 80 coins. With
        /// the default, the coin amount is overwritten to 0.
        /// </summary>
        private UIGameProgressEventItem StartNewRunAt(GameProgressEventType firstEvent, int coins = 0)
        {
            return this.StartRun(gp =>
            {
                gp.gameProgressEvents[0].GetFirstEvent().eventType = firstEvent;
                gp.arenaKeepInfo.coinAmount = coins;
            });
        }

        /// <summary>
        /// The hero on the map with hp and what the shipped start lacks, set through the game's own
        /// calls: equipment in its hands (left, right) and the item pack's first item.
        /// </summary>
        private CharacterBase Hero(int hp, string left = null, string right = null, string item = null)
        {
            // Sets hp directly, then puts equipment in the chosen hands and the item in pack slot
            // 0. The three player info updates at the end show the changed hero and pack in the
            // view where tests later click the item and equip buttons.
            var hero = this.play.charaCtrl.GetHero();
            hero.SetHp(hp);
            if (left != null)
            {
                hero.GetEquipment(CardAttackColor.Left).SetCard(new Card(Data(left)));
            }
            if (right != null)
            {
                hero.GetEquipment(CardAttackColor.Right).SetCard(new Card(Data(right)));
            }
            if (item != null)
            {
                // Only slot 0 is written. The shipped start has an item pack limit of 1, as the
                // launch store test asserts.
                this.play.cardCtrl.itemPack[0].card = new Card(Data(item));
            }
            var playerInfo = this.main.uiRootCtrl.uiPlayerInfoCtrl;
            playerInfo.UpdateHpBar(hero);
            playerInfo.UpdateEquipments(hero);
            playerInfo.UpdateItemPack(this.play.cardCtrl.itemPack);
            return hero;
        }

        /// <summary>Clicks the sub-menu option (rest, meditation or store) once the menu takes clicks.</summary>
        private void PickSubEvent(int index)
        {
            var subMenu = this.main.uiRootCtrl.uiSelectGPECtrl;
            // Waits for isPlaying so the click lands after the menu opens. The index follows the
            // menu's order as the tests use it: for rest, 0 heals and 1 is the workout; for a
            // store, 0 is the card store and 1 the item store; for meditation, 0 creates, 1
            // removes and 2 swaps.
            Until(() => Get<bool>(subMenu, "isPlaying"), "sub-menu");
            Click(Get<UIButton>(Get<UISelectGPEView>(subMenu, "view").selectEvents[index], "uiBtn"));
        }

        private UIStoreView StoreWaitingForClick()
        {
            var store = this.main.uiRootCtrl.uiStorCtrl;
            // The store counts as ready only when it is playing and its root canvas group is
            // interactable. Tests also call this helper after a sub-screen closes, to wait until
            // the store takes clicks again.
            Until(() => Get<bool>(store, "isPlaying") && Get<CanvasGroup>(Get<UIStoreView>(store, "view"), "rootCanvasGroup").interactable, "store");
            return Get<UIStoreView>(store, "view");
        }

        /// <summary>Answers the open notification: its first button declines, the second confirms.</summary>
        private void Answer(bool isConfirm)
        {
            // Scans every pooled notification view on each frame and keeps the last one that is
            // both active and playing. Pooled views that are inactive or not playing are skipped.
            UINotificationView open = null;
            Until(() =>
            {
                foreach (var go in Get<DrabeVan.ObjectPool>(this.main.uiRootCtrl.uiNotificationCtrl, "viewPool"))
                {
                    open = go.activeSelf && go.GetComponent<UINotificationView>().isPlaying ? go.GetComponent<UINotificationView>() : open;
                }
                return open != null;
            }, "notification");
            // Button 0 declines and button 1 confirms. The extra frame step lets the answer take
            // effect before the caller goes on.
            Click(Get<UIButton[]>(open, "buttons")[isConfirm ? 1 : 0]);
            StandIn.Step(Dt);
        }

        /// <summary>Clicks an option of the open game event once it takes clicks.</summary>
        private void Choose(int option)
        {
            var gameEvent = this.main.uiRootCtrl.uiSelectGEventCtrl;
            // Waits for the event controller's isPlaying, so a looping event that reopens after
            // the previous choice is ready before the next click.
            Until(() => Get<bool>(gameEvent, "isPlaying"), "game event");
            Click(Get<UISelectGameEventView>(gameEvent, "view").selections[option].btn);
            StandIn.Step(Dt);
        }

        /// <summary>Clicks the buy button of the store's first card on sale (a deck card when asked) and gives its card.</summary>
        private static CardData Buy(UIStoreView store, bool deckCard = false)
        {
            // Takes the first sale slot that holds a card. With deckCard true, slots whose card
            // type is Equipment or later in the CardType order are skipped. If no slot matches,
            // Array.Find returns null and the next line throws.
            var item = Array.Find(Get<UIStoreSellItem[]>(store, "sellCardItems"), o => o.cardItem.GetCard() != null
                && !(deckCard && o.cardItem.GetCard().data.cardType >= CardType.Equipment));
            Click(item.buyBtn.btn);
            // The card's data is returned even when the purchase is refused, so callers can
            // compare its price with the coins they hold.
            return item.cardItem.GetCard().data;
        }

        /// <summary>The map view once it takes clicks again (its canvas group turns interactable).</summary>
        private UIGameProgressView MapWaitingForClick()
        {
            var map = this.main.uiRootCtrl.uiGameProgressCtrl;
            // The view field can be null before the map is built, which is why it is checked for
            // null before canvasGroup is read.
            Until(() => Get<UIGameProgressView>(map, "view") != null && Get<UIGameProgressView>(map, "view").canvasGroup.interactable, "map");
            return Get<UIGameProgressView>(map, "view");
        }

        /// <summary>Clicks a map node; the map loop takes it in the next frame.</summary>
        private static void ClickNode(UIGameProgressEventItem item)
        {
            // One step after the click lets the map loop read the selected node. Callers then wait
            // for the next state or screen.
            Click(Get<UIButton>(item, "uiBtn"));
            StandIn.Step(Dt);
        }

        private GameProgress Saved()
        {
            // Reads the progress back through the save controller, so assertions on the result
            // show what was written, not only what is in memory.
            return this.main.saveGameCtrl.LoadGameProgress();
        }

        [Fact]
        public void PickingTheFirstFightNodeSavesItsFightAndStartsTheFight()
        {
            var first = this.StartRun();
            // The shipped first node is a fight, and the run is waiting at map selection.
            Assert.Equal("SelectGameProgressEvent", this.State());
            Assert.Equal(GameProgressEventType.Fight, first.gpe.eventType);

            ClickNode(first);
            // Waits for any state other than map selection, then checks that it is StartFight.
            Until(() => this.State() != "SelectGameProgressEvent", "a state after the map");

            Assert.Equal("StartFight", this.State());
            // The same fight key must be in the saved first event and in the fight setting the
            // fight controller loaded.
            Assert.Equal("Stage1_General", this.Saved().gameProgressEvents[0].GetFirstEvent().fightKey);
            Assert.Equal("Stage1_General", this.play.fightCtrl.currentFightSetting.fightSettingKey);
        }

        [Fact]
        public void TheMapBlocksTheGridUntilTheFirstEventIsDoneThenOffersTheFirstNodeOfEachRowAndKeepsTheBossLocked()
        {
            // The first node is a rest, so finishing it takes only the sub-menu.
            var first = this.StartNewRunAt(GameProgressEventType.Rest);
            var map = this.MapWaitingForClick();
            // Before the first event is played, no grid node can be selected, and neither can the
            // boss.
            Assert.All(map.rowItems, row => Assert.All(row.eventItems, node => Assert.False(node.isSelectable)));
            Assert.False(map.bossItem.isSelectable);

            // Clicks on locked nodes, the boss and row 0's first node, must open no sub-menu and
            // leave selectedGPE null after ten frames.
            ClickNode(map.bossItem);
            ClickNode(map.rowItems[0].eventItems[0]);
            StandIn.Frames(10, Dt);
            Assert.False(Get<bool>(this.main.uiRootCtrl.uiSelectGPECtrl, "isPlaying"));
            Assert.Null(Get<GameProgressEvent>(this.main.uiRootCtrl.uiGameProgressCtrl, "selectedGPE"));

            // Resting at the first node completes it, and the map opens afterwards with the layout
            // asserted below.
            ClickNode(first);
            this.PickSubEvent(0);
            map = this.MapWaitingForClick();

            // The played node is closed. Each row's first node opens while its next four stay
            // locked; GetRange(1, 4) expects at least five nodes per row. The boss stays locked.
            Assert.False(first.isSelectable);
            Assert.All(map.rowItems, row =>
            {
                Assert.True(row.eventItems[0].isSelectable);
                Assert.All(row.eventItems.GetRange(1, 4), node => Assert.False(node.isSelectable));
            });
            Assert.False(map.bossItem.isSelectable);
            Assert.Equal("SelectGameProgressEvent", this.State());
        }

        [Fact]
        public void TheLastRequiredWinCompletesTheLastChallengeFlagAndUnlocksTheBoss()
        {
            this.StartRun(gp =>
            {
                var stage = gp.gameProgressEvents[0];
                // Turns the event that GetEvent(0, 3) returns into a fight before the map is
                // built.
                stage.GetEvent(0, 3).eventType = GameProgressEventType.Fight;
                // Writes one saved fight record with hp 70 per required win and sets levelOfStage
                // to the same count. The map therefore opens as if the last required win were
                // already played.
                for (int i = 0; i < stage.requiredCntToChallengeBoss; i++)
                {
                    stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(i, GameProgressEventType.Fight, default, i, 3, 0, 0, 0, 0) { hp = 70 });
                }
                gp.levelOfStage = stage.requiredCntToChallengeBoss;
            });
            var map = this.MapWaitingForClick();

            // Only active flag icons from the pool count. Five are expected, all with their
            // complete icon shown, the first at full alpha. The boss is open and the challenge
            // group is hidden at alpha 0.
            var flags = new List<GameObject>(map.challengeFlagPool).FindAll(o => o.activeSelf).ConvertAll(o => o.GetComponent<UIGameProgressChallengeFlagIcon>());
            Assert.Equal(5, flags.Count);
            Assert.All(flags, flag => Assert.True(Get<UnityEngine.UI.Image>(flag, "completeIcon").enabled));
            Assert.Equal(1f, Get<UnityEngine.UI.Image>(flags[0], "completeIcon").color.a);
            Assert.True(map.bossItem.isSelectable);
            Assert.Equal(0f, map.challengeCanvasGroup.alpha);
        }

        [Fact]
        public void TheBossHealsTheHeroForEveryUnplayedEventThenStartsTheBossFight()
        {
            // With zero required wins, the boss is open from the start.
            this.StartRun(gp => gp.gameProgressEvents[0].requiredCntToChallengeBoss = 0);
            var map = this.MapWaitingForClick();
            Assert.True(map.bossItem.isSelectable);
            // The hero at 1 hp makes the heal easy to read.
            var hero = this.Hero(1);

            ClickNode(map.bossItem);
            Until(() => this.State() != "SelectGameProgressEvent", "a state after the map");

            // The arena heals 4 hp for each of the 16 unplayed events.
            Assert.Equal("StartFight", this.State());
            // 1 + 4 × 16 = 65. The heal is applied by the time the StartFight state is reached.
            Assert.Equal(1 + 4 * 16, hero.hp);
            Assert.Equal("Stage1_Boss", this.play.fightCtrl.currentFightSetting.fightSettingKey);
            // The boss fight key is saved on the stage's boss event as well as loaded in the fight
            // controller.
            Assert.Equal("Stage1_Boss", this.Saved().gameProgressEvents[0].GetBossEvent().fightKey);
        }

        [Fact]
        public void KillCoinsLeftFromTheLastRunOpenTheLaunchStoreWhereTheyBuyACardAndAnItemPackSlot()
        {
            // A statistics save holding lastKillCoinCnt 6 is written before the run starts. The
            // run then opens with a LaunchStore as its first node and 6 kill coins.
            this.WriteFile("Save/statistic.sav", "{\"lastKillCoinCnt\": 6}");
            var first = this.StartRun();
            Assert.Equal(GameProgressEventType.LaunchStore, first.gpe.eventType);
            Assert.Equal(6, this.play.arenaInfo.killCoin);
            Assert.Equal(1, this.play.cardCtrl.itemPackLimit);

            ClickNode(first);
            var store = this.StoreWaitingForClick();
            // Buys a deck card with kill coins, then unlocks the second item pack slot.
            var bought = Buy(store, true);
            Click(store.itemPackView.smallItems[1].unlockBtn.btn);
            // The first slot costs 3 kill coins; leaving with some left is asked first.
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(true);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            // Example: a card with a kill coin price of 2 leaves 6 − 2 − 3 = 1.
            Assert.Equal(6 - bought.killCoinPrice - 3, saved.arenaKeepInfo.killCoin);
            Assert.Equal(2, saved.itemPackLimit);
            // The slot unlock is stored both in the run save and in the unlocked info read by
            // LoadUnlockedInfo.
            Assert.Equal(2, this.main.saveGameCtrl.LoadUnlockedInfo().itemPackLimit);
            Assert.Equal(DeckWith(bought.name), saved.deck.ConvertAll(c => c.key));
            // The visit is recorded under the game event LaunchStore, holding the bought card.
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("LaunchStore", record.gameEvent);
            Assert.Equal(new[] { bought.name }, record.selectedCards);
        }

        [Fact]
        public void AStoreNodeSellsACardForCoinsAndIsConsumed()
        {
            // A store first node with 80 coins. Sub-menu option 0 below is the card store.
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 80));

            this.PickSubEvent(0);
            var store = this.StoreWaitingForClick();
            var bought = Buy(store);
            // No Answer follows this exit, unlike the exits after nothing was bought.
            Click(Get<UIButton>(store, "exitBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            // Coins drop by the card's price. For example, a 50-coin card leaves 30.
            Assert.Equal(80 - bought.price, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(DeckWith(bought.name), saved.deck.ConvertAll(c => c.key));
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Store_Card", record.subEvent);
            Assert.Equal(new[] { bought.name }, record.selectedCards);
        }

        [Fact]
        public void TheStoreRefusesACardThePlayerCannotPayAndAsksBeforeLeavingWithNothingBought()
        {
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 30));
            this.PickSubEvent(0);
            var store = this.StoreWaitingForClick();

            // The first card on sale costs more than 30 coins, so the click changes nothing: coins
            // stay at 30 and the deck keeps eight cards.
            Assert.True(Buy(store).price > 30);
            Assert.Equal(30, this.play.arenaInfo.coinAmount);
            Assert.Equal(8, this.play.cardCtrl.deckCardCount);
            // Leaving with nothing bought asks first. Declining keeps the store playing, and only
            // the second exit, confirmed, goes back to the map.
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(false);
            Assert.True(Get<bool>(this.main.uiRootCtrl.uiStorCtrl, "isPlaying"));
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(true);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal(30, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(HeroDeck, saved.deck.ConvertAll(c => c.key));
            // The visit still consumes the node and is recorded, with no selected cards.
            Assert.Empty(saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().selectedCards);
        }

        [Fact]
        public void TheCardStoreRemovesADeckCardForItsPriceOncePerVisit()
        {
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 200));
            this.PickSubEvent(0);
            var store = this.StoreWaitingForClick();
            var deck = this.main.uiRootCtrl.uiDeckCtrl;
            // Function button 0 of the card store removes a deck card. From 200 coins it leaves
            // 50, so this removal costs 150.
            var remove = Get<UIStoreFunBtn[]>(store, "functionBtns")[0].btn;

            Click(remove);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            var removed = Get<List<UICardItem>>(deck, "usingItems")[0];
            var name = removed.GetCard().data.name;
            // Picks the first card the deck screen shows, then confirms the removal.
            StandInPointer.Click(removed.gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            Until(() => Get<CanvasGroup>(store, "rootCanvasGroup").interactable, "store again");
            Assert.Equal(7, this.play.cardCtrl.deckCardCount);
            Assert.Equal(50, this.play.arenaInfo.coinAmount);
            // A second removal click in the same visit opens no deck screen.
            Click(remove);
            StandIn.Step(Dt);
            Assert.False(Get<bool>(deck, "isPlaying"));
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(true);
            this.MapWaitingForClick();

            var saved = this.Saved();
            var left = new List<string>(HeroDeck);
            // List.Remove drops only the first matching name, which matches a deck that lost one
            // copy.
            left.Remove(name);
            Assert.Equal(left, saved.deck.ConvertAll(c => c.key));
            Assert.Equal(50, saved.arenaKeepInfo.coinAmount);
            // The saved removal count is 1 after this visit, and the removed card's name is in the
            // visit's record.
            Assert.Equal(1, saved.arenaKeepInfo.removeCardCntAtStore);
            Assert.Equal(new[] { name }, saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().removedCards);
        }

        [Fact]
        public void TheItemStoreSellsEquipmentThatThePlayerPutsInAHandInPlaceOfTheOldOne()
        {
            var first = this.StartNewRunAt(GameProgressEventType.Store, 150);
            // The hero holds a Sword in the left hand before reaching the store.
            this.Hero(70, "Sword");
            ClickNode(first);
            // Sub-menu option 1 is the item store.
            this.PickSubEvent(1);
            var store = this.StoreWaitingForClick();

            var bought = Buy(store);
            var equip = this.main.uiRootCtrl.uiDeckEquipCtrl;
            Until(() => Get<bool>(equip, "isPlaying"), "equipment screen");
            // Picks the bought card on the equipment screen and puts it into the left hand in
            // place of the Sword.
            StandInPointer.Click(Get<UICardItem[]>(equip, "newCardItems")[0].gameObject);
            StandInPointer.Click(Get<UIEquipmentItem>(equip, "leftEquip").gameObject);
            Click(Get<UIButton>(equip, "confirmBtn"));
            // After the equipment screen closes, the store takes clicks again. This exit goes to
            // the map without an Answer.
            this.StoreWaitingForClick();
            Click(Get<UIButton>(store, "exitBtn"));
            this.MapWaitingForClick();

            // The Sword taken out of the left hand is left over and recycled for its selling price.
            var saved = this.Saved();
            // GetPrice(false) is the Sword's selling price. For example, a 100-coin buy and a
            // 20-coin sale leave 150 − 100 + 20 = 70.
            Assert.Equal(150 - bought.price + Data("Sword").GetPrice(false), saved.arenaKeepInfo.coinAmount);
            // Equipment is saved with the left hand first and then the right hand, which stays
            // empty.
            Assert.Equal(new[] { bought.name, null }, saved.equipments.ConvertAll(c => c == null ? null : c.key));
            Assert.Equal("Store_Equip", saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().subEvent);
        }

        [Fact]
        public void TheItemStoreUpgradesAHandForItsPriceAndRefusesTheDearerSecondUpgrade()
        {
            var first = this.StartNewRunAt(GameProgressEventType.Store, 120);
            var swordData = Data("Sword");
            this.Hero(70, "Sword");
            ClickNode(first);
            this.PickSubEvent(1);
            var store = this.StoreWaitingForClick();
            var deck = this.main.uiRootCtrl.uiDeckCtrl;
            // Function button 0 of the item store upgrades a piece of equipment.
            var upgrade = Get<UIStoreFunBtn[]>(store, "functionBtns")[0].btn;
            var levelup = this.main.uiRootCtrl.uiLvupCardCtrl;

            Click(upgrade);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            // The Sword is found among the deck screen's cards by its shared data asset, not by
            // name.
            var sword = Get<List<UICardItem>>(deck, "usingItems").Find(o => o.GetCard().data == swordData);
            StandInPointer.Click(sword.gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            Until(() => Get<bool>(levelup, "isPlaying"), "upgrade preview");
            Click(Get<UILevelupCardView>(levelup, "view").confirmBtn);
            Until(() => Get<CanvasGroup>(store, "rootCanvasGroup").interactable, "store again");
            // 120 coins become 70, so the first upgrade costs 50.
            Assert.Equal(70, this.play.arenaInfo.coinAmount);

            // The second upgrade in the visit costs more than the 70 coins left. After confirming,
            // the deck screen stays open and no preview shows, so the test leaves the screen by
            // its exit button.
            Click(upgrade);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            sword = Get<List<UICardItem>>(deck, "usingItems").Find(o => o.GetCard().data == swordData);
            StandInPointer.Click(sword.gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen after the refusal");
            Assert.False(Get<bool>(levelup, "isPlaying"));
            Click(Get<UIButton>(deck, "exitBtn"));
            Until(() => Get<CanvasGroup>(store, "rootCanvasGroup").interactable, "store again");
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(true);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(70, saved.arenaKeepInfo.coinAmount);
            // The save keeps one upgrade level on the left-hand Sword, a store upgrade count of 1,
            // and the Sword in the visit's record.
            Assert.Equal(1, saved.equipments[0].upgradeValue);
            Assert.Equal(1, saved.arenaKeepInfo.upgradeEquipementCntAtStore);
            Assert.Equal(new[] { "Sword" }, saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().upgradeEquipments);
        }

        [Fact]
        public void ARestHealsByTheArenaRestValueAndTheContinuedRunResumesWithTheSavedHeroDeckAndMap()
        {
            // A rest first node with 30 coins, and a hero at 40 hp holding a Sword.
            var rest = this.StartNewRunAt(GameProgressEventType.Rest, 30);
            this.Hero(40, "Sword");
            ClickNode(rest);
            // Rest option 0 heals.
            this.PickSubEvent(0);
            this.MapWaitingForClick();

            // StandIn.Reset runs before starting again. The second StartRun finds the progress no
            // longer New, presses Continue and skips the difficulty screen.
            StandIn.Reset();
            var first = this.StartRun();

            Assert.Equal(HeroDeck, this.play.cardCtrl.GetDeckCards().ConvertAll(c => c.data.name));
            var hero = this.play.charaCtrl.GetHero();
            Assert.Same(Data("Sword"), hero.GetEquipment(CardAttackColor.Left).card.data);
            Assert.Null(hero.GetEquipment(CardAttackColor.Right).card);
            // The rest healed 20, so 40 became 60 and was kept across the restart, along with the
            // deck, the Sword and the played first node.
            Assert.Equal(40 + 20, hero.hp);
            Assert.Equal(30, this.play.arenaInfo.coinAmount);
            Assert.False(first.isSelectable);
            Assert.True(this.MapWaitingForClick().rowItems[0].eventItems[0].isSelectable);
        }

        [Fact]
        public void ARestWorkoutLeftWithoutAPickGoesBackToTheMenuAndAConfirmedOneLevelsUpTheCard()
        {
            var rest = this.StartNewRunAt(GameProgressEventType.Rest);
            this.Hero(40);
            ClickNode(rest);
            var deck = this.main.uiRootCtrl.uiDeckCtrl;

            // Option 1 is the workout. Leaving its deck screen by exit brings the sub-menu back,
            // and the saved level is still 0, so nothing was consumed.
            this.PickSubEvent(1);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            Click(Get<UIButton>(deck, "exitBtn"));
            this.PickSubEvent(1);
            Assert.Equal(0, this.Saved().levelOfStage);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            var picked = Get<List<UICardItem>>(deck, "usingItems")[0];
            var card = picked.GetCard().data;
            StandInPointer.Click(picked.gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            var levelup = this.main.uiRootCtrl.uiLvupCardCtrl;
            Until(() => Get<bool>(levelup, "isPlaying"), "level-up screen");
            Click(Get<UILevelupCardView>(levelup, "view").confirmBtn);
            this.MapWaitingForClick();

            var saved = this.Saved();
            var leveled = new List<string>(HeroDeck);
            // The picked card is replaced by its levelupCard at the position of its first copy.
            leveled[leveled.IndexOf(card.name)] = card.levelupCard.name;
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal(leveled, saved.deck.ConvertAll(c => c.key));
            Assert.Equal("Rest_Workout", saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().subEvent);
            // A workout leaves hp unchanged, so 40 is saved.
            Assert.Equal(40, saved.hp);
        }

        [Fact]
        public void MeditationCreateOffersFourCardsAndThePickedOneJoinsTheDeck()
        {
            ClickNode(this.StartNewRunAt(GameProgressEventType.Meditation));

            this.PickSubEvent(0);
            var reward = this.main.uiRootCtrl.uiRewardCardCtrl;
            // The reward cards take clicks once the view exists and its root canvas group is
            // interactable.
            Until(() => Get<UIRewardCardView>(reward, "view") != null && Get<UIRewardCardView>(reward, "view").rootCanvasGroup.interactable, "reward cards");
            var offered = Get<UICardItem[]>(Get<UIRewardCardView>(reward, "view"), "rewardCardItems");
            // Picks the third of the offered cards.
            var picked = offered[2].GetCard().data.name;
            StandInPointer.Click(offered[2].gameObject);
            Click(Get<UIButton>(Get<UIRewardCardView>(reward, "view"), "confirmBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Meditation_Create", record.subEvent);
            // All four offered cards are recorded as selectable, and only the picked one as
            // selected.
            Assert.Equal(4, record.selectableCards.Count);
            Assert.Equal(new[] { picked }, record.selectedCards);
            Assert.Equal(DeckWith(picked), saved.deck.ConvertAll(c => c.key));
        }

        [Fact]
        public void AMapNodeClickedThroughTheHostWhileAMeditationsDeckScreenIsOpenIsNotPlayed()
        {
            this.StartNewRunAt(GameProgressEventType.Meditation);
            // A PlayerInput script with one command per line. It clicks the first node, picks
            // Remove, clicks the first node again while the deck screen is open, then picks a
            // Strike and confirms.
            string input = Path.Combine(this.folder, "meditation.input");
            File.WriteAllText(input, "click firstItem\nwait 3\nclick Remove\nwait 2\nclick firstItem\nwait 1\n"
                + "click cardItemPool/Strike\nclick confirmBtn\nwait 8\n");

            new PlayerInput(input).Play();

            // The second node click must not reopen the sub-menu. The save shows one level and the
            // Remove sub-event.
            Assert.False(Get<bool>(this.main.uiRootCtrl.uiSelectGPECtrl, "isPlaying"));
            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal("Meditation_Remove", saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().subEvent);
        }

        [Fact]
        public void MeditationRefusesRemovalWhileTheHeroCarriesTheVowAndSwapsTheHandOfAPickedCard()
        {
            // Nothing ships a flag that blocks removal: the test's own vow, carried by the hero.
            var vow = ScriptableObject.CreateInstance<CharacterFlagData>();
            // The flag function's type is stored as the enum's name string.
            vow.functions.Add(new CharacterFlagFunction { _type = nameof(CharacterFlagType.DisableRemoveCardByMeditation) });
            var first = this.StartNewRunAt(GameProgressEventType.Meditation);
            // The vow is added with value 1 to the live hero after the run starts.
            this.play.charaCtrl.GetHero().usingCharaFlags.AddNewFlag(vow, 1);
            // A Slash with the Left hand color is added to the deck so the swap has a card to work
            // on.
            this.play.cardCtrl.AddCardsToDeck(new Card(Data("Slash"), new CardInfo("Slash") { attColor = CardAttackColor.Left }));
            ClickNode(first);
            var subMenu = this.main.uiRootCtrl.uiSelectGPECtrl;
            var deck = this.main.uiRootCtrl.uiDeckCtrl;

            // Option 1, Remove, is refused under the vow. After one step the sub-menu is still
            // playing and no deck screen has opened.
            this.PickSubEvent(1);
            StandIn.Step(Dt);
            Assert.True(Get<bool>(subMenu, "isPlaying"));
            Assert.False(Get<bool>(deck, "isPlaying"));
            // Option 2, Swap, opens the deck screen listing only the Slash.
            this.PickSubEvent(2);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            Assert.Equal(new[] { "Slash" }, Get<List<UICardItem>>(deck, "usingItems").ConvertAll(o => o.GetCard().data.name));
            StandInPointer.Click(Get<List<UICardItem>>(deck, "usingItems")[0].gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(DeckWith("Slash"), saved.deck.ConvertAll(c => c.key));
            // Saved deck index 8 is the added Slash, its color swapped from Left to Right.
            Assert.Equal(CardAttackColor.Right, saved.deck[8].attColor);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Meditation_Swap", record.subEvent);
            Assert.Equal(new[] { "Slash" }, record.swappedCards);
        }

        [Fact]
        public void AGameEventRefusesAnOptionThePlayerCannotPayAndCarriesOutTheOneTaken()
        {
            // The first stage's Shrine (its other event, the Armory, played): pray heals 10 hp, the offering costs 20 coins.
            var first = this.StartNewRunAt(GameProgressEventType.Event, 10);
            // Marking the Armory as played leaves the Shrine as the stage's event.
            this.play.arenaInfo.playedGameEvents.Add("Armory");
            this.Hero(50);
            ClickNode(first);

            // Option 1 costs 20 coins and the run has 10. The event stays open, and the option's
            // text is checked.
            this.Choose(1);
            var gameEvent = this.main.uiRootCtrl.uiSelectGEventCtrl;
            var options = Get<UISelectGameEventView>(gameEvent, "view").selections;
            Assert.Equal("Offer 20 coins: level up a card.", options[1].btn.text.text);
            Assert.True(Get<bool>(gameEvent, "isPlaying"));
            // Option 0 heals 10, so 50 becomes 60, and the coins stay at 10.
            this.Choose(0);
            this.MapWaitingForClick();

            Assert.Equal(60, this.play.charaCtrl.GetHero().hp);
            Assert.Contains("Shrine", this.play.arenaInfo.playedGameEvents);
            var saved = this.Saved();
            Assert.Equal(10, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(60, saved.hp);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Shrine", record.selectGameEventKey);
            // selectGameEventIdx records the option taken, 0.
            Assert.Equal(0, record.selectGameEventIdx);
        }

        [Fact]
        public void AGameEventOptionRunsItsStepsInOrderTakingTheCoinsAndAddingTheOfferedCard()
        {
            // The second stage's Merchant (its other event, the Healer, played) sells a Swing for 30 coins.
            ClickNode(this.StartRun(gp =>
            {
                // indexOfStage 1 is the second stage. SetCurrentEventsOfStage runs after the other
                // changes so the run's current events follow the new index.
                gp.indexOfStage = 1;
                gp.arenaKeepInfo.playedGameEvents.Add("Healer");
                gp.gameProgressEvents[1].GetFirstEvent().eventType = GameProgressEventType.Event;
                gp.arenaKeepInfo.coinAmount = 50;
                MainController.instance.gameProgressCtrl.SetCurrentEventsOfStage(gp);
            }));

            this.Choose(0);
            this.MapWaitingForClick();

            var saved = this.Saved();
            // 50 − 30 = 20 coins, and the Swing is appended. The record is on stage index 1.
            Assert.Equal(20, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(DeckWith("Swing"), saved.deck.ConvertAll(c => c.key));
            Assert.Equal("Merchant", saved.gameProgressEvents[1].GetLastSavedGameProgressEvent().selectGameEventKey);
        }

        [Fact]
        public void AGameEventOptionTakesTheEquipmentOfTheLeftHandForCoins()
        {
            // The third stage's Smith (its other event, the Pit Fighter, played) buys the left hand's Sword for 40 coins.
            var first = this.StartRun(gp =>
            {
                // indexOfStage 2 is the third stage, with its first node turned into an event.
                gp.indexOfStage = 2;
                gp.gameProgressEvents[2].GetFirstEvent().eventType = GameProgressEventType.Event;
                gp.arenaKeepInfo.playedGameEvents.Add("PitFighter");
                MainController.instance.gameProgressCtrl.SetCurrentEventsOfStage(gp);
            });
            var hero = this.Hero(50, "Sword");
            ClickNode(first);

            this.Choose(1);
            this.MapWaitingForClick();

            // The left hand is empty afterwards and the saved coins are 40.
            Assert.True(hero.GetEquipment(CardAttackColor.Left).IsEmptyHand());
            var saved = this.Saved();
            Assert.Equal(40, saved.arenaKeepInfo.coinAmount);
            Assert.Equal("Smith", saved.gameProgressEvents[2].GetLastSavedGameProgressEvent().selectGameEventKey);
        }

        [Fact]
        public void ALoopingEventOffersItsOptionsAgainUntilTheExitOption()
        {
            // Nothing ships a looping event: the test's own, the one event of its database.
            var fountain = ScriptableObject.CreateInstance<GameEventData>();
            fountain.name = "Fountain";
            // isLoop makes the event offer its options again after each choice, until an option
            // runs ExitLoop.
            fountain.isLoop = true;
            fountain.usingStage = GameEventUsingStage.All;
            fountain.selections = new[]
            {
                new GameEventSelectionData { desc = "Drink.", contentDatas = new[] { new GameEventContentData { _gameEvent = "Money", _function = "Add", value = 10 } } },
                new GameEventSelectionData { desc = "Leave.", contentDatas = new[] { new GameEventContentData { _gameEvent = "ExitLoop" } } },
            };
            var events = ScriptableObject.CreateInstance<GameEventDatabase>();
            // The database is given a datas list holding only the Fountain.
            Set(events, "datas", new List<GameEventData> { fountain });
            var first = this.StartNewRunAt(GameProgressEventType.Event);
            // The map's event database is replaced after the run starts and before the node is
            // clicked.
            this.main.uiRootCtrl.uiGameProgressCtrl.gameEventDB = events;
            ClickNode(first);

            // Drinks twice at +10 each, then leaves: 0 + 10 + 10 = 20 coins. The record keeps the
            // last option taken, index 1.
            this.Choose(0);
            this.Choose(0);
            this.Choose(1);
            this.MapWaitingForClick();

            Assert.Equal(20, this.play.arenaInfo.coinAmount);
            var record = this.Saved().gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Fountain", record.selectGameEventKey);
            Assert.Equal(1, record.selectGameEventIdx);
        }

        [Fact]
        public void AnEventThatRemovesACardOfATypeTheDeckLacksRemovesNoneAndTheRunGoesOn()
        {
            // An event whose only option removes a random Trap card. The test expects the starting
            // deck to have none.
            var burn = ScriptableObject.CreateInstance<GameEventData>();
            burn.name = "Burn";
            burn.usingStage = GameEventUsingStage.All;
            burn.selections = new[]
            {
                new GameEventSelectionData { desc = "Burn a trap.", contentDatas = new[] { new GameEventContentData { _gameEvent = "RemoveCard", _function = "RandomByCardType", cardTypes = new[] { CardType.Trap } } } },
            };
            var events = ScriptableObject.CreateInstance<GameEventDatabase>();
            Set(events, "datas", new List<GameEventData> { burn });
            var first = this.StartNewRunAt(GameProgressEventType.Event);
            this.main.uiRootCtrl.uiGameProgressCtrl.gameEventDB = events;
            int deckCount = this.play.cardCtrl.deckCardCount;
            ClickNode(first);

            this.Choose(0);
            this.MapWaitingForClick();

            // The deck size is unchanged, and the event is still recorded.
            Assert.Equal(deckCount, this.play.cardCtrl.deckCardCount);
            Assert.Equal("Burn", this.Saved().gameProgressEvents[0].GetLastSavedGameProgressEvent().selectGameEventKey);
        }

        [Fact]
        public void APlayedEventIsNotOfferedAgainAndAnEventNodeWithNoneLeftIsStillConsumed()
        {
            // The shipped first stage's events: the Armory, played, and the Shrine, whose first option heals 10 hp.
            var first = this.StartRun(gp =>
            {
                gp.arenaKeepInfo.playedGameEvents.Add("Armory");
                gp.gameProgressEvents[0].GetFirstEvent().eventType = GameProgressEventType.Event;
                // The first node and the node GetEvent(0, 0) returns are both events, so the
                // second finds the Shrine already played.
                gp.gameProgressEvents[0].GetEvent(0, 0).eventType = GameProgressEventType.Event;
            });
            this.Hero(40);
            ClickNode(first);
            this.Choose(0);
            var map = this.MapWaitingForClick();

            // Row 0's first node is the second event node.
            var played = map.rowItems[0].eventItems[0];
            ClickNode(played);
            map = this.MapWaitingForClick();

            // The map takes clicks again while the node just played still shows its done mark.
            Assert.True(played.gameObject.activeInHierarchy);
            Assert.Equal(1f, Get<CanvasGroup>(played, "doneCanvasGroup").alpha);
            // The node's main canvas group is mid-fade, between 0.01 and 0.99, while its done
            // group is fully shown.
            Assert.InRange(Get<CanvasGroup>(played, "canvasGroup").alpha, 0.01f, 0.99f);
            Assert.False(played.isSelectable);
            Assert.True(map.rowItems[0].eventItems[1].isSelectable);
            Assert.True(map.rowItems[1].eventItems[0].isSelectable);
            // Only the first event healed, so 40 + 10 = 50, and the played list holds both events
            // in order.
            Assert.Equal(50, this.play.charaCtrl.GetHero().hp);
            Assert.Equal(new[] { "Armory", "Shrine" }, this.play.arenaInfo.playedGameEvents);
            var saved = this.Saved();
            Assert.Equal(2, saved.levelOfStage);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            // The second visit consumed its node and raised the level to 2, yet it records an
            // empty key and an option index of −1; its eventIndex is 1.
            Assert.Equal(string.Empty, record.selectGameEventKey);
            Assert.Equal(-1, record.selectGameEventIdx);
            Assert.Equal(1, record.eventIndex);
        }

        [Fact]
        public void OnTheMapAHealPotionIsUsedFromTheItemPackAndTheEquipScreenSwapsTheHands()
        {
            this.StartRun();
            var hero = this.Hero(40, "Sword", null, "Potion");
            var playerInfo = Get<UIPlayerInfoView>(this.main.uiRootCtrl.uiPlayerInfoCtrl, "view");

            // The shipped Potion heals 15 hp.
            StandInPointer.Click(playerInfo.itemPackView.smallItems[0].smallCard.gameObject);
            // Uses the selected item: 40 + 15 = 55, and slot 0 is emptied.
            Click(playerInfo.useItemBtn.useBtn);
            Assert.Equal(55, hero.hp);
            Assert.Null(this.play.cardCtrl.itemPack[0].card);

            Click(playerInfo.equipBtn);
            var equip = this.main.uiRootCtrl.uiDeckEquipCtrl;
            Until(() => Get<bool>(equip, "isPlaying"), "equipment screen");
            // Clicking the left hand's card and then the right hand's card moves the Sword across.
            StandInPointer.Click(Get<UIEquipmentItem>(equip, "leftEquip").cardItem.gameObject);
            StandInPointer.Click(Get<UIEquipmentItem>(equip, "rightEquip").cardItem.gameObject);
            Click(Get<UIButton>(equip, "confirmBtn"));
            this.MapWaitingForClick();

            Assert.Null(hero.GetEquipment(CardAttackColor.Left).card);
            Assert.Equal("Sword", hero.GetEquipment(CardAttackColor.Right).card.data.name);
        }

        [Fact]
        public void TheOwnCardsButtonShowsTheDeckOverTheMapAndGivesTheMapBack()
        {
            this.StartRun();
            var playerInfo = Get<UIPlayerInfoView>(this.main.uiRootCtrl.uiPlayerInfoCtrl, "view");
            var deck = this.main.uiRootCtrl.uiDeckCtrl;

            Click(playerInfo.ownCardBtn);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            // The order shown can differ from the deck's order, so both sides are sorted before
            // comparing.
            var shown = Get<List<UICardItem>>(deck, "usingItems").ConvertAll(o => o.GetCard().data.name);
            shown.Sort();
            Assert.Equal(HeroDeck.OrderBy(name => name), shown);
            // While the deck screen is open the map takes no clicks, and its exit button gives the
            // map back with the deck unchanged.
            Assert.False(Get<UIGameProgressView>(this.main.uiRootCtrl.uiGameProgressCtrl, "view").canvasGroup.interactable);
            Click(Get<UIButton>(deck, "exitBtn"));
            this.MapWaitingForClick();

            Assert.Equal(8, this.play.cardCtrl.deckCardCount);
        }
    }
}
