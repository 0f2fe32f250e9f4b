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
    }
}
