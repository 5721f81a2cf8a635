using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as the start does: saved data in a temporary file, the
/// example's build settings, no object left from an earlier test, the stand-ins as they start.
/// </summary>
public abstract class Game : IDisposable
{
    private readonly string prefsFile = Path.GetTempFileName();
    private readonly TextWriter console = Console.Out;

    /// <summary>
    /// What the game printed during the test.
    /// </summary>
    protected readonly StringWriter output = new StringWriter();

    protected Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefsFile);
        Scenes.Register();

        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>(true))
        {
            UnityEngine.Object.Destroy(t.gameObject);
        }

        Engine.Step();
        Time.timeScale = 1;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Advertisement.result = ShowResult.Finished;
        UnityPurchasing.testStorePays = false;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsFile);
    }

    /// <summary>
    /// Loads a scene as the start does: the load at the end of one frame, then its first frame.
    /// </summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// Runs the start's commands, one a line, each followed by one frame.
    /// </summary>
    protected static void Run(string commands)
    {
        foreach (string line in commands.Split('\n'))
        {
            Commands.Run(line);
        }
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }
}
