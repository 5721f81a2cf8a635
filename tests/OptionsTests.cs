/*
 * Checks the sound and music level buttons: each tap is saved, set on the audio mixer and shown by
 * enabling one of three labels. Levels 2, 1 and 0 map to 0, -10 and -80 dB.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : MenuGame
{
    /// <summary>
    /// Label names indexed by level, so level 0 enables each group's Off text.
    /// </summary>
    private static readonly string[] labels = { "Off", "Low", "Normal" };

    private static float Level(string parameter)
    {
        // GetFloat must find the exposed parameter; a missing one fails the assert instead of
        // returning a default level.
        Assert.True(Find<OptionsManager>("OptionsManager").masterMixer.GetFloat(parameter, out float level));
        return level;
    }

    [Fact]
    public void LevelsAreSavedAndSetOnTheMixerAgainAtTheNextLoad()
    {
        Menu();
        // From the default 2, one sfx tap gives 1 and two music taps give 0.
        Run("MenuManager OptionsMenu\nwait 0.5\nOptionsManager ChangeSfx\nOptionsManager ChangeMusic\nOptionsManager ChangeMusic");
        Assert.Equal(1, PlayerPrefs.GetInt("sfx_volume"));
        Assert.Equal(0, PlayerPrefs.GetInt("music_volume"));
        // Reloading shows the saved levels are applied to the mixer and labels at startup.
        Load("MainMenu");
        Assert.Equal(-10, Level("SFXVol"));
        Assert.Equal(-80, Level("MusicVol"));
        Assert.True(Find<Text>("SoundLowText").enabled);
        Assert.True(Find<Text>("MusicOffText").enabled);
        Assert.False(Find<Text>("MusicNormalText").enabled);
    }

    /// <summary>
    /// Each tap steps a level down from 2 and wraps from 0 back to 2: mixer 0, -10, -80 dB.
    /// </summary>
    [Theory]
    [InlineData(1, 1, -10)]
    [InlineData(2, 0, -80)]
    [InlineData(3, 2, 0)]
    public void EachTapStepsTheLevelDownAndWraps(int taps, int level, float decibels)
    {
        Menu();

        for (int i = 0; i < taps; i++)
        {
            Run("OptionsManager ChangeSfx\nOptionsManager ChangeMusic");
        }

        Assert.Equal(level, PlayerPrefs.GetInt("sfx_volume"));
        Assert.Equal(level, PlayerPrefs.GetInt("music_volume"));
        Assert.Equal(decibels, Level("SFXVol"));
        Assert.Equal(decibels, Level("MusicVol"));

        for (int i = 0; i < 3; i++)
        {
            // Only the current level's label may be enabled in each group.
            Assert.Equal(i == level, Find<Text>("Sound" + labels[i] + "Text").enabled);
            Assert.Equal(i == level, Find<Text>("Music" + labels[i] + "Text").enabled);
        }
    }
}
