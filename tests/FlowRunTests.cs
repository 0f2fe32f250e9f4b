/*
 * Drives run set-up, saving and progress rules through the save and progress controllers and the
 * statistic and unlock records, each test on its own temporary save folder. StartGame repeats the
 * start-up steps in order. It loads the saved run, initialises progress with a version and lets it
 * decide whether the run is new. A new run is seeded from the last run's statistics and unlocks
 * and saved, then the current stage's events are picked. The tests check the generated stage
 * grids, the boss and kill-coin rules, the unlock lists, save backups and load errors, and the run
 * history files.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Survivor.Tests
{
    public class FlowRunTests : TestWorld
    {
        /// <summary>
        /// xunit builds the class again for each test, so each test gets its own saver, and Init
        /// runs before any load or save.
        /// </summary>
        private readonly SaveGameController save;
        private readonly GameProgressController progress;

        public FlowRunTests()
        {
            this.save = new GameObject("SaveGame").AddComponent<SaveGameController>();
            this.save.Init();
            this.progress = new GameObject("GameProgress").AddComponent<GameProgressController>();
        }

        private string SavePath(string file)
        {
            // Save files sit under Save inside the temporary folder that TestWorld sets as the
            // persistent-data path.
            return Path.Combine(this.folder, "Save", file);
        }

        /// <summary>The game-progress part of MainController.Awake, in its order.</summary>
        private GameProgress StartGame(StatisticInfo statistic, UnlockedInfo unlocked, out bool isNew)
        {
            // gp may be null or a stored run. InitCurrentGameProgress takes it by ref, so it can
            // put a new run in its place, and it reports that through its result.
            GameProgress gp = this.save.LoadGameProgress();
            this.progress.Init("1.2.3");
            isNew = this.progress.InitCurrentGameProgress(ref gp);
            if (isNew)
            {
                // Only a new run is seeded with kill coins and difficulty. It is written at once,
                // so the next StartGame loads it instead of building another.
                gp.SetKillCoinAndReplaceFirstGPE(statistic, unlocked);
                gp.SetDifficultyLevel(unlocked.difficultyLevel);
                this.save.WriteGameProgress(gp);
            }
            // This runs for new and loaded runs alike, so currentEventsOfStage is set either way.
            this.progress.SetCurrentEventsOfStage(gp);
            return gp;
        }

        [Fact]
        public void ANewRunsStageMapsFollowTheGridRulesAndComeBackUnchangedFromTheSave()
        {
            var unlocked = new UnlockedInfo();
            unlocked.UpdateDifficultyLevel(GameDifficulty.GetGameDifficultyLevel(GameDifficultyType.Rookie));
            bool isNew;
            var gp = this.StartGame(new StatisticInfo(), unlocked, out isNew);

            Assert.True(isNew);
            Assert.Matches(@"^\d{8}-\d{4}-\d{3}$", gp.fileName);
            Assert.Equal("1.2.3", gp.gameVersion);
            Assert.Equal(GameProgressStatus.New, gp.status);
            Assert.Equal(GameDifficultyType.Rookie, GameDifficulty.GetDifficultyType(gp.arenaKeepInfo.difficultyLevel));
            // A new run has three stages, and the current events are those of the first.
            Assert.Equal(3, gp.gameProgressEvents.Count);
            Assert.Same(gp.gameProgressEvents[0], this.progress.currentEventsOfStage);
            foreach (var stage in gp.gameProgressEvents)
            {
                Assert.Equal(GameProgressEventType.Fight, stage.GetFirstEvent().eventType);
                // Each stage holds sixteen events indexed 0 to 15, and its boss has index 16, so
                // the boss is not among them.
                Assert.Equal(16, stage.GetBossEvent().eventIndex);
                Assert.Equal(GameProgressEventType.Boss, stage.GetBossEvent().eventType);
                Assert.Equal(16, stage.events.Length);
                Assert.All(stage.events, e => Assert.NotNull(e));
                Assert.Equal(Enumerable.Range(0, 16), stage.events.Select(e => e.eventIndex));
                // The events are read as a grid of three rows by five columns. The counts below
                // add to the fifteen cells: 5 fights plus 2 each of five other kinds.
                var cells = Enumerable.Range(0, 3).SelectMany(row => Enumerable.Range(0, 5).Select(col => stage.GetEvent(row, col))).ToList();
                var counts = cells.GroupBy(e => e.eventType).ToDictionary(g => g.Key, g => g.Count());
                Assert.Equal(5, counts[GameProgressEventType.Fight]);
                Assert.Equal(2, counts[GameProgressEventType.Elite]);
                Assert.Equal(2, counts[GameProgressEventType.Store]);
                Assert.Equal(2, counts[GameProgressEventType.Rest]);
                Assert.Equal(2, counts[GameProgressEventType.Meditation]);
                Assert.Equal(2, counts[GameProgressEventType.Event]);
                // Each column holds exactly one fight, and no row has three fights in a row.
                for (int col = 0; col < 5; col++)
                {
                    Assert.Equal(1, Enumerable.Range(0, 3).Count(row => stage.GetEvent(row, col).eventType == GameProgressEventType.Fight));
                }
                for (int row = 0; row < 3; row++)
                {
                    string line = string.Concat(Enumerable.Range(0, 5).Select(col => stage.GetEvent(row, col).eventType == GameProgressEventType.Fight ? "F" : "-"));
                    Assert.DoesNotContain("FFF", line);
                }
                // At least one row ends in a rest in the last column, and at least one has a store
                // in the fourth column.
                Assert.Contains(Enumerable.Range(0, 3), row => stage.GetEvent(row, 4).eventType == GameProgressEventType.Rest);
                Assert.Contains(Enumerable.Range(0, 3), row => stage.GetEvent(row, 3).eventType == GameProgressEventType.Store);
            }
            Assert.True(File.Exists(this.SavePath("gameProgress.sav")));

            // Loading builds no new map: the saved one comes back with its chosen fight.
            gp.gameProgressEvents[0].GetFirstEvent().fightKey = "Fight_0_0";
            this.save.WriteGameProgress(gp);
            var resumed = this.StartGame(new StatisticInfo(), unlocked, out isNew);

            Assert.False(isNew);
            Assert.Equal("Fight_0_0", resumed.gameProgressEvents[0].GetFirstEvent().fightKey);
            // The event types match one for one, so the grid was read back rather than generated
            // again.
            Assert.Equal(gp.gameProgressEvents.SelectMany(t => t.events).Select(e => e.eventType), resumed.gameProgressEvents.SelectMany(t => t.events).Select(e => e.eventType));
        }

        [Fact]
        public void TheBossOpensAfterFiveFightOrEliteWinsAndEachUnplayedEventAddsToTheBossHeal()
        {
            var stage = new GameProgress("run", "1.2.3").gameProgressEvents[0];
            var types = new[] { GameProgressEventType.Fight, GameProgressEventType.Store, GameProgressEventType.Fight, GameProgressEventType.Elite, GameProgressEventType.Fight };
            for (int i = 0; i < types.Length; i++)
            {
                // Five played events, four of them fights or elites; the store does not count, so
                // the boss stays closed.
                stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(i, types[i], default, i, 0, 0, 0, 0, 0));
            }
            Assert.False(stage.CanChallengeBoss(null));

            var last = new SavedGameProgressEvent(5, GameProgressEventType.Elite, default, 5, 0, 0, 0, 0, 0);
            stage.AddNewSavedGameProgressEvent(last);

            // A sixth event, an elite, makes five fight or elite wins and opens the boss. The same
            // check returns false when given that last event.
            Assert.True(stage.CanChallengeBoss(null));
            Assert.False(stage.CanChallengeBoss(last));
            Assert.True(stage.ContainsEvent(5));
            // Sixteen events less six played leaves ten.
            Assert.Equal(10, stage.GetLeftEventsCnt());
        }

        [Fact]
        public void OnlyBossesAndElitesWonWithHpLeftAndUpToThreeDefeatedStagesGiveKillCoins()
        {
            // Boss won at 0 hp: no coin. Three elites with hp left: one coin. 1000 coins: two
            // coins and nothing left over. Stage 5 defeated: capped at three coins.
            var lastRun = new GameProgress("last", "1.2.3");
            var stage = lastRun.gameProgressEvents[1];
            stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(16, GameProgressEventType.Boss, default, 6, 3, 0, 0, 0, 0));
            for (int i = 0; i < 3; i++)
            {
                stage.AddNewSavedGameProgressEvent(new SavedGameProgressEvent(i + 1, GameProgressEventType.Elite, default, i, 3, 0, 0, 0, 0) { hp = 10 });
            }
            lastRun.arenaKeepInfo.coinAmount = 1000;
            var statistic = new StatisticInfo();
            statistic.UpdateOnGameOver(lastRun);
            var unlocked = new UnlockedInfo();
            // Defeating stage 5 reports a newly defeated stage, and stage 1 afterwards does not.
            Assert.True(unlocked.DoDefeatNewStage(5));
            Assert.False(unlocked.DoDefeatNewStage(1));

            Assert.Equal(3, statistic.lastKillCoinCnt);
            Assert.Equal(0, statistic.lastCoinCnt);
            Assert.Equal(3, unlocked.GetKillCoinByDefeatStages());

            bool isNew;
            var gp = this.StartGame(statistic, unlocked, out isNew);

            // The new run's kill coins are the last run's three plus three from defeated stages: 3
            // + 3 = 6.
            Assert.Equal(6, gp.arenaKeepInfo.killCoin);
            // Only the first stage's opening event becomes a launch store; the second stage still
            // opens with a fight.
            Assert.Equal(GameProgressEventType.LaunchStore, gp.gameProgressEvents[0].GetFirstEvent().eventType);
            Assert.Equal(GameProgressEventType.Fight, gp.gameProgressEvents[1].GetFirstEvent().eventType);
        }

        private static CardData Card(string name, CardType type)
        {
            // A card built in memory with only the two fields these tests set: name and card type.
            var data = ScriptableObject.CreateInstance<CardData>();
            data.name = name;
            data.cardType = type;
            return data;
        }

        [Fact]
        public void UnlocksGoToTheListOfTheirKindAndNamesNoLongerInTheDatabaseAreDropped()
        {
            var sword = Card("Sword", CardType.Equipment);
            var ring = Card("Ring", CardType.Trinket);
            var strike = Card("Strike", CardType.Action);
            var unlocked = new UnlockedInfo();
            // Each card type goes to its own list, and unlocking a card already held returns
            // false.
            Assert.True(unlocked.UnlockCard(sword));
            Assert.True(unlocked.UnlockCard(ring));
            Assert.True(unlocked.UnlockCard(strike));
            Assert.False(unlocked.UnlockCard(sword));
            // A name with no card in either database, added directly to the stored list.
            unlocked.unlockedItems.Add("RemovedItem");
            this.save.SaveUnlockedInfo(unlocked);

            // Reloading from disk makes the lookups below run on a saved and loaded copy.
            unlocked = this.save.LoadUnlockedInfo();
            var itemDB = ScriptableObject.CreateInstance<ItemDatabase>();
            // Set fills the databases' datas field by reflection, whether or not it is public.
            Set(itemDB, "datas", new List<CardData> { sword, ring });
            var cardDB = ScriptableObject.CreateInstance<CardDatabase>();
            Set(cardDB, "datas", new List<CardData> { strike });

            Assert.True(unlocked.IsUnlocked(ring));
            Assert.Equal(new[] { sword }, unlocked.GetUnlockedItems(itemDB));
            Assert.Equal(new[] { ring }, unlocked.GetUnlockedTrinkets(itemDB));
            Assert.Equal(new[] { strike }, unlocked.GetUnlockedCards(cardDB));
            // By now the stored item list has lost RemovedItem, which no database holds. It never
            // held Ring, a trinket kept in another list.
            Assert.Equal(new[] { "Sword" }, unlocked.unlockedItems);
        }

        [Fact]
        public void SavesKeepOneBackupAndLoadAsNullOnAnyError()
        {
            this.save.SaveOptionInfo(new OptionInfo { localization = "fra" });
            this.save.SaveOptionInfo(new OptionInfo { localization = "deu" });
            this.save.SaveOptionInfo(new OptionInfo { localization = "eng" });
            Assert.Equal("eng", this.save.LoadOptionInfo().localization);
            // Three saves leave the latest in option.sav and only the one before it in
            // option.backup.
            Assert.Contains("\"deu\"", File.ReadAllText(this.SavePath("option.backup")));

            // Loads return null for a missing file, for truncated JSON and for a file another
            // handle holds open.
            Assert.Null(this.save.LoadTutorialInfo());
            File.WriteAllText(this.SavePath("unlocked.sav"), "{ \"difficultyLevel\": ");
            Assert.Null(this.save.LoadUnlockedInfo());
            // FileShare.None makes any other open of option.sav fail while this block runs.
            using (new FileStream(this.SavePath("option.sav"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Null(this.save.LoadOptionInfo());
            }

        }

        [Fact]
        public void TheRunHistoryCopyIsRewrittenInPlaceAndListedForTheHistoryScreen()
        {
            this.progress.Init("1.2.3");
            var gp = new GameProgress("20261213-1040-007", "1.2.3");
            // Both writes of the same run go to one JSON file named after the run, not to two
            // copies.
            this.progress.WriteGameProgress(gp);
            gp.SetLevelToNext();
            this.progress.WriteGameProgress(gp);
            // A file that is not JSON in the same folder must be left out of the list.
            this.WriteFile("GameProgressFiles/notes.txt", "not a run");

            var names = GameProgressController.GetJsonFileNamesFromDirectory(GameProgressController.GetGameProgressPath());

            Assert.Equal(new[] { "20261213-1040-007.json" }, names);
            var shown = this.save.LoadJsonFile<GameProgress>(Path.Combine(GameProgressController.GetGameProgressPath(), names[0]));
            // The listed copy holds the state after SetLevelToNext, so the second write replaced
            // the first in place.
            Assert.Equal(1, shown.levelOfTotal);
        }
    }
}
