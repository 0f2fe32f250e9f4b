using System;
using System.IO;
using System.Reflection;
using DrabeVan;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Survivor.Host
{
    /// <summary>
    /// What the game's two scenes hold, in place of Unity's scene files: the root components and the
    /// assets that carry data. Every other serialized field gets a blank placeholder from the engine
    /// stand-in when the scene wakes. Field values come from the data files beside the main code
    /// (001_Survivor/Data: Scenes/, Prefabs/, Assets/; see DataLoader), never from this code.
    /// </summary>
    public static class Scenes
    {
        /// <summary>001_Survivor/Data, found upwards from the program's folder: it plays the game's install folder.</summary>
        public static string DataFolder
        {
            get
            {
                for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
                {
                    string data = Path.Combine(dir, "001_Survivor", "Data");
                    if (Directory.Exists(data))
                    {
                        return data;
                    }
                }
                throw new DirectoryNotFoundException("001_Survivor/Data not found above " + AppContext.BaseDirectory);
            }
        }

        /// <summary>
        /// Does what the player's launch does before the first scene: the install folder is the working
        /// directory (a Linux or Windows player reads ./Localization from there) and holds the data and
        /// streaming-assets folders. Registers the scene builder. The save folder is the caller's.
        /// </summary>
        public static void Install()
        {
            string data = DataFolder;
            Directory.SetCurrentDirectory(data);
            Application.dataPath = data;
            Application.streamingAssetsPath = Path.Combine(data, "StreamingAssets");
            StandIn.SceneBuilder = Build;
            DataLoader.Clear();
        }

        public static void Build(string scene, LoadSceneMode mode)
        {
            if (scene == GameScenes.Main)
            {
                LocalizationDatabase localization = Asset<LocalizationDatabase>("LocalizationDatabase");
                localization.databases = new ScriptableObject[]
                {
                    Asset<StringDB_UI>("StringDB_UI"),
                    Asset<StringDB_General>("StringDB_General"),
                    Asset<StringDB_Murmur>("StringDB_Murmur"),
                    Asset<StringDB_CharaBeha>("StringDB_CharaBeha"),
                    Asset<StringDB_CardFlag>("StringDB_CardFlag"),
                    Asset<StringDB_CardType>("StringDB_CardType"),
                    Asset<StringDB_CharacterMurmur>("StringDB_CharacterMurmur"),
                };
                DataLoader.SceneObjects(scene, StandIn.SceneObject("MainController", typeof(MainController)));
            }
            else if (scene == GameScenes.GamePlay)
            {
                DataLoader.SceneObjects(scene, StandIn.SceneObject("GamePlayController", typeof(GamePlayController)));
            }
            else
            {
                Debug.LogError("[Scenes] No scene named " + scene);
                return;
            }
            StandIn.WakeScene();
        }

        /// <summary>True while the main menu waits for the player (UIMainMenuController's own playing state).</summary>
        public static bool AtMainMenu()
        {
            MainController main = MainController.instance;
            if (main == null || main.uiRootCtrl == null || main.uiRootCtrl.uiMainMenuCtrl == null)
            {
                return false;
            }
            FieldInfo playing = typeof(UIMainMenuController).GetField("isPlaying", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)playing.GetValue(main.uiRootCtrl.uiMainMenuCtrl);
        }

        /// <summary>An asset the scene holds, named NAME (see DataLoader): the one that a field of its type gets.</summary>
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = (T)DataLoader.Asset(typeof(T), name);
            StandIn.SceneAsset(asset);
            return asset;
        }
    }
}
