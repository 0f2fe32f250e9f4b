using System;
using System.Collections.Generic;
using System.Reflection;
using Survivor.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// Run and stage-map jobs (J14-J22), each from a run started as the program starts it: the Main
    /// scene, "New Game" (or "Continue"), the difficulty confirm, then the GamePlay scene's state
    /// machine up to the stage map, where the test clicks nodes, menus and buttons. The run data is
    /// the test's own, in its plainest form; the store's view and the heal potion are the shipped ones.
    /// </summary>
    public class RunJobsTests : TestWorld
    {
        private const float Dt = 0.1f;

        private MainController main;
        private GamePlayController play;
        private StartCharacterSetting setting;
        private readonly CardData strike = Card("Strike", CardType.Action, CardRare.Basic);
        private readonly CardData sword = Card("Sword", CardType.Equipment, CardRare.Basic);
        private readonly CardData shield = Card("Shield", CardType.Equipment, CardRare.Basic);
        private readonly List<CardData> pool = new List<CardData>();
        private readonly List<GameEventData> gameEvents = new List<GameEventData>();
        private readonly List<CardData> items = new List<CardData>();
        private readonly List<CardData> startPack = new List<CardData>();
        private Action<StartCharacterSetting> heroSetup;
        private FightDatabase fights;
        private ArenaData arena;
        private CardDatabase cards;
        private ItemDatabase itemDB;
        private GameEventDatabase events;
        private AudioBGMDatabase music;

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

        private static void Click(UIButton button)
        {
            StandInPointer.Click(button.button.gameObject);
        }

        private string State()
        {
            var fsm = Get<object>(this.play, "fsm");
            return fsm.GetType().GetProperty("State").GetValue(fsm).ToString();
        }

        private static void Until(Func<bool> done, string what)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                StandIn.Step(Dt);
            }
            Assert.True(done(), "never reached: " + what);
        }

        /// <summary>An asset the scene holds; the scene's wake fills the references left unset.</summary>
        private static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            StandIn.SceneAsset(asset);
            return asset;
        }

        /// <summary>A card as its asset holds it, reached only through the databases and settings (so none of its references is filled).</summary>
        private static CardData Card(string name, CardType type, CardRare rare = CardRare.Normal, int price = 0)
        {
            var card = ScriptableObject.CreateInstance<CardData>();
            card.name = name;
            card.cardType = type;
            card.cardRare = rare;
            card.price = price;
            card.killCoinPrice = price;
            return card;
        }

        /// <summary>
        /// A view prefab as the scene file holds it: the view with count widgets in each named
        /// array (the scene filler leaves arrays empty); the scene's wake fills the rest.
        /// </summary>
        private static GameObject View(Type view, params (string field, Type widget, int count)[] arrays)
        {
            var root = StandIn.SceneObject(view.Name, view);
            foreach (var array in arrays)
            {
                var widgets = Array.CreateInstance(array.widget, array.count);
                for (int i = 0; i < array.count; i++)
                {
                    widgets.SetValue(StandIn.SceneObject(array.widget.Name + i, array.widget).GetComponent(array.widget), i);
                }
                Set(root.GetComponent(view), array.field, widgets);
            }
            return root;
        }

        /// <summary>The stage map's view with its grid: 3 rows of 5 nodes.</summary>
        private static GameObject MapView()
        {
            var root = StandIn.SceneObject(nameof(UIGameProgressView), typeof(UIGameProgressView));
            var rows = root.GetComponent<UIGameProgressView>().rowItems;
            for (int r = 0; r < 3; r++)
            {
                var row = StandIn.SceneObject("Row" + r, typeof(UIGameProgressRowItem)).GetComponent<UIGameProgressRowItem>();
                for (int c = 0; c < 5; c++)
                {
                    row.eventItems.Add(StandIn.SceneObject("Node" + r + c, typeof(UIGameProgressEventItem)).GetComponent<UIGameProgressEventItem>());
                }
                rows.Add(row);
            }
            return root;
        }

        /// <summary>
        /// The hero prefab and its start setting: 40 of 70 hp, the Strike card, Sword and Shield in
        /// hand, the start pack; heroSetup adds more.
        /// </summary>
        private GameObject HeroData()
        {
            var hero = StandIn.SceneObject("Hero", typeof(CharacterBase));
            Set(hero.GetComponent<CharacterBase>(), "characterTag", GameTags.Hero);
            this.setting = Asset<StartCharacterSetting>("Hero");
            this.setting.prefab = hero;
            this.setting.hp = 40;
            this.setting.cardsOfStartAct.Add(this.strike);
            this.setting.itemPack.AddRange(this.startPack);
            if (this.heroSetup != null)
            {
                this.heroSetup(this.setting);
            }
            this.setting.leftEquipment = this.sword;
            this.setting.rightEquipment = this.shield;
            return hero;
        }

        /// <summary>A fight and a boss fight for stage 0 and their music, the databases, and 1 hp of boss heal per unplayed event.</summary>
        private void GameData()
        {
            var fight = Asset<FightSetting>("Fight_0");
            fight.fightType = FightType.General;
            var boss = Asset<FightSetting>("Boss_0");
            boss.fightType = FightType.Boss;
            Set(this.fights = Asset<FightDatabase>("FightDatabase"), "datas", new List<FightSetting> { fight, boss });
            Set(this.arena = Asset<ArenaData>("ArenaData"), "healValuePerLastEvent", 1);
            Set(this.cards = Asset<CardDatabase>("CardDatabase"), "datas", this.pool);
            Set(this.events = Asset<GameEventDatabase>("GameEventDatabase"), "datas", this.gameEvents);
            Set(this.itemDB = Asset<ItemDatabase>("ItemDatabase"), "datas", this.items);
            Set(Asset<HotkeyDatabase>("HotkeyDatabase"), "datas", new List<Hotkey> { Hotkey.UIGamePlay_ItemPack_1, Hotkey.UIGamePlay_ItemPack_2 }.ConvertAll(key =>
            {
                var data = ScriptableObject.CreateInstance<HotkeyData>();
                data.name = key.ToString();
                return data;
            }));
            Set(this.music = Asset<AudioBGMDatabase>("AudioBGMDatabase"), "datas", new List<AudioBGMData>
            {
                Asset<AudioBGMData>(nameof(GameBGM.FirstArenaFight01)), Asset<AudioBGMData>(nameof(GameBGM.FirstArenaFight02)),
                Asset<AudioBGMData>(nameof(GameBGM.FirstArenaBossFight)),
            });
        }

        /// <summary>The view prefabs of the UI root's controllers, by field, with the widgets the jobs click (the store's is the shipped one).</summary>
        private static (string, GameObject)[] Views()
        {
            return new (string, GameObject)[]
            {
                ("uiGameProgressCtrl", MapView()),
                ("uiSelectGPECtrl", View(typeof(UISelectGPEView), ("selectEvents", typeof(UISelectGPEItem), 3))),
                ("uiRewardCardCtrl", View(typeof(UIRewardCardView), ("rewardCardItems", typeof(UICardItem), 4))),
                ("uiSelectGEventCtrl", View(typeof(UISelectGameEventView), ("selections", typeof(UISelectGameEventItem), 3))),
                ("uiNotificationCtrl", View(typeof(UINotificationView), ("buttons", typeof(UIButton), 2))),
            };
        }

        /// <summary>
        /// What a scene file sets beside the views: the view prefabs, the stage list, the hero's hp
        /// digits and the music channels.
        /// </summary>
        private void FitMainScene((string, GameObject)[] views, GameObject hero, GameObject stage)
        {
            foreach (var (controller, view) in views)
            {
                if (controller == "uiNotificationCtrl")
                {
                    Get<DrabeVan.ObjectPool>(this.main.uiRootCtrl.uiNotificationCtrl, "viewPool").prefab = view;
                    continue;
                }
                Set(Get<Component>(this.main.uiRootCtrl, controller), "viewPrefab", view);
            }
            Set(this.main.stageCtrl, "stageSetings", new[] { new GameStageSettingGroup { stagePrefab = stage } });
            var ui = hero.GetComponent<CharacterBase>().ui;
            foreach (var number in new[] { ui.hpNum, ui.defNum, ui.attNum, ui.attCnt })
            {
                Set(number, "views", new[] { new GameObject("Digit").AddComponent<SpriteRenderer>() });
            }
            Set(Get<AudioBGMPlayer>(this.main.audioCtrl, "bgmPlayer"), "channels", new List<AudioSource>
            {
                new GameObject("Channel0").AddComponent<AudioSource>(), new GameObject("Channel1").AddComponent<AudioSource>(),
            });
        }

        /// <summary>This test's run data in place of the shipped, linked as the scene has just been built.</summary>
        private void UseTestData(string scene)
        {
            if (scene == GameScenes.Main)
            {
                MainController.instance.cardDB = this.cards;
                MainController.instance.itemDB = this.itemDB;
                Set(MainController.instance.audioCtrl, "bgmDB", this.music);
                // The test's game events when it has any, else the shipped ones.
                if (this.gameEvents.Count > 0)
                {
                    MainController.instance.uiRootCtrl.uiGameProgressCtrl.gameEventDB = this.events;
                }
                return;
            }
            var game = GameObject.Find("GamePlayController").GetComponent<GamePlayController>();
            Set(game, "startGameCharaSetting", this.setting);
            Set(game.fightCtrl, "fightDB", this.fights);
            Set(game.cardCtrl, "cardDB", this.cards);
            game.cardCtrl.itemDB = this.itemDB;
            Set(game.itemCtrl, "itemDB", this.itemDB);
            game.arenaInfo.arenaData = this.arena;
        }

        /// <summary>
        /// The program up to the stage map waiting for a click: the Main scene with this test's
        /// data, the menu's first button (New Game or Continue), the difficulty confirm for a new
        /// run, then the GamePlay scene. beforeRun changes the run's progress before the click.
        /// </summary>
        private UIGameProgressEventItem StartRun(Action<GameProgress> beforeRun = null)
        {
            Scenes.Install();
            StandIn.SceneBuilder = (scene, mode) =>
            {
                Scenes.Build(scene, mode);
                this.UseTestData(scene);
            };
            var stage = StandIn.SceneObject("Stage", typeof(StageBase));
            var hero = this.HeroData();
            this.GameData();
            var views = Views();
            SceneManager.LoadScene(GameScenes.Main);
            Until(Scenes.AtMainMenu, "main menu");
            this.main = MainController.instance;
            // A player who has seen the tutorials.
            this.main.tutorialCtrl.CompleteAllTutes();
            this.FitMainScene(views, hero, stage);
            if (beforeRun != null)
            {
                beforeRun(this.main.gameProgressCtrl.currentGameProgress);
            }

            var menu = Get<UIMainMenuView>(this.main.uiRootCtrl.uiMainMenuCtrl, "view");
            Click(Get<List<UIButton>>(menu, "usingBtns")[0]);
            if (this.main.gameProgressCtrl.currentGameProgress.status == GameProgressStatus.New)
            {
                var difficulty = this.main.uiRootCtrl.uiDifficultyCtrl;
                Until(() => Get<bool>(difficulty, "isPlaying"), "difficulty");
                Click(Get<UIDifficultyView>(difficulty, "view").confirmBtn);
            }

            Until(() => GameObject.Find("GamePlayController") != null, "GamePlay scene");
            this.play = GameObject.Find("GamePlayController").GetComponent<GamePlayController>();
            return this.MapWaitingForClick().firstItem;
        }

        private UIGameProgressEventItem StartNewRunAt(GameProgressEventType firstEvent, int coins = 0)
        {
            return this.StartRun(gp =>
            {
                gp.gameProgressEvents[0].GetFirstEvent().eventType = firstEvent;
                gp.arenaKeepInfo.coinAmount = coins;
            });
        }

        /// <summary>Clicks the sub-menu option (rest, meditation or store) once the menu takes clicks.</summary>
        private void PickSubEvent(int index)
        {
            var subMenu = this.main.uiRootCtrl.uiSelectGPECtrl;
            Until(() => Get<bool>(subMenu, "isPlaying"), "sub-menu");
            Click(Get<UIButton>(Get<UISelectGPEView>(subMenu, "view").selectEvents[index], "uiBtn"));
        }

        private UIStoreView StoreWaitingForClick()
        {
            var store = this.main.uiRootCtrl.uiStorCtrl;
            Until(() => Get<bool>(store, "isPlaying"), "store");
            return Get<UIStoreView>(store, "view");
        }

        /// <summary>Answers the open notification: its first button declines, the second confirms.</summary>
        private void Answer(bool isConfirm)
        {
            UINotificationView open = null;
            Until(() =>
            {
                foreach (var go in Get<DrabeVan.ObjectPool>(this.main.uiRootCtrl.uiNotificationCtrl, "viewPool"))
                {
                    open = go.activeSelf && go.GetComponent<UINotificationView>().isPlaying ? go.GetComponent<UINotificationView>() : open;
                }
                return open != null;
            }, "notification");
            Click(Get<UIButton[]>(open, "buttons")[isConfirm ? 1 : 0]);
            StandIn.Step(Dt);
        }

        private static GameEventData GameEvent(string name, bool isLoop, params GameEventContentData[] options)
        {
            var data = ScriptableObject.CreateInstance<GameEventData>();
            data.name = name;
            data.isLoop = isLoop;
            data.usingStage = GameEventUsingStage.All;
            data.selections = Array.ConvertAll(options, o => new GameEventSelectionData { desc = o._gameEvent + " <V>", contentDatas = new[] { o } });
            return data;
        }

        private static GameEventContentData Step(string content, string function = "", float value = 0)
        {
            return new GameEventContentData { _gameEvent = content, _function = function, value = value };
        }

        /// <summary>Clicks an option of the open game event once it takes clicks.</summary>
        private void Choose(int option)
        {
            var gameEvent = this.main.uiRootCtrl.uiSelectGEventCtrl;
            Until(() => Get<bool>(gameEvent, "isPlaying"), "game event");
            Click(Get<UISelectGameEventView>(gameEvent, "view").selections[option].btn);
            StandIn.Step(Dt);
        }

        private static void Buy(UIStoreView store, CardData card)
        {
            foreach (var item in Get<UIStoreSellItem[]>(store, "sellCardItems"))
            {
                if (item.cardItem.GetCard() != null && item.cardItem.GetCard().data == card)
                {
                    Click(item.buyBtn.btn);
                    return;
                }
            }
            Assert.Fail("not on sale: " + card.name);
        }

        /// <summary>The map view once it takes clicks again (its canvas group turns interactable).</summary>
        private UIGameProgressView MapWaitingForClick()
        {
            var map = this.main.uiRootCtrl.uiGameProgressCtrl;
            Until(() => Get<UIGameProgressView>(map, "view") != null && Get<UIGameProgressView>(map, "view").canvasGroup.interactable, "map");
            return Get<UIGameProgressView>(map, "view");
        }

        /// <summary>Clicks a map node; the map loop takes it in the next frame.</summary>
        private static void ClickNode(UIGameProgressEventItem item)
        {
            Click(Get<UIButton>(item, "uiBtn"));
            StandIn.Step(Dt);
        }

        private GameProgress Saved()
        {
            return this.main.saveGameCtrl.LoadGameProgress();
        }

        [Fact]
        public void PickingTheFirstFightNodeSavesItsFightAndStartsTheFight()
        {
            var first = this.StartRun();
            Assert.Equal("SelectGameProgressEvent", this.State());
            Assert.Equal(GameProgressEventType.Fight, first.gpe.eventType);

            ClickNode(first);
            Until(() => this.State() != "SelectGameProgressEvent", "a state after the map");

            Assert.Equal("StartFight", this.State());
            Assert.Equal("Fight_0", this.Saved().gameProgressEvents[0].GetFirstEvent().fightKey);
            Assert.Equal("Fight_0", this.play.fightCtrl.currentFightSetting.fightSettingKey);
        }

        [Fact]
        public void TheMapBlocksTheGridUntilTheFirstEventIsDoneThenOffersTheFirstNodeOfEachRowAndKeepsTheBossLocked()
        {
            var first = this.StartNewRunAt(GameProgressEventType.Rest);
            var map = this.MapWaitingForClick();
            Assert.All(map.rowItems, row => Assert.All(row.eventItems, node => Assert.False(node.isSelectable)));
            Assert.False(map.bossItem.isSelectable);

            ClickNode(map.bossItem);
            ClickNode(map.rowItems[0].eventItems[0]);
            StandIn.Frames(10, Dt);
            Assert.False(Get<bool>(this.main.uiRootCtrl.uiSelectGPECtrl, "isPlaying"));
            Assert.Null(Get<GameProgressEvent>(this.main.uiRootCtrl.uiGameProgressCtrl, "selectedGPE"));

            ClickNode(first);
            this.PickSubEvent(0);
            map = this.MapWaitingForClick();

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
                stage.GetEvent(0, 3).eventType = GameProgressEventType.Fight;
                for (int i = 0; i < stage.requiredCntToChallengeBoss; i++)
                {
                    stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(i, GameProgressEventType.Fight, default, i, 3, 0, 0, 0, 0) { hp = 40 });
                }
                gp.levelOfStage = stage.requiredCntToChallengeBoss;
            });
            var map = this.MapWaitingForClick();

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
            this.StartRun(gp => gp.gameProgressEvents[0].requiredCntToChallengeBoss = 0);
            var map = this.MapWaitingForClick();
            Assert.True(map.bossItem.isSelectable);

            ClickNode(map.bossItem);
            Until(() => this.State() != "SelectGameProgressEvent", "a state after the map");

            Assert.Equal("StartFight", this.State());
            Assert.Equal(40 + 16, this.play.charaCtrl.GetHero().hp);
            Assert.Equal("Boss_0", this.play.fightCtrl.currentFightSetting.fightSettingKey);
            Assert.Equal("Boss_0", this.Saved().gameProgressEvents[0].GetBossEvent().fightKey);
        }

        [Fact]
        public void KillCoinsLeftFromTheLastRunOpenTheLaunchStoreWhereTheyBuyACardAndAnItemPackSlot()
        {
            this.WriteFile("Save/statistic.sav", "{\"lastKillCoinCnt\": 6}");
            var slash = Card("Slash", CardType.Action, CardRare.Normal, 3);
            this.pool.Add(slash);
            var first = this.StartRun();
            Assert.Equal(GameProgressEventType.LaunchStore, first.gpe.eventType);
            Assert.Equal(6, this.play.arenaInfo.killCoin);
            Assert.Equal(1, this.play.cardCtrl.itemPackLimit);

            ClickNode(first);
            var store = this.StoreWaitingForClick();
            Buy(store, slash);
            Click(store.itemPackView.smallItems[1].unlockBtn.btn);
            Click(Get<UIButton>(store, "exitBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal(0, saved.arenaKeepInfo.killCoin);
            Assert.Equal(2, saved.itemPackLimit);
            Assert.Equal(2, this.main.saveGameCtrl.LoadUnlockedInfo().itemPackLimit);
            Assert.Equal(new[] { "Strike", "Slash" }, saved.deck.ConvertAll(c => c.key));
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("LaunchStore", record.gameEvent);
            Assert.Equal(new[] { "Slash" }, record.selectedCards);
        }

        [Fact]
        public void AStoreNodeSellsACardForCoinsAndIsConsumed()
        {
            var slash = Card("Slash", CardType.Action, CardRare.Normal, 50);
            this.pool.Add(slash);
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 80));

            this.PickSubEvent(0);
            var store = this.StoreWaitingForClick();
            Buy(store, slash);
            Click(Get<UIButton>(store, "exitBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal(30, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(new[] { "Strike", "Slash" }, saved.deck.ConvertAll(c => c.key));
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Store_Card", record.subEvent);
            Assert.Equal(new[] { "Slash" }, record.selectedCards);
        }

        [Fact]
        public void TheStoreRefusesACardThePlayerCannotPayAndAsksBeforeLeavingWithNothingBought()
        {
            var slash = Card("Slash", CardType.Action, CardRare.Normal, 50);
            this.pool.Add(slash);
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 30));
            this.PickSubEvent(0);
            var store = this.StoreWaitingForClick();

            Buy(store, slash);
            Assert.Equal(30, this.play.arenaInfo.coinAmount);
            Assert.Equal(1, this.play.cardCtrl.deckCardCount);
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(false);
            Assert.True(Get<bool>(this.main.uiRootCtrl.uiStorCtrl, "isPlaying"));
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(true);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal(30, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(new[] { "Strike" }, saved.deck.ConvertAll(c => c.key));
            Assert.Empty(saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().selectedCards);
        }

        [Fact]
        public void TheCardStoreRemovesADeckCardForItsPriceOncePerVisit()
        {
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 200));
            this.PickSubEvent(0);
            var store = this.StoreWaitingForClick();
            var deck = this.main.uiRootCtrl.uiDeckCtrl;
            var remove = Get<UIStoreFunBtn[]>(store, "functionBtns")[0].btn;

            Click(remove);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            StandInPointer.Click(Get<List<UICardItem>>(deck, "usingItems")[0].gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            Until(() => Get<CanvasGroup>(store, "rootCanvasGroup").interactable, "store again");
            Assert.Equal(0, this.play.cardCtrl.deckCardCount);
            Assert.Equal(50, this.play.arenaInfo.coinAmount);
            Click(remove);
            StandIn.Step(Dt);
            Assert.False(Get<bool>(deck, "isPlaying"));
            Click(Get<UIButton>(store, "exitBtn"));
            this.Answer(true);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Empty(saved.deck);
            Assert.Equal(50, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(1, saved.arenaKeepInfo.removeCardCntAtStore);
            Assert.Equal(new[] { "Strike" }, saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().removedCards);
        }

        [Fact]
        public void TheItemStoreSellsEquipmentThatThePlayerPutsInAHandInPlaceOfTheOldOne()
        {
            var axe = Card("Axe", CardType.Equipment, CardRare.Normal, 40);
            this.items.Add(axe);
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 50));
            this.PickSubEvent(1);
            var store = this.StoreWaitingForClick();

            Buy(store, axe);
            var equip = this.main.uiRootCtrl.uiDeckEquipCtrl;
            Until(() => Get<bool>(equip, "isPlaying"), "equipment screen");
            StandInPointer.Click(Get<UICardItem[]>(equip, "newCardItems")[0].gameObject);
            StandInPointer.Click(Get<UIEquipmentItem>(equip, "leftEquip").gameObject);
            Click(Get<UIButton>(equip, "confirmBtn"));
            this.StoreWaitingForClick();
            Click(Get<UIButton>(store, "exitBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(10, saved.arenaKeepInfo.coinAmount);
            Assert.Equal(new[] { "Axe", "Shield" }, saved.equipments.ConvertAll(c => c == null ? null : c.key));
            Assert.Equal("Store_Equip", saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().subEvent);
        }

        [Fact]
        public void TheItemStoreUpgradesAHandForItsPriceAndRefusesTheDearerSecondUpgrade()
        {
            ClickNode(this.StartNewRunAt(GameProgressEventType.Store, 120));
            this.PickSubEvent(1);
            var store = this.StoreWaitingForClick();
            var deck = this.main.uiRootCtrl.uiDeckCtrl;
            var upgrade = Get<UIStoreFunBtn[]>(store, "functionBtns")[0].btn;
            var levelup = this.main.uiRootCtrl.uiLvupCardCtrl;

            Click(upgrade);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            var sword = Get<List<UICardItem>>(deck, "usingItems").Find(o => o.GetCard().data == this.sword);
            StandInPointer.Click(sword.gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            Until(() => Get<bool>(levelup, "isPlaying"), "upgrade preview");
            Click(Get<UILevelupCardView>(levelup, "view").confirmBtn);
            Until(() => Get<CanvasGroup>(store, "rootCanvasGroup").interactable, "store again");
            Assert.Equal(70, this.play.arenaInfo.coinAmount);

            Click(upgrade);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            sword = Get<List<UICardItem>>(deck, "usingItems").Find(o => o.GetCard().data == this.sword);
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
            Assert.Equal(1, saved.equipments[0].upgradeValue);
            Assert.Equal(1, saved.arenaKeepInfo.upgradeEquipementCntAtStore);
            Assert.Equal(new[] { "Sword" }, saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().upgradeEquipments);
        }

        [Fact]
        public void ARestHealsByTheArenaRestValueAndTheContinuedRunResumesWithTheSavedHeroDeckAndMap()
        {
            this.pool.Add(this.strike);
            this.items.AddRange(new[] { this.sword, this.shield });
            ClickNode(this.StartNewRunAt(GameProgressEventType.Rest, 30));
            this.PickSubEvent(0);
            this.MapWaitingForClick();

            StandIn.Reset();
            var first = this.StartRun();

            Assert.Equal(new[] { this.strike }, this.play.cardCtrl.GetDeckCards().ConvertAll(c => c.data));
            var hero = this.play.charaCtrl.GetHero();
            Assert.Same(this.sword, hero.GetEquipment(CardAttackColor.Left).card.data);
            Assert.Same(this.shield, hero.GetEquipment(CardAttackColor.Right).card.data);
            Assert.Equal(60, hero.hp);
            Assert.Equal(30, this.play.arenaInfo.coinAmount);
            Assert.False(first.isSelectable);
            Assert.True(this.MapWaitingForClick().rowItems[0].eventItems[0].isSelectable);
        }

        [Fact]
        public void ARestWorkoutLeftWithoutAPickGoesBackToTheMenuAndAConfirmedOneLevelsUpTheCard()
        {
            this.strike.levelupCard = Card("Strike+", CardType.Action, CardRare.Basic);
            this.strike.levelupCard.isLevelupCard = true;
            ClickNode(this.StartNewRunAt(GameProgressEventType.Rest));
            var deck = this.main.uiRootCtrl.uiDeckCtrl;

            this.PickSubEvent(1);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            Click(Get<UIButton>(deck, "exitBtn"));
            this.PickSubEvent(1);
            Assert.Equal(0, this.Saved().levelOfStage);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            StandInPointer.Click(Get<List<UICardItem>>(deck, "usingItems")[0].gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            var levelup = this.main.uiRootCtrl.uiLvupCardCtrl;
            Until(() => Get<bool>(levelup, "isPlaying"), "level-up screen");
            Click(Get<UILevelupCardView>(levelup, "view").confirmBtn);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            Assert.Equal(new[] { "Strike+" }, saved.deck.ConvertAll(c => c.key));
            Assert.Equal("Rest_Workout", saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().subEvent);
            Assert.Equal(40, saved.hp);
        }

        [Fact]
        public void MeditationCreateOffersFourCardsAndThePickedOneJoinsTheDeck()
        {
            foreach (var name in new[] { "Slash", "Bash", "Jab", "Kick" })
            {
                this.pool.Add(Card(name, CardType.Action));
            }
            ClickNode(this.StartNewRunAt(GameProgressEventType.Meditation));

            this.PickSubEvent(0);
            var reward = this.main.uiRootCtrl.uiRewardCardCtrl;
            Until(() => Get<UIRewardCardView>(reward, "view") != null && Get<UIRewardCardView>(reward, "view").rootCanvasGroup.interactable, "reward cards");
            var offered = Get<UICardItem[]>(Get<UIRewardCardView>(reward, "view"), "rewardCardItems");
            var picked = offered[2].GetCard().data.name;
            StandInPointer.Click(offered[2].gameObject);
            Click(Get<UIButton>(Get<UIRewardCardView>(reward, "view"), "confirmBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(1, saved.levelOfStage);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Meditation_Create", record.subEvent);
            Assert.Equal(4, record.selectableCards.Count);
            Assert.Equal(new[] { picked }, record.selectedCards);
            Assert.Equal(new[] { "Strike", picked }, saved.deck.ConvertAll(c => c.key));
        }

        [Fact]
        public void MeditationRefusesRemovalWhileTheHeroCarriesTheVowAndSwapsTheHandOfAPickedCard()
        {
            var jab = Card("Jab", CardType.Action);
            var vow = ScriptableObject.CreateInstance<CharacterFlagData>();
            vow.functions.Add(new CharacterFlagFunction { _type = nameof(CharacterFlagType.DisableRemoveCardByMeditation) });
            var trinket = Card("Vow", CardType.Trinket);
            trinket.addCharaFlagsToSrcChara.Add(new AddableCharacterFlagData(vow, 1));
            this.heroSetup = hero =>
            {
                hero.cardsOfStartLeft.Add(jab);
                hero.trinketCardDatas[0] = trinket;
            };
            ClickNode(this.StartNewRunAt(GameProgressEventType.Meditation));
            var subMenu = this.main.uiRootCtrl.uiSelectGPECtrl;
            var deck = this.main.uiRootCtrl.uiDeckCtrl;

            this.PickSubEvent(1);
            StandIn.Step(Dt);
            Assert.True(Get<bool>(subMenu, "isPlaying"));
            Assert.False(Get<bool>(deck, "isPlaying"));
            this.PickSubEvent(2);
            Until(() => Get<bool>(deck, "isPlaying"), "deck screen");
            Assert.Equal(new[] { jab }, Get<List<UICardItem>>(deck, "usingItems").ConvertAll(o => o.GetCard().data));
            StandInPointer.Click(Get<List<UICardItem>>(deck, "usingItems")[0].gameObject);
            Click(Get<UIButton>(deck, "confirmBtn"));
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(new[] { "Strike", "Jab" }, saved.deck.ConvertAll(c => c.key));
            Assert.Equal(CardAttackColor.Right, saved.deck[1].attColor);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Meditation_Swap", record.subEvent);
            Assert.Equal(new[] { "Jab" }, record.swappedCards);
        }

        [Fact]
        public void AGameEventRefusesAnOptionThePlayerCannotPayAndCarriesOutTheOneTaken()
        {
            this.gameEvents.Add(GameEvent("Gamble", false, Step("Money", "Sub", 100), Step("Money", "Add", 25)));
            ClickNode(this.StartNewRunAt(GameProgressEventType.Event, 30));

            this.Choose(0);
            var gameEvent = this.main.uiRootCtrl.uiSelectGEventCtrl;
            var options = Get<UISelectGameEventView>(gameEvent, "view").selections;
            Assert.Equal("Money 100", options[0].btn.text.text);
            Assert.False(options[2].gameObject.activeSelf);
            Assert.True(Get<bool>(gameEvent, "isPlaying"));
            this.Choose(1);
            this.MapWaitingForClick();

            Assert.Equal(55, this.play.arenaInfo.coinAmount);
            Assert.Contains("Gamble", this.play.arenaInfo.playedGameEvents);
            var saved = this.Saved();
            Assert.Equal(55, saved.arenaKeepInfo.coinAmount);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal("Gamble", record.selectGameEventKey);
            Assert.Equal(1, record.selectGameEventIdx);
            Assert.Equal(25, record.deltaCoin);
        }

        [Fact]
        public void AGameEventOptionRunsItsStepsInOrderHurtingTheHeroAndAddingTheOfferedCardTwice()
        {
            var slash = Card("Slash", CardType.Action);
            var shrine = GameEvent("Shrine", false, Step("Hp", "Sub", 5));
            var addTwo = Step("AddCard", "Add");
            addTwo.cardDataRef = new AddableCardData(slash, 2);
            shrine.selections[0].contentDatas = new[] { shrine.selections[0].contentDatas[0], addTwo };
            this.gameEvents.Add(shrine);
            ClickNode(this.StartNewRunAt(GameProgressEventType.Event));

            this.Choose(0);
            this.MapWaitingForClick();

            var saved = this.Saved();
            Assert.Equal(35, saved.hp);
            Assert.Equal(new[] { "Strike", "Slash", "Slash" }, saved.deck.ConvertAll(c => c.key));
            Assert.Equal("Shrine", saved.gameProgressEvents[0].GetLastSavedGameProgressEvent().selectGameEventKey);
        }

        [Fact]
        public void ALoopingEventOffersItsOptionsAgainUntilTheExitOption()
        {
            this.gameEvents.Add(GameEvent("Fountain", true, Step("Money", "Add", 10), Step("ExitLoop")));
            ClickNode(this.StartNewRunAt(GameProgressEventType.Event));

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
        public void APlayedEventIsNotOfferedAgainAndAnEventNodeWithNoneLeftIsStillConsumed()
        {
            // The shipped first stage's one event, the Shrine; its first option heals 10 hp.
            var first = this.StartRun(gp =>
            {
                gp.gameProgressEvents[0].GetFirstEvent().eventType = GameProgressEventType.Event;
                gp.gameProgressEvents[0].GetEvent(0, 0).eventType = GameProgressEventType.Event;
            });
            ClickNode(first);
            this.Choose(0);
            var map = this.MapWaitingForClick();

            var played = map.rowItems[0].eventItems[0];
            ClickNode(played);
            map = this.MapWaitingForClick();

            // The map takes clicks again while the node just played still shows its done mark.
            Assert.True(played.gameObject.activeInHierarchy);
            Assert.Equal(1f, Get<CanvasGroup>(played, "doneCanvasGroup").alpha);
            Assert.InRange(Get<CanvasGroup>(played, "canvasGroup").alpha, 0.01f, 0.99f);
            Assert.False(played.isSelectable);
            Assert.True(map.rowItems[0].eventItems[1].isSelectable);
            Assert.True(map.rowItems[1].eventItems[0].isSelectable);
            Assert.Equal(50, this.play.charaCtrl.GetHero().hp);
            Assert.Equal(new[] { "Shrine" }, this.play.arenaInfo.playedGameEvents);
            var saved = this.Saved();
            Assert.Equal(2, saved.levelOfStage);
            var record = saved.gameProgressEvents[0].GetLastSavedGameProgressEvent();
            Assert.Equal(string.Empty, record.selectGameEventKey);
            Assert.Equal(-1, record.selectGameEventIdx);
            Assert.Equal(1, record.eventIndex);
        }

        [Fact]
        public void OnTheMapAHealPotionIsUsedFromTheItemPackAndTheEquipScreenSwapsTheHands()
        {
            var potion = (CardData)DataLoader.Asset(typeof(CardData), "Potion");
            this.startPack.Add(potion);
            this.StartRun();
            var playerInfo = Get<UIPlayerInfoView>(this.main.uiRootCtrl.uiPlayerInfoCtrl, "view");
            var hero = this.play.charaCtrl.GetHero();
            Assert.Same(potion, this.play.cardCtrl.itemPack[0].card.data);

            StandInPointer.Click(playerInfo.itemPackView.smallItems[0].smallCard.gameObject);
            Click(playerInfo.useItemBtn.useBtn);
            Assert.Equal(55, hero.hp);
            Assert.Null(this.play.cardCtrl.itemPack[0].card);

            Click(playerInfo.equipBtn);
            var equip = this.main.uiRootCtrl.uiDeckEquipCtrl;
            Until(() => Get<bool>(equip, "isPlaying"), "equipment screen");
            StandInPointer.Click(Get<UIEquipmentItem>(equip, "leftEquip").cardItem.gameObject);
            StandInPointer.Click(Get<UIEquipmentItem>(equip, "rightEquip").cardItem.gameObject);
            Click(Get<UIButton>(equip, "confirmBtn"));
            this.MapWaitingForClick();

            Assert.Equal("Shield", hero.GetEquipment(CardAttackColor.Left).card.data.name);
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
            Assert.Equal(new[] { this.strike }, Get<List<UICardItem>>(deck, "usingItems").ConvertAll(o => o.GetCard().data));
            Assert.False(Get<UIGameProgressView>(this.main.uiRootCtrl.uiGameProgressCtrl, "view").canvasGroup.interactable);
            Click(Get<UIButton>(deck, "exitBtn"));
            this.MapWaitingForClick();

            Assert.Equal(1, this.play.cardCtrl.deckCardCount);
        }
    }
}
