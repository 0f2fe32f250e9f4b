/*
 * Runs the whole game, either from its main scene or through the Host program with scripted input
 * files, then reads back live objects and save files. Get climbs the type chain to read private
 * fields of game components. One such field is the play controller's state machine, whose State is
 * read by reflection so the test need not name its type. The three tests cover a fresh start, a
 * new run played up to the first player round, and an options change that ends in a quit request.
 */
using System.IO;
using Survivor.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    public class StartTests : TestWorld
    {
        private static object Get(object target, string field)
        {
            // Starts at the runtime type and climbs to its bases, since GetField does not return a
            // private field declared on a base class.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (info != null) return info.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        [Fact]
        public void FreshStartWritesOptionsAndANewRunLoadsEnglishAndReachesTheMainMenu()
        {
            Scenes.Install();
            SceneManager.LoadScene(GameScenes.Main);
            // Sixty frames of a thirtieth of a second give start-up two seconds of game time to
            // reach the main menu.
            StandIn.Frames(60, 1f / 30f);

            var main = MainController.instance;
            Assert.NotNull(main);
            Assert.True(Scenes.AtMainMenu());
            Assert.True(File.Exists(Path.Combine(this.folder, "Save", "option.sav")));
            Assert.Equal("eng", main.saveGameCtrl.LoadOptionInfo().localization);
            var run = main.saveGameCtrl.LoadGameProgress();
            Assert.Equal(GameProgressStatus.New, run.status);
            Assert.Equal(3, run.gameProgressEvents.Count);
            Assert.Equal("English", main.localizationCtrl.GetCurrentLanguageValue());
            Assert.Equal("New Game", StringDB_UI.instance.GetLocString("UIMainMenu_StartGame"));
        }

        [Fact]
        public void NewGamePlayedByInputReachesTheFirstFightsPlayerRoundWithTheShippedHerosStartingHand()
        {
            // The first round opens with the energy and move tutorials, each closed by its button.
            this.WriteFile("new-game.input", "click New Game\nwait 2\nclick Rookie\nclick Confirm\nwait 20\nclick firstItem\nwait 15\n" +
                "click Got it\nwait 2\nclick Got it\nwait 2\n");

            Assert.Equal(0, Program.Main(new[] { "--save", this.folder, "--input", Path.Combine(this.folder, "new-game.input") }));

            var game = GameObject.Find("GamePlayController").GetComponent<GamePlayController>();
            var fsm = Get(game, "fsm");
            Assert.Equal("PlayerRound", fsm.GetType().GetProperty("State").GetValue(fsm).ToString());
            var hero = (StartCharacterSetting)Get(game, "startGameCharaSetting");
            Assert.Equal("Hero", hero.name);
            var hand = MainController.instance.uiRootCtrl.uiGamePlayCtrl.uiCardView.usingCardItems.ConvertAll(item => item.GetCard().data);
            Assert.Contains((CardData)Get(game, "moveCardData"), hand);
            // Six cards in hand, each from the hero's starting set or the Move card, and Move
            // among them.
            Assert.Equal(6, hand.Count);
            Assert.All(hand, card => Assert.True(hero.cardsOfStartAct.Contains(card) || card.name == "Move"));
            Assert.Contains("Stage1_General", File.ReadAllText(Path.Combine(this.folder, "Save", "gameProgress.sav")));
            Assert.Contains("Tute_GeneralMove", File.ReadAllText(Path.Combine(this.folder, "Save", "tutorial.sav")));
        }

        [Fact]
        public void TheExampleInputPlayedThroughTheHostTurnsTheMusicDownInTheSavedOptionsAndQuits()
        {
            // The example script sits in the host folder, two levels above the data folder.
            var example = Path.Combine(Scenes.DataFolder, "..", "..", "host", "example.input");

            Assert.Equal(0, Program.Main(new[] { "--save", this.folder, "--input", example }));

            Assert.True(StandIn.QuitRequested);
            // The option change made by the script is checked in the saved file as a BGM value of
            // 0.3.
            Assert.Contains("\"bgmValue\": 0.3", File.ReadAllText(Path.Combine(this.folder, "Save", "option.sav")));
        }
    }
}
