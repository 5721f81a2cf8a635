/*
 * Follows the music player that MainMenu creates through its fade-in, the start and finish of an
 * event, scene changes and quitting. The same MusicManager(Clone) object is compared by identity
 * across loads to show it persists, and volumes are checked within ranges at half-second waits
 * because the fades are timed.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Music: one random loop started by the main menu, faded in, faded off at Begin, on
/// again at the finish, kept across scenes, restarted on a scene change if stopped; quitting
/// resets the session counters.
/// </summary>
public class MusicTests : Game
{
    [Fact]
    public void MenuLoopFadesInCarriesIntoTheEventFadesOffAtBeginAndReturnsAtTheFinish()
    {
        Load("MainMenu");
        GameObject music = GameObject.Find("MusicManager(Clone)");
        var source = music.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.loop);
        Assert.Contains(source.clip, music.GetComponent<MusicManager>().loops);
        // Volume starts near zero, is about half after 0.5 s and full after 1.1 s, a fade of about
        // one second.
        Assert.InRange(source.volume, 0, 0.1f);
        Run("wait 0.5");
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Run("wait 0.6");
        Assert.InRange(source.volume, 1, 1.05f);

        Load("TheOval_Event_1");
        Assert.Same(music, GameObject.Find("MusicManager(Clone)"));
        Assert.True(source.isPlaying);
        Assert.InRange(source.volume, 1, 1.05f);
        Run("EventManager Begin\nwait 0.5");
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Run("wait 0.6");
        Assert.False(source.isPlaying);
        // About 1.1 s after Begin the fade has reached zero and the loop is stopped.
        Assert.Equal(0, source.volume);

        Run("wait 0.5");
        // EventFinished is called directly; 1.1 s later the loop plays again at full volume.
        Find<EventManager>("EventManager").EventFinished();
        Run("wait 1.1");
        Assert.True(source.isPlaying && source.loop);
        Assert.InRange(source.volume, 1, 1.05f);
    }

    [Fact]
    public void StoppedMusicRestartsOnASceneChangeAndTheMenuAddsNoSecondPlayer()
    {
        Load("MainMenu");
        var source = GameObject.Find("MusicManager(Clone)").GetComponent<AudioSource>();
        Load("TheOval_Event_1");
        Run("EventManager Begin\nwait 1.2");
        Assert.False(source.isPlaying);
        // Restart loads the event again while the music is stopped, so it starts over and is
        // mid-fade at 0.5 s.
        Run("EventManager Restart\nwait 0.5");
        Assert.True(source.isPlaying);
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Run("EventManager MainMenu\nwait 0.1");
        // Passing true also counts inactive objects, so a second, hidden player would fail the
        // check.
        Assert.Single(Object.FindObjectsOfType<MusicManager>(true));
    }

    [Fact]
    public void QuitResetsTheSessionAndInterstitialCounters()
    {
        Load("MainMenu");
        Load("TheOval_Event_1");
        Load("TheOval_Event_2");
        // Two event loads count two sessions and two interstitial steps, while the MainMenu load
        // counts neither.
        Assert.Equal(2, PlayerPrefs.GetInt("sessions"));
        Assert.Equal(2, PlayerPrefs.GetInt("interstitialCount"));
        Engine.Quit();
        Assert.Equal(0, PlayerPrefs.GetInt("sessions"));
        Assert.Equal(0, PlayerPrefs.GetInt("interstitialCount"));
    }
}
