using System;
using System.IO;
using System.Reflection;
using Survivor.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    public class EndJobsTests : TestWorld, IDisposable
    {
        /// <summary>
        /// The MainController of the launched scene. A finished run replaces
        /// MainController.instance, so the loss test compares the two to see that the scene was
        /// reloaded.
        /// </summary>
        private MainController main;
        /// <summary>
        /// Receives console output once ContinueRun redirects it. Tests search it for the game's
        /// logged lines.
        /// </summary>
        private readonly StringWriter log = new StringWriter();

        /// <summary>
        /// Walks up the base types because GetField with NonPublic does not return private fields
        /// declared on a base class. It throws MissingFieldException when no type has the field.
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

        private string SavePath(string file)
        {
            return Path.Combine(this.folder, "Save", file);
        }

        /// <summary>
        /// Serialized with Json.NET into the Save folder. JsonLoad reads the game's files back the
        /// same way.
        /// </summary>
        private void SaveFile(string file, object info)
        {
            this.WriteFile(Path.Combine("Save", file), Newtonsoft.Json.JsonConvert.SerializeObject(info));
        }

        /// <summary>Answers the dialog on top: 0 the first button (cancel), 1 the second (confirm).</summary>
        private void AnswerDialog(int index)
        {
            // Precondition: only one pooled dialog is active, because Find takes the first active
            // object.
            var pool = Get<DrabeVan.ObjectPool>(this.main.uiRootCtrl.uiNotificationCtrl, "viewPool");
            var dialog = pool.objPool.Find(o => o.activeSelf).GetComponent<UINotificationView>();
            Click(Get<UIButton[]>(dialog, "buttons")[index]);
        }

        private static void Click(UIButton button)
        {
            StandInPointer.Click(button.button.gameObject);
        }

        private static void Frames(float seconds)
        {
            // Steps whole frames of 1/30 s; 12 seconds gives 360 frames, and the cast drops any
            // part of a frame.
            StandIn.Frames((int)(seconds * 30f), 1f / 30f);
        }

        /// <summary>Launches the game on the saved run, with the shipped data, and continues it from the main menu.</summary>
        private void ContinueRun(GameProgress run)
        {
            // The run is saved before the scenes are installed, so the game finds it at startup.
            this.SaveFile("gameProgress.sav", run);
            Scenes.Install();
            SceneManager.LoadScene(GameScenes.Main);
            Frames(2f);
            this.main = MainController.instance;
            Assert.True(Scenes.AtMainMenu());
            // Redirected only once the menu shows, so startup output stays out of the log.
            Console.SetOut(this.log);
            var menuView = Get<UIMainMenuView>(this.main.uiRootCtrl.uiMainMenuCtrl, "view");
            Click(Get<System.Collections.Generic.List<UIButton>>(menuView, "usingBtns")[0]);
        }

        /// <summary>Waits for the totals screen to list its rows, then confirms it.</summary>
        private int ConfirmTotals()
        {
            var totals = this.main.uiRootCtrl.uiTotalCtrl;
            Frames(20f);
            Assert.True(Get<bool>(totals, "isPlaying"));
            // The kill coins the screen shows are read before exit is clicked and returned for the
            // caller to check.
            var shownKillCoins = Get<int>(totals, "totalKillCoin");
            Click(Get<UIButton>(Get<UITotalView>(totals, "view"), "btnExit"));
            return shownKillCoins;
        }

        private GameProgress NewRun(GameProgressStatus status)
        {
            // Every run gets the same file name and version strings, and only its status differs.
            var run = new GameProgress("20261213-1100-001", "1.0");
            run.SetStatus(status);
            return run;
        }

        [Fact]
        public void ALostRunShowsTheTotalsThenSavesTheStatisticsDeletesTheRunAndItsKillCoinsOpenTheNextRunsLaunchStore()
        {
            var run = this.NewRun(GameProgressStatus.Lose);
            // The first stage holds three saved events: one Boss and two Elite, which feed the
            // kill-coin total.
            var stage = run.gameProgressEvents[0];
            stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(16, GameProgressEventType.Boss, default, 6, 3, 0, 0, 0, 0) { hp = 5 });
            stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(3, GameProgressEventType.Elite, default, 2, 3, 0, 0, 0, 0) { hp = 5 });
            stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(4, GameProgressEventType.Elite, default, 3, 3, 0, 0, 0, 0) { hp = 5 });
            // Worked coins: the stored 100 plus this run's 450 makes 550. Of that, 500 makes one
            // kill coin and 50 is kept as lastCoinCnt.
            run.arenaKeepInfo.coinAmount = 450;
            run.AddPlayingSec(125);
            this.SaveFile("statistic.sav", new StatisticInfo { lastCoinCnt = 100, totalLoseCnt = 2 });
            var unlocked = new UnlockedInfo();
            // One defeated stage, which adds one kill coin.
            unlocked.DoDefeatNewStage(0);
            this.SaveFile("unlocked.sav", unlocked);

            this.ContinueRun(run);

            // 1 boss + 2 elites / 2 + (100 + 450) / 500 + 1 defeated stage.
            Assert.Equal(4, this.ConfirmTotals());
            // Gives the save and the move to the new run time to finish after confirming.
            Frames(4f);

            var statistic = JsonLoad<StatisticInfo>(this.SavePath("statistic.sav"));
            // The loss count goes from 2 to 3. The boss event counts as one beaten boss, and the
            // play time is the 125 seconds added to the run.
            Assert.Equal(3, statistic.totalLoseCnt);
            Assert.Equal(1, statistic.totalBeatBossCnt);
            Assert.Equal(125, statistic.totalPlaySec);
            Assert.Equal(3, statistic.lastKillCoinCnt);
            Assert.Equal(50, statistic.lastCoinCnt);
            Assert.Contains("GameOver:Status:Lose", this.log.ToString());

            // Back at the menu, a new run was made; its kill coins open it with the launch store.
            Assert.NotSame(this.main, MainController.instance);
            Assert.True(Scenes.AtMainMenu());
            var next = MainController.instance.saveGameCtrl.LoadGameProgress();
            Assert.Equal(GameProgressStatus.New, next.status);
            // The new run starts with the 4 kill coins and opens with a LaunchStore event.
            Assert.Equal(4, next.arenaKeepInfo.killCoin);
            Assert.Equal(GameProgressEventType.LaunchStore, next.gameProgressEvents[0].GetFirstEvent().eventType);
        }

        [Fact]
        public void GivingUpFromTheMapSavesTheRunAsLostShowsTheTotalsCountsALossAndReturnsToANewRun()
        {
            var run = this.NewRun(GameProgressStatus.Normal);
            // Thirty coins, below one kill coin's 500, end up as lastCoinCnt.
            run.arenaKeepInfo.coinAmount = 30;
            this.ContinueRun(run);
            Frames(12f);

            Click(Get<UIPlayerInfoView>(this.main.uiRootCtrl.uiPlayerInfoCtrl, "view").optionBtn);
            Frames(1f);
            Click(Get<UIOptionView>(this.main.uiRootCtrl.uiOptionCtrl, "view").btnGiveup);
            Frames(1f);
            // Index 1 confirms giving up.
            this.AnswerDialog(1);
            Frames(1f);

            // The lost run is in the history folder before the totals show; the save goes after them.
            var history = JsonLoad<GameProgress>(Path.Combine(this.folder, "GameProgressFiles", run.fileName + ".json"));
            Assert.Equal(GameProgressStatus.Lose, history.status);
            // There is no boss, elite or defeated stage and fewer than 500 coins, so the totals
            // show 0 kill coins.
            Assert.Equal(0, this.ConfirmTotals());
            Frames(3f);

            var statistic = JsonLoad<StatisticInfo>(this.SavePath("statistic.sav"));
            Assert.Equal(1, statistic.totalLoseCnt);
            Assert.Equal(30, statistic.lastCoinCnt);
            Assert.Contains("GameOver:Status:Lose", this.log.ToString());
            Assert.True(Scenes.AtMainMenu());
            Assert.Equal(GameProgressStatus.New, MainController.instance.saveGameCtrl.LoadGameProgress().status);
        }

        [Fact]
        public void BackToTheMenuFromTheMapKeepsTheRunToContinue()
        {
            var run = this.NewRun(GameProgressStatus.Normal);
            this.ContinueRun(run);
            Frames(12f);

            Click(Get<UIPlayerInfoView>(this.main.uiRootCtrl.uiPlayerInfoCtrl, "view").optionBtn);
            Frames(1f);
            Click(Get<UIButton>(Get<UIOptionView>(this.main.uiRootCtrl.uiOptionCtrl, "view"), "btnBackMainmenu"));
            Frames(1f);
            // Index 1 confirms leaving for the menu.
            this.AnswerDialog(1);
            Frames(4f);

            Assert.True(Scenes.AtMainMenu());
            var saved = MainController.instance.saveGameCtrl.LoadGameProgress();
            Assert.Equal(run.fileName, saved.fileName);
            Assert.Equal(GameProgressStatus.Normal, saved.status);
            // The run did not end, so no statistic file is written.
            Assert.False(File.Exists(this.SavePath("statistic.sav")));
        }

        [Fact]
        public void AWonRunPlaysTheCreditsWhichAClickLetsSkipThenTheTotalsAndCountsTheWin()
        {
            var run = this.NewRun(GameProgressStatus.Win);
            run.AddPlayingSec(3600);
            // An hour of play beats the stored quickest win of 5000 seconds, so quickestWinSec
            // becomes 3600, shown as 01:00:00.
            this.SaveFile("statistic.sav", new StatisticInfo { quickestWinSec = 5000, totalWinCnt = 1 });
            this.ContinueRun(run);
            Frames(3f);

            var credits = this.main.uiRootCtrl.uiCreditCtrl;
            var view = Get<UICreditView>(credits, "view");
            Assert.True(Get<bool>(credits, "isPlaying"));
            // The skip button starts out not interactable, and one mouse click plus a few frames
            // enable it.
            Assert.False(view.skipBtnCanvasGroup.interactable);
            StandIn.ClickMouse(0);
            Frames(0.2f);
            Assert.True(view.skipBtnCanvasGroup.interactable);
            Click(view.skipBtn);
            Frames(5f);
            // After the skip the credit view is released, so its field reads null.
            Assert.Null(Get<UICreditView>(credits, "view"));

            this.ConfirmTotals();
            Frames(5f);
            var statistic = JsonLoad<StatisticInfo>(this.SavePath("statistic.sav"));
            // Wins go from 1 to 2.
            Assert.Equal(2, statistic.totalWinCnt);
            Assert.Equal(3600, statistic.quickestWinSec);
            Assert.Equal("01:00:00", statistic.quickestWinTime);
            Assert.True(Scenes.AtMainMenu());
            Assert.Equal(GameProgressStatus.New, MainController.instance.saveGameCtrl.LoadGameProgress().status);
        }

        [Fact]
        public void TheShippedSteamBuildEndsARunThatReachesTheFinalBossWithTheEarlyAccessEndingInsteadOfTheFight()
        {
            var run = this.NewRun(GameProgressStatus.Normal);
            run.indexOfStage = ConstValue.MAX_ARENA_CNT;
            run.AddPlayingSec(1800);
            this.ContinueRun(run);
            Frames(2f);

            // The launched game reports the Steam build, and its state machine is in
            // EarlyAccessEndTheGame rather than a fight. The fsm field and its State property are
            // read by reflection.
            Assert.Equal(BuildVersion.Steam, this.main.buildVersion);
            var fsm = Get<object>(Get<GamePlayController>(this.main.uiRootCtrl.uiPlayerInfoCtrl, "gamePlayCtrl"), "fsm");
            Assert.Equal("EarlyAccessEndTheGame", fsm.GetType().GetProperty("State").GetValue(fsm).ToString());
            // The dialog's first button is clicked, and the totals screen follows.
            this.AnswerDialog(0);
            this.ConfirmTotals();
            Frames(5f);

            var statistic = JsonLoad<StatisticInfo>(this.SavePath("statistic.sav"));
            // The ending counts as a win: one win, and 1800 seconds gives a quickest time of
            // 00:30:00.
            Assert.Equal(1, statistic.totalWinCnt);
            Assert.Equal("00:30:00", statistic.quickestWinTime);
            Assert.Contains("GameOver:Status:Win", this.log.ToString());
            Assert.True(Scenes.AtMainMenu());
            Assert.Equal(GameProgressStatus.New, MainController.instance.saveGameCtrl.LoadGameProgress().status);
        }

        private static T JsonLoad<T>(string path)
        {
            // Reads a file the game saved, with the same Json.NET that SaveFile uses.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        void IDisposable.Dispose()
        {
            // Console output went to the test's log, so standard output is reopened with AutoFlush
            // before the base cleanup runs.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            this.Dispose();
        }
    }

    /// <summary>Run ends inside a fight, started as FightWorld (FightTests.cs) starts one.</summary>
    public class EndJobsFightTests : FightWorld, IDisposable
    {
        /// <summary>
        /// Console output during the fight, searched for the game's EndFight and HandCards lines.
        /// </summary>
        private readonly System.IO.StringWriter log = new System.IO.StringWriter();

        private string SaveText(string relativePath)
        {
            return File.ReadAllText(Path.Combine(this.folder, relativePath));
        }

        [Fact]
        public void AHeroKilledInAFightRecordsTheFightAndTheSeenEnemyThenEndsTheRunAsLost()
        {
            this.StartFight();
            var fileName = this.game.gameProgressCtrl.currentGameProgress.fileName;
            Console.SetOut(this.log);
            // The enemy's turn deals 4, as the hotkey test shows with 70 falling to 66, so 3 hp is
            // a kill.
            this.theHero.SetHp(3);

            this.EndTurn();
            var totals = MainController.instance.uiRootCtrl.uiTotalCtrl;
            // Sends a mouse click and steps one 1/30 s frame at a time, for at most 900 frames or
            // 30 seconds, until the totals screen plays.
            for (int i = 0; i < 900 && !(bool)Get(totals, "isPlaying"); i++)
            {
                StandIn.ClickMouse(0);
                StandIn.Step(1f / 30f);
            }

            // The ended fight is in the run's history with the hero at 0 hp, and sent as lost.
            var history = Newtonsoft.Json.JsonConvert.DeserializeObject<GameProgress>(this.SaveText(Path.Combine("GameProgressFiles", fileName + ".json")));
            Assert.Equal(GameProgressStatus.Lose, history.status);
            var fight = Assert.Single(history.gameProgressEvents[0].saveds);
            Assert.Equal("Fight", fight.gameEvent);
            Assert.Equal("Stage1_General", fight.selectGameEventKey);
            Assert.Equal(0, fight.hp);
            Assert.Contains("EndFight:FightResult:Stage1_General-LOSE", this.log.ToString());
            // The enemy met is recorded as seen but not as defeated, since the hero lost.
            var unlocked = Newtonsoft.Json.JsonConvert.DeserializeObject<UnlockedInfo>(this.SaveText(Path.Combine("Save", "unlocked.sav")));
            Assert.Equal(new[] { "Brawler" }, unlocked.seenEnemys);
            Assert.Empty(unlocked.defeatEnemys);

            Click(Get(Get(totals, "view"), "btnExit"));
            StandIn.Frames(150, 1f / 30f);
            Assert.True(Scenes.AtMainMenu());
            // A different run file is loaded, so a new run replaced the lost one.
            Assert.NotEqual(fileName, MainController.instance.saveGameCtrl.LoadGameProgress().fileName);
        }

        [Fact]
        public void BeatingABossUnlocksItsEnemyAsSeenAndDefeatedAndItsStageForTheNextRunsKillCoins()
        {
            this.StartFight();
            // Marks the current event as a Boss, so the win takes the boss path.
            this.game.gameProgressCtrl.SetCurrentEvent(new GameProgressEvent(16, GameProgressEventType.Boss));
            // With 1 hp, one attack card kills the enemy.
            this.theEnemy.SetHp(1);

            this.Play(this.attack, this.theEnemy.locationTile);

            Assert.Equal("EndFight", this.State());
            var unlocked = Newtonsoft.Json.JsonConvert.DeserializeObject<UnlockedInfo>(this.SaveText(Path.Combine("Save", "unlocked.sav")));
            Assert.Equal(new[] { "Brawler" }, unlocked.seenEnemys);
            Assert.Equal(new[] { "Brawler" }, unlocked.defeatEnemys);
            // Beating the first stage's boss stores stage index 0, which is worth one kill coin
            // for the next run.
            Assert.Equal(0, unlocked.defeatIndexOfStage);
            Assert.Equal(1, unlocked.GetKillCoinByDefeatStages());
        }

        /// <summary>The label's text, or null while it is hidden.</summary>
        private static string Label(UIHotkeyText label)
        {
            var text = (TMPro.TextMeshProUGUI)Get(label, "hotkeyText");
            return text.enabled ? text.text : null;
        }

        [Fact]
        public void InAFightAHotkeyReachesOnlyTheTopReceiverAndTheEndTurnKeyEndsTheTurn()
        {
            // An option save in English with hotkeys shown, written before the fight starts so the
            // UI reads it.
            this.WriteFile(Path.Combine("Save", "option.sav"), "{ \"localization\": \"eng\", \"isShowHotkey\": true }");
            this.StartFight();
            var ui = MainController.instance.uiRootCtrl.uiGamePlayCtrl;
            Assert.Equal("[Space]", Label(ui.uiEndTurnView.hotkeyText));
            Assert.Equal("[1]", Label((UIHotkeyText)Get(ui.uiCardView.usingCardItems[0], "hotkeyText")));
            Console.SetOut(this.log);
            var invoker = MainController.instance.hotkeyInvoker;

            // A receiver pushed on top takes the keys; popping anything but the top is refused.
            var dialogPresses = 0;
            var dialog = new DrabeVan.HotkeyReceiver("Dialog");
            dialog.SetHotkeyCommand("Close", KeyCode.Space, DrabeVan.HotkeyCmdType.Down, () => dialogPresses++);
            invoker.PushReceiver(dialog);
            invoker.PopReceiver(new DrabeVan.HotkeyReceiver("Other"));
            StandIn.PressKey(KeyCode.Space);
            StandIn.PressKey(KeyCode.Alpha1);
            StandIn.Frames(150, 1f / 30f);
            // While the dialog is on top, Space reaches only the dialog once and 1 reaches
            // nothing. The round is still the player's, the hero is untouched at 70, and no hand
            // card was put down.
            Assert.Equal(1, dialogPresses);
            Assert.Equal("PlayerRound", this.State());
            Assert.Equal(70, this.theHero.hp);
            Assert.DoesNotContain("HandCards down", this.log.ToString());

            // Once the dialog is popped, Space ends the turn, and the loop waits up to 300 frames
            // for the state to leave PlayerRound.
            invoker.PopReceiver(dialog);
            StandIn.PressKey(KeyCode.Space);
            for (int i = 0; i < 300 && this.State() == "PlayerRound"; i++)
            {
                StandIn.Step(1f / 30f);
            }
            Assert.NotEqual("PlayerRound", this.State());
            this.RunUntil("PlayerRound");
            // The enemy turn took the hero from 70 to 66. Back in the player round, key 1 puts the
            // first hand card down, and the dialog's counter stays at 1.
            Assert.Equal(66, this.theHero.hp);
            StandIn.PressKey(KeyCode.Alpha1);
            StandIn.Frames(2, 1f / 30f);
            Assert.Contains("HandCards down: 0", this.log.ToString());
            Assert.Equal(1, dialogPresses);
        }

        [Fact]
        public void LeavingAFightForTheMenuCountsTheExitInTheSavedRun()
        {
            this.StartFight();
            var ui = MainController.instance.uiRootCtrl;
            var fileName = this.game.gameProgressCtrl.currentGameProgress.fileName;

            Click(Get(Get(ui.uiPlayerInfoCtrl, "view"), "optionBtn"));
            StandIn.Frames(30, 1f / 30f);
            Click(Get(Get(ui.uiOptionCtrl, "view"), "btnBackMainmenu"));
            StandIn.Frames(30, 1f / 30f);
            var pool = (DrabeVan.ObjectPool)Get(ui.uiNotificationCtrl, "viewPool");
            // Index 1 confirms leaving for the menu.
            Click(((UIButton[])Get(pool.objPool.Find(o => o.activeSelf).GetComponent<UINotificationView>(), "buttons"))[1]);
            StandIn.Frames(120, 1f / 30f);

            Assert.True(Scenes.AtMainMenu());
            var saved = MainController.instance.saveGameCtrl.LoadGameProgress();
            Assert.Equal(fileName, saved.fileName);
            // The same run file is kept, and its exitGameInFightingCnt counts one exit made during
            // a fight.
            Assert.Equal(1, saved.exitGameInFightingCnt);
        }

        private static void Click(object button)
        {
            // Get returns object, so the button is cast to UIButton here.
            StandInPointer.Click(((UIButton)button).button.gameObject);
        }

        void IDisposable.Dispose()
        {
            // Standard output is reopened with AutoFlush in place of the test's log before the
            // base cleanup runs.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            this.Dispose();
        }
    }
}
