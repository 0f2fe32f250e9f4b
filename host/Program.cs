using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Survivor.Host
{
    /// <summary>
    /// The start: does Unity's part and no more. It loads the Main scene through SceneManager, steps
    /// frames at 30 per second of game time, prints the game's own log, and stops after the number of
    /// frames given, playing the player's actions from an input file once the menu is reached (see README.md).
    /// Usage: dotnet run --project host -- [FRAMES] [--save DIR] [--input FILE]
    /// Exit code: 0 when the main menu was reached, 1 when a script threw, 2 when the menu never came.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 300;
            PlayerInput input = null;
            string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Survivor");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--save" && i + 1 < args.Length)
                {
                    save = Path.GetFullPath(args[++i]);
                }
                else if (args[i] == "--input" && i + 1 < args.Length)
                {
                    try
                    {
                        input = new PlayerInput(args[++i]);
                    }
                    catch (Exception e) when (e is IOException || e is FormatException)
                    {
                        Console.Error.WriteLine("[Host] " + e.Message);
                        return 64;
                    }
                }
                else if (!int.TryParse(args[i], out frames) || frames < 0)
                {
                    Console.Error.WriteLine("usage: Host [FRAMES] [--save DIR] [--input FILE]");
                    return 64;
                }
            }
            Directory.CreateDirectory(save);
            Application.persistentDataPath = save;
            Scenes.Install();
            StandIn.ThrowExceptions = true;
            Console.WriteLine("[Host] save folder " + save + ", data folder " + Scenes.DataFolder + ", " + frames + " frames");

            int menuFrame = -1;
            try
            {
                SceneManager.LoadScene(GameScenes.Main);
                for (int frame = 1; frame <= frames && !StandIn.QuitRequested; frame++)
                {
                    StandIn.Step(1f / 30f);
                    if (menuFrame < 0 && Scenes.AtMainMenu())
                    {
                        menuFrame = frame;
                        Console.WriteLine("[Host] main menu reached at frame " + frame);
                        if (input != null)
                        {
                            input.Play();
                            frame += input.Frames;
                        }
                    }
                }
            }
            catch (FormatException e)
            {
                Console.Error.WriteLine("[Host] " + e.Message);
                return 64;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[Host] " + e);
                return 1;
            }
            if (menuFrame < 0)
            {
                Console.Error.WriteLine("[Host] the main menu was never reached");
                return 2;
            }
            Console.WriteLine(StandIn.QuitRequested ? "[Host] the game quit" : "[Host] stopped after " + frames + " frames");
            return 0;
        }
    }
}
