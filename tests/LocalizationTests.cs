/*
 * Checks language switching in LocalizationController against one UI string table built in memory
 * with source text for a single key. The language list and translations are JSON files written
 * under the temporary folder's Localization directory before Init. ResetLanguage must notify
 * listeners once per switch, whether or not a translation file exists.
 */
using DrabeVan;
using UnityEngine;
using Xunit;

namespace Survivor.Tests
{
    public class LocalizationTests : TestWorld
    {
        private LocalizationController CreateController()
        {
            var ui = ScriptableObject.CreateInstance<StringDB_UI>();
            ui.jsonFileName = "StringDB_UI";
            ui.datas.Add(new StringData("Start", "Start (source)", false, "Start (source)"));
            var database = ScriptableObject.CreateInstance<LocalizationDatabase>();
            // The controller reads its string tables from this database, which is put in its field
            // by reflection as a scene asset would.
            database.databases = new ScriptableObject[] { ui };
            var controller = new GameObject("Localization").AddComponent<LocalizationController>();
            Set(controller, "database", database);
            return controller;
        }

        [Fact]
        public void ResetLanguageLoadsThatLanguageAndTellsListenersOnce()
        {
            this.WriteFile("Localization/supportLanguage.json", "[{\"key\":\"eng\",\"value\":\"English\"},{\"key\":\"fra\",\"value\":\"Français\"}]");
            this.WriteFile("Localization/fra/StringDB_UI.json", "[{\"key\":\"Start\",\"value\":\"Commencer\"}]");
            var controller = this.CreateController();
            controller.Init();
            var told = 0;
            LocalizationController.OnUpdateLanguage listener = () => told++;
            controller.RegisterOnUpdateLanguage(listener);
            // The same delegate registered twice still gets one call, so the duplicate is not
            // added.
            controller.RegisterOnUpdateLanguage(listener);

            controller.ResetLanguage("fra");

            Assert.Equal(1, told);
            // The table's shared instance now returns the translated text from the language file.
            Assert.Equal("Commencer", StringDB_UI.instance.GetLocString("Start"));
            Assert.Equal("Français", controller.GetCurrentLanguageValue());
            Assert.Equal(2, controller.GetSupportLanguages().Count);
        }

        [Fact]
        public void AMissingLanguageFileKeepsTheSourceTextAndStillTellsListeners()
        {
            var controller = this.CreateController();
            controller.Init();
            var told = 0;
            controller.RegisterOnUpdateLanguage(() => told++);

            controller.ResetLanguage("deu");

            Assert.Equal(1, told);
            Assert.Equal("Start (source)", StringDB_UI.instance.GetLocString("Start"));
            // With no language list file, the current language name is empty.
            Assert.Equal(string.Empty, controller.GetCurrentLanguageValue());
        }
    }
}
