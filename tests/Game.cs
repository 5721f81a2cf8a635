using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game fresh: saved data in a temporary file, the example's build settings,
/// then the scene loaded and its first frame run.
/// </summary>
public abstract class Game : IDisposable
{
    protected Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.GetTempFileName());
        PlayerPrefs.DeleteAll();
        Scenes.Register();
    }

    public void Dispose()
    {
        File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS"));
    }
}
