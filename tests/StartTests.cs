using System.IO;
using Survivor.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Survivor.Tests
{
    public class StartTests : TestWorld
    {
        [Fact]
        public void FreshStartWritesOptionsAndANewRunLoadsEnglishAndReachesTheMainMenu()
        {
            Scenes.Install();
            SceneManager.LoadScene(GameScenes.Main);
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
        public void TheExampleInputPlayedThroughTheHostTurnsTheMusicDownInTheSavedOptionsAndQuits()
        {
            var example = Path.Combine(Scenes.DataFolder, "..", "..", "host", "example.input");

            Assert.Equal(0, Program.Main(new[] { "--save", this.folder, "--input", example }));

            Assert.True(StandIn.QuitRequested);
            Assert.Contains("\"bgmValue\": 0.3", File.ReadAllText(Path.Combine(this.folder, "Save", "option.sav")));
        }
    }
}
