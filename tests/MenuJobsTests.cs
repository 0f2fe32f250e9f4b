/*
 * Drives the main menu end to end. StartMenu loads the Main scene through a scene hook that builds
 * only Main and records every load. Each test then clicks the menu's buttons, advances frames at
 * 30 per second, and checks the save folder, the recorded loads, the views and what the game
 * writes to the console. Private view fields are read by reflection through Get, so a renamed
 * field fails at run time with MissingFieldException. Saves and localization tables a test needs
 * are written into its folder before StartMenu, and dialogs are answered through Answer.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DrabeVan;
using Survivor.Host;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    /// <summary>
    /// The main menu's jobs, driven as the player does: the Main scene as the host
    /// builds it, clicks on the menu's buttons, frames at 30 per second.
    /// </summary>
    public class MenuJobsTests : TestWorld
    {
        private MainController main;
        /// <summary>
        /// Each load is recorded as "scene mode", such as "Main Single"; tests compare the whole
        /// list to count reloads and additive loads.
        /// </summary>
        private readonly List<string> sceneLoads = new List<string>();

        /// <summary>Starts the Main scene as the host does; other scenes are only recorded.</summary>
        private void StartMenu()
        {
            Scenes.Install();
            // A test that writes its own Localization folder plays the game from its own folder.
            if (Directory.Exists(Path.Combine(this.folder, "Localization")))
            {
                Directory.SetCurrentDirectory(this.folder);
            }
            StandIn.SceneBuilder = (scene, mode) =>
            {
                this.sceneLoads.Add(scene + " " + mode);
                // Only Main is built; any other scene, such as GamePlay, is recorded but left
                // unbuilt, so a test ends where the menu hands over.
                if (scene == GameScenes.Main)
                {
                    Scenes.Build(scene, mode);
                }
            };
            SceneManager.LoadScene(GameScenes.Main);
            // 2 seconds is 60 frames, which gives the menu time to come up before the check.
            Wait(2f);
            Assert.True(Scenes.AtMainMenu());
            // Read only after the load, since each load of Main brings its own MainController.
            this.main = MainController.instance;
        }

        private static void Wait(float seconds)
        {
            // Seconds round up to whole frames of 1/30 s, so 1.5 s runs 45 frames and 2 s runs 60.
            StandIn.Frames((int)System.Math.Ceiling(seconds * 30f), 1f / 30f);
        }

        private string Save(string file)
        {
            return Path.Combine(this.folder, "Save", file);
        }

        private static T Get<T>(object target, string field)
        {
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared on a base class.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return (T)info.GetValue(target);
                }
            }
            // Reached only when no class in the chain declares the field.
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        private UIMainMenuView MenuView()
        {
            return Get<UIMainMenuView>(this.main.uiRootCtrl.uiMainMenuCtrl, "view");
        }

        private List<string> MenuTitles()
        {
            return Get<List<UIButton>>(this.MenuView(), "usingBtns").ConvertAll(b => b.text.text);
        }

        private static void Click(UIButton button)
        {
            StandInPointer.Click(button.button.gameObject);
        }

        private void ClickMenu(string title)
        {
            // A title that is not on the menu makes Find return null, and Click then fails on the
            // null button.
            Click(Get<List<UIButton>>(this.MenuView(), "usingBtns").Find(b => b.text.text == title));
        }

        /// <summary>
        /// A backdrop that closes a screen: a GameObject field, which the host's scene fills with a blank
        /// prefab rather than a live child, so the click the screen wired on it is called.
        /// </summary>
        private static void ClickPanel(GameObject panel)
        {
            // Calls the wired handler directly with a fresh PointerEventData for the current
            // EventSystem, so no raycast is involved.
            panel.GetComponent<EventTriggerListener>().onPointerClick(panel, new PointerEventData(EventSystem.current));
        }

        private UISelectorView Selector()
        {
            return Get<UISelectorView>(this.main.uiRootCtrl.uiSelectorCtrl, "view");
        }

        private void Pick(int index)
        {
            Click(Get<List<UISelectorItem>>(this.Selector(), "usingItems")[index].uiBtn);
            Wait(0.6f);
        }

        /// <summary>What the game logs (Application.OpenURL logs the address it opens) while the action runs.</summary>
        private static string LogOf(System.Action action)
        {
            var log = new StringWriter();
            var stdout = System.Console.Out;
            // Console.Out is swapped for the action's duration and put back in finally, so a
            // failing assertion inside still restores the real output.
            System.Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(stdout);
            }
            return log.ToString();
        }

        /// <summary>Answers the open dialog on top.</summary>
        private void Answer(bool isConfirm)
        {
            var pool = Get<ObjectPool>(this.main.uiRootCtrl.uiNotificationCtrl, "viewPool");
            // The topmost dialog is the last pooled notification still playing; the pool can also
            // hold idle views.
            var view = pool.objPool.FindLast(o => o.GetComponent<UINotificationView>().isPlaying).GetComponent<UINotificationView>();
            var index = view.btnSettings.FindIndex(s => s.isConfirm == isConfirm);
            // This relies on the buttons array being ordered like btnSettings, so the index found
            // in the settings picks the matching button.
            Click(Get<UIButton[]>(view, "buttons")[index]);
            Wait(0.1f);
        }

        [Fact]
        public void NewGameAsksTheDifficultySavesItAndLoadsTheGamePlayScene()
        {
            this.StartMenu();
            // The shipped (Steam) build: no Tutorial or Challenge button, no flavour suffix on the version.
            Assert.Equal(new[] { "New Game", "Statistics", "History", "Collection", "Exit" }, this.MenuTitles());
            Assert.Equal(Application.version, this.MenuView().versionNum.text);

            this.ClickMenu("New Game");
            Wait(0.6f);
            var difficulty = Get<UIDifficultyView>(this.main.uiRootCtrl.uiDifficultyCtrl, "view");
            // Closing the difficulty screen by its backdrop keeps the player on the menu and
            // writes no unlocked.sav.
            ClickPanel(difficulty.closePanel);
            Wait(0.6f);
            Assert.True(Scenes.AtMainMenu());
            Assert.False(File.Exists(this.Save("unlocked.sav")));
            this.ClickMenu("New Game");
            Wait(0.6f);
            Assert.False(difficulty.challengeBtn.gameObject.activeSelf);
            Click(Get<UIButton>(difficulty.rookieBtn, "uiBtn"));
            Click(difficulty.confirmBtn);
            Wait(1.5f);

            // Rookie is stored as difficulty level -1, both in the unlocked save and in the new
            // run.
            Assert.Equal(-1, this.main.saveGameCtrl.LoadUnlockedInfo().difficultyLevel);
            Assert.Equal(-1, this.main.gameProgressCtrl.currentGameProgress.arenaKeepInfo.difficultyLevel);
            Assert.Equal(1f, Get<CanvasGroup>(this.main.uiRootCtrl, "globalScreen").alpha);
            // Main is loaded once as the only scene and GamePlay is added on top of it; the
            // GamePlay load is recorded but not built.
            Assert.Equal(new[] { "Main Single", "GamePlay Additive" }, this.sceneLoads);
        }

        [Fact]
        public void ContinueLeavesAtOnceForASavedRun()
        {
            this.StartMenu();
            // The run is saved and Main reloaded before Continue is clicked; that reload is the
            // second "Main Single" in the expected loads.
            var run = this.main.gameProgressCtrl.currentGameProgress;
            run.SetStatus(GameProgressStatus.Normal);
            this.main.saveGameCtrl.WriteGameProgress(run);
            this.main.BackToMainMenuScene();
            Wait(2f);
            // The reload replaced the controller, so the reference is fetched again.
            this.main = MainController.instance;

            this.ClickMenu("Continue");
            Wait(1.5f);

            Assert.False(File.Exists(this.Save("unlocked.sav")));
            Assert.Equal(GameProgressStatus.Normal, this.main.gameProgressCtrl.currentGameProgress.status);
            Assert.Equal(new[] { "Main Single", "Main Single", "GamePlay Additive" }, this.sceneLoads);
        }

        [Fact]
        public void ExitAsksFirstAndQuitsOnlyOnConfirm()
        {
            this.StartMenu();

            this.ClickMenu("Exit");
            Wait(0.1f);
            // Declining leaves QuitRequested false; only the second, confirmed Exit sets it.
            this.Answer(false);
            Assert.False(StandIn.QuitRequested);
            this.ClickMenu("Exit");
            Wait(0.1f);
            this.Answer(true);

            Assert.True(StandIn.QuitRequested);
        }

        [Fact]
        public void TheLanguageButtonSwitchesTheMenuAndTheChoiceIsSavedOnLeaving()
        {
            this.WriteFile("Localization/supportLanguage.json", "[{\"key\":\"eng\",\"value\":\"English\"},{\"key\":\"fra\",\"value\":\"Français\"}]");
            this.WriteFile("Localization/eng/StringDB_UI.json", "[{\"key\":\"UIMainMenu_StartGame\",\"value\":\"New Game\"}]");
            this.WriteFile("Localization/fra/StringDB_UI.json", "[{\"key\":\"UIMainMenu_StartGame\",\"value\":\"Nouvelle partie\"}]");
            this.StartMenu();
            var languageBtn = Get<UIButton>(this.MenuView(), "languageBtn");
            // The button names the current language by its value in supportLanguage.json.
            Assert.Equal("English", languageBtn.text.text);

            // One click moves to the next language and relabels the menu at once, but option.sav
            // still holds eng until the player leaves through New Game.
            Click(languageBtn);
            Assert.Equal("Français", languageBtn.text.text);
            Assert.Equal("Nouvelle partie", this.MenuTitles()[0]);
            Assert.Equal("eng", this.main.saveGameCtrl.LoadOptionInfo().localization);
            this.ClickMenu("Nouvelle partie");
            Wait(0.6f);
            Click(Get<UIDifficultyView>(this.main.uiRootCtrl.uiDifficultyCtrl, "view").confirmBtn);
            Wait(1.5f);

            Assert.Equal("fra", this.main.saveGameCtrl.LoadOptionInfo().localization);
        }

        [Fact]
        public void TheLanguageButtonSaysSoWhenNoLanguageIsFound()
        {
            // With an empty language list, the click shows a message on the button instead of
            // switching, and the menu stays up.
            this.WriteFile("Localization/supportLanguage.json", "[]");
            this.StartMenu();
            var languageBtn = Get<UIButton>(this.MenuView(), "languageBtn");

            Click(languageBtn);

            Assert.Equal("Not found any supported localization json files.", languageBtn.text.text);
            Assert.True(Scenes.AtMainMenu());
        }

        [Fact]
        public void TheMainMenusOptionsOpenedByInputThroughTheHostOfferNoGiveUp()
        {
            // Program.Main takes the save folder from --save and a script from --input, one
            // command per line. The log checked below is whatever that run writes to the console,
            // captured by LogOf.
            File.WriteAllText(Path.Combine(this.folder, "options.input"), "click optionBtn\nwait 1\nlook\n");

            string log = LogOf(() => Assert.Equal(0, Program.Main(new[] { "--save", this.folder, "--input", Path.Combine(this.folder, "options.input") })));

            Assert.Contains("closePanel \"Options\"", log);
            Assert.DoesNotContain("Give Up", log);
        }

        [Fact]
        public void OptionsSaveAChangedVolumeOnClose()
        {
            this.StartMenu();
            Click(this.MenuView().optionBtn);
            Wait(0.6f);
            var options = Get<UIOptionView>(this.main.uiRootCtrl.uiOptionCtrl, "view");
            options.bgmSlider.slider.value = 0.25f;
            // The toggle is flipped rather than set; since the saved value must be true, it starts
            // false.
            options.toggleDisableCamShake.toggle.isOn = !options.toggleDisableCamShake.toggle.isOn;
            ClickPanel(Get<GameObject>(options, "closePanel"));
            Wait(0.6f);

            var saved = this.main.saveGameCtrl.LoadOptionInfo();
            Assert.Equal(0.25f, saved.bgmValue);
            Assert.True(saved.isDisableCameraShake);
            // Closing the options gives the menu its input back.
            Assert.True(this.MenuView().rootCanvasGroup.interactable);
        }

        [Fact]
        public void OptionsClampTheTypedResolutionApplyAPickedOneAndSaveNothingForIt()
        {
            this.StartMenu();
            Click(this.MenuView().optionBtn);
            Wait(0.6f);
            var options = Get<UIOptionView>(this.main.uiRootCtrl.uiOptionCtrl, "view");
            try
            {
                var resolutions = Get<ObjectPool>(options, "resolutionBtnPool").objPool.ConvertAll(o => o.GetComponent<UIButton>());
                Click(resolutions.Find(b => b.text.text == "1600 x 900"));
                // Picking a listed resolution applies it at once and copies its height into the
                // input field.
                Assert.Equal(1600, Screen.width);
                Assert.Equal("900", options.inputHeight.text);

                options.inputWidth.text = "5000";
                options.inputWidth.onEndEdit.Invoke(options.inputWidth.text);
                options.inputHeight.text = "abc";
                options.inputHeight.onEndEdit.Invoke(options.inputHeight.text);
                Click(options.costumResolutonBtn);
                // The typed 5000 is clamped to 1920 in the field, but because the height is not a
                // number nothing is applied and the width stays 1600. A valid height of 1000 then
                // applies 1920 × 1000.
                Assert.Equal("1920", options.inputWidth.text);
                Assert.Equal(1600, Screen.width);
                options.inputHeight.text = "1000";
                Click(options.costumResolutonBtn);
                Assert.Equal(1920, Screen.width);
                Assert.Equal(1000, Screen.height);
                ClickPanel(Get<GameObject>(options, "closePanel"));
                Wait(0.6f);

                // Nothing about the resolution is written as option.backup.
                Assert.False(File.Exists(this.Save("option.backup")));
            }
            finally
            {
                // Restores 1920 × 1080 fullscreen even when an assertion fails, so later tests do
                // not start from a changed screen.
                Screen.SetResolution(1920, 1080, true);
            }
        }

        [Fact]
        public void ResetAsksTwiceThenDeletesTheProgressKeepsTheOptionsAndReloadsTheMenu()
        {
            this.WriteFile("Save/statistic.sav", "{\"totalBeatBossCnt\":3}");
            this.WriteFile("Save/unlocked.sav", "{\"difficultyLevel\":-1}");
            this.WriteFile("Save/tutorial.sav", "{\"completedTutes\":[\"Tute_Energy\"]}");
            this.StartMenu();
            Click(this.MenuView().optionBtn);
            Wait(0.6f);
            var options = Get<UIOptionView>(this.main.uiRootCtrl.uiOptionCtrl, "view");

            // Reset asks twice: confirming the first question and declining the second keeps every
            // save.
            Click(options.resetGameBtn);
            this.Answer(true);
            this.Answer(false);
            Assert.True(File.Exists(this.Save("statistic.sav")));
            Click(options.resetGameBtn);
            this.Answer(true);
            this.Answer(true);
            Wait(3f);

            Assert.False(File.Exists(this.Save("statistic.sav")));
            Assert.False(File.Exists(this.Save("unlocked.sav")));
            Assert.False(File.Exists(this.Save("tutorial.sav")));
            // The options survive the reset. The second "Main Single" is the reload, which brings
            // a new MainController whose statistics start at 0.
            Assert.True(File.Exists(this.Save("option.sav")));
            Assert.Equal(new[] { "Main Single", "Main Single" }, this.sceneLoads);
            Assert.NotSame(this.main, MainController.instance);
            Assert.Equal(0, MainController.instance.statisticInfo.totalBeatBossCnt);
            Assert.True(Scenes.AtMainMenu());
        }

        [Fact]
        public void TheCommunityAndStoreButtonsOpenTheirLinks()
        {
            this.StartMenu();
            var log = LogOf(() =>
            {
                Click(this.MenuView().discordBtn);
                Click(this.MenuView().steamBtn);
            });

            // Each button opens the link its remote setting holds.
            Assert.Contains("OpenURL " + this.main.remoteSettingCtrl.discordLink, log);
            Assert.Contains("OpenURL " + this.main.remoteSettingCtrl.steamStoreLink, log);
        }

        [Fact]
        public void StatisticsShowTheSavedTotalsUntilConfirmed()
        {
            this.WriteFile("Save/statistic.sav", "{\"totalBeatBossCnt\":3,\"totalBeatEliteCnt\":5,\"totalBeatLevelCnt\":7}");
            this.StartMenu();

            this.ClickMenu("Statistics");
            // 30 s is 900 frames of waiting before the totals are read. The first three
            // UITotalItem entries must hold the saved 3, 5 and 7 in that order.
            Wait(30f);
            var view = Get<UITotalView>(this.main.uiRootCtrl.uiTotalCtrl, "view");
            var contents = view.usingItems.FindAll(item => item is UITotalItem).ConvertAll(item => Get<TextMeshProUGUI>(item, "content").text);
            Assert.Equal(new[] { "3", "5", "7" }, contents.GetRange(0, 3));
            // While the totals are open the menu takes no input; the exit button gives it back.
            Assert.False(this.MenuView().rootCanvasGroup.interactable);
            Click(Get<UIButton>(view, "btnExit"));
            Wait(0.1f);

            Assert.True(this.MenuView().rootCanvasGroup.interactable);
        }

        [Fact]
        public void HistoryTellsWhenThereIsNoRunThenShowsTheNewestRunFirstAndOpensTheFolder()
        {
            this.StartMenu();
            this.ClickMenu("History");
            Wait(0.1f);
            // With no saved run, History only shows a dialog; confirming it returns input to the
            // menu.
            this.Answer(true);
            Assert.True(this.MenuView().rootCanvasGroup.interactable);
            var run = this.main.gameProgressCtrl.currentGameProgress;
            // Runs are written out of order, and the view must still start from the newest name,
            // ending 004.
            foreach (var name in new[] { "20261201-1000-001", "20261204-1000-004", "20261203-1000-003", "20261202-1000-002" })
            {
                run.fileName = name;
                this.main.gameProgressCtrl.WriteGameProgress(run);
            }

            this.ClickMenu("History");
            Wait(0.6f);
            var view = Get<UIHistoryView>(this.main.uiRootCtrl.uiHistoryCtrl, "view");
            Assert.EndsWith("20261204-1000-004", view.textName.text);
            // With the list newest first (004, 003, 002, 001), right steps toward newer runs and
            // left toward older, and both wrap. Right from 004 wraps to 001; left from 001 wraps
            // to 004 and then reaches 003.
            StandInPointer.Click(view.btnArrowRight.gameObject);
            Assert.EndsWith("20261201-1000-001", view.textName.text);
            StandInPointer.Click(view.btnArrowLeft.gameObject);
            StandInPointer.Click(view.btnArrowLeft.gameObject);
            Assert.EndsWith("20261203-1000-003", view.textName.text);
            var log = LogOf(() => StandInPointer.Click(view.btnOpenFolder.gameObject));
            StandInPointer.Click(view.btnClose.gameObject);
            Wait(0.1f);

            Assert.Contains("OpenURL file://" + GameProgressController.GetGameProgressPath(), log);
            Assert.False(this.main.uiRootCtrl.uiHistoryCtrl.IsPlaying());
            Assert.True(this.MenuView().rootCanvasGroup.interactable);
        }

        [Fact]
        public void CollectionShowsTheUnlockedCardsAndTheSeenEnemiesOfEachDatabase()
        {
            this.StartMenu();
            // The shipped cards, two of them locked and one of those unlocked.
            var cards = this.main.cardDB.GetAllDatas();
            var locked = cards.Find(card => card.name == "Swing");
            // Swing stays locked and is the only card the deck must leave out. Dash is locked but
            // then unlocked, so it still shows.
            locked._isLock = true;
            var unlocked = cards.Find(card => card.name == "Dash");
            unlocked._isLock = true;
            this.main.unlockedInfo.UnlockCard(unlocked);
            var free = cards.ConvertAll(card => card.name).FindAll(name => name != "Swing");
            free.Sort();
            // The shipped enemies: the Brawler seen, the Champion hidden until seen.
            var enemyDB = Get<EnemyDatabase>(this.main.uiRootCtrl.uiEnemyCtrl, "enemyDB");
            this.main.unlockedInfo.DoSeeEnemy(enemyDB.GetData("Brawler"));
            enemyDB.GetData("Champion").isHideBeforeUnlockedInUI = true;

            this.ClickMenu("Collection");
            Wait(0.6f);
            // The collection offers five entries; index 0 opens the card deck and index 4 the
            // enemies.
            Assert.Equal(5, Get<List<UISelectorItem>>(this.Selector(), "usingItems").Count);
            this.Pick(0);
            var deck = this.main.uiRootCtrl.uiDeckCtrl;
            var shown = Get<List<UICardItem>>(deck, "usingItems").ConvertAll(item => item.GetCard().data.name);
            shown.Sort();
            Assert.Equal(free, shown);
            Click(Get<UIButton>(deck, "exitBtn"));
            Wait(0.6f);
            this.Pick(4);
            var enemies = Get<UIEnemyView>(this.main.uiRootCtrl.uiEnemyCtrl, "view");
            Assert.EndsWith(" 1/1", Get<TextMeshProUGUI>(enemies, "subtitleText").text);
            ClickPanel(Get<GameObject>(enemies, "exitPanel"));
            Wait(0.6f);
            ClickPanel(Get<GameObject>(this.Selector(), "closePanel"));
            Wait(0.6f);

            Assert.True(this.MenuView().rootCanvasGroup.interactable);
        }

        [Fact]
        public void OptionsReplayAReviewableTutorialWithoutSavingAnything()
        {
            this.StartMenu();
            // The shipped tutorials, one of them not for review.
            var database = Get<TutorialDatabase>(this.main.tutorialCtrl, "database");
            // Marking Tute_Block unreviewable must drop it from the selector, which then lists one
            // entry fewer than the database holds.
            database.GetData(TutorialType.Tute_Block).isReviewable = false;
            Click(this.MenuView().optionBtn);
            Wait(0.6f);
            var options = Get<UIOptionView>(this.main.uiRootCtrl.uiOptionCtrl, "view");

            Click(options.tutorialReviewBtn);
            Wait(0.6f);
            var titles = Get<List<UISelectorItem>>(this.Selector(), "usingItems").ConvertAll(item => item.uiBtn.text.text);
            Assert.Equal(database.GetAllDatas().Count - 1, titles.Count);
            Assert.DoesNotContain(database.GetData(TutorialType.Tute_Block).GetTitle(), titles);
            this.Pick(titles.IndexOf("Energy"));
            var tutorial = Get<UITutorialView>(this.main.uiRootCtrl.uiTutorialCtrl, "view");
            Assert.Equal("Energy", tutorial.title.text);
            Click(tutorial.confirmBtn);
            Wait(0.6f);
            ClickPanel(Get<GameObject>(this.Selector(), "closePanel"));
            Wait(0.1f);
            // Closing the selector hands input back to the options screen, not yet to the menu.
            Assert.True(Get<CanvasGroup>(options, "rootCanvasGroup").interactable);
            ClickPanel(Get<GameObject>(options, "closePanel"));
            Wait(0.6f);

            // Replaying a tutorial from review writes no tutorial.sav, and closing the options
            // afterwards writes no option.backup.
            Assert.False(File.Exists(this.Save("tutorial.sav")));
            Assert.False(File.Exists(this.Save("option.backup")));
            Assert.True(this.MenuView().rootCanvasGroup.interactable);
        }
    }
}
