/*
 * Tests pausing, resuming and leaving an event. It runs scripted EventManager commands, then reads
 * Time.timeScale, the mixer's "MasterVol" level, the pause panel and the touch images, and the
 * private timer field read by reflection. The leaving test pauses first, so each exit must restore
 * time scale 1 and volume 0 as well as load the right scene; the last event of a track leads to
 * the next track, and the last event of all returns to MainMenu.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Pause and resume (time and mixer), restart, main menu and next event.
/// </summary>
public class EventFlowTests : Game
{
    [Fact]
    public void PauseFreezesTheRunAndMutesThenResumeCarriesOn()
    {
        Load("TheOval_Event_1");
        // The pause comes after 3 s of driving. During the 2 s wait that follows, the car's z and
        // the timer must not change.
        Run("EventManager Begin\nwait 3\nEventManager TogglePause");
        var manager = Find<EventManager>("EventManager");
        Transform car = GameObject.Find("Car1(Clone)").transform;
        float z = car.position.z;
        float timer = Timer(manager);
        Run("wait 2");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(-80, Level(manager.masterMixer));
        Assert.True(manager.pausePanel.activeSelf);
        Assert.False(manager.wheelImage.enabled || manager.brakeImage.enabled || manager.pauseImage.enabled);
        Assert.Equal(z, car.position.z);
        Assert.Equal(timer, Timer(manager));

        // After resuming, a 0.5 s wait must move the car more than 5 units and add 0.5–0.6 s to
        // the timer.
        Run("EventManager TogglePause\nwait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Level(manager.masterMixer));
        Assert.False(manager.pausePanel.activeSelf);
        Assert.True(manager.wheelImage.enabled && manager.brakeImage.enabled && manager.pauseImage.enabled);
        Assert.True(car.position.z > z + 5);
        Assert.InRange(Timer(manager), timer + 0.5f, timer + 0.6f);
    }

    [Theory]
    [InlineData("TheOval_Event_1", "Restart", "TheOval_Event_1")]
    [InlineData("TheOval_Event_1", "MainMenu", "MainMenu")]
    [InlineData("TheOval_Event_1", "NextEvent", "TheOval_Event_2")]
    [InlineData("Serpent_Event_5", "NextEvent", "Capital_Event_1")]
    [InlineData("Capital_Event_5", "NextEvent", "MainMenu")]
    public void PausedEventLeavesForItsSceneWithTimeAndSoundBack(string scene, string button, string next)
    {
        Load(scene);
        Run("EventManager Begin\nwait 2\nEventManager TogglePause");
        var manager = Find<EventManager>("EventManager");
        Run("EventManager " + button + "\nwait 0.1");
        Assert.Equal(next, SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Level(manager.masterMixer));

        // MainMenu has no EventManager or car. Only event scenes are checked for a fresh manager,
        // an open start panel and the car back near z 0.
        if (next != "MainMenu")
        {
            Assert.NotSame(manager, Find<EventManager>("EventManager"));
            Assert.True(GameObject.Find("StartPanel").activeSelf);
            Assert.InRange(GameObject.Find("Car1(Clone)").transform.position.z, -0.1f, 0.1f);
        }
    }

    private static float Level(AudioMixer mixer)
    {
        // GetFloat returns false for a parameter the mixer does not expose, which fails the
        // assertion.
        Assert.True(mixer.GetFloat("MasterVol", out float level));
        return level;
    }

    private static float Timer(EventManager manager)
    {
        return (float)typeof(EventManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
    }
}
