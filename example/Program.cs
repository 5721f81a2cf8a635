using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does what the Unity player does for the game's scripts. It registers the build
/// settings, loads MainMenu, then runs the commands typed on standard input (see Commands) and
/// quits at "quit" or at the end of input. "--platform Android" or "--platform IPhonePlayer" sets
/// Application.platform.
/// </summary>
public static class Program
{
    static void Main(string[] args)
    {
        int platform = Array.IndexOf(args, "--platform");

        if (platform >= 0 && platform + 1 < args.Length)
        {
            Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[platform + 1]);
        }

        Scenes.Register();
        SceneManager.LoadScene("MainMenu");

        // The load happens at the end of the first frame; the scene's first frame comes next.
        Engine.Step();
        Engine.Step();

        string line;

        while ((line = Console.ReadLine()) != null && Commands.Run(line))
        {
        }

        Engine.Quit();
    }
}
