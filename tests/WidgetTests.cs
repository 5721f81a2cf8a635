/*
 * Tests load the Tutorial scene, drive button presses, releases and waits through scripted Run
 * commands, and then check each button's scale, sprite and logged haptics.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : Game
{
    [Fact]
    public void HandbrakeButtonGrowsWhilePressedAndShowsItsHeldSpriteAfterSixTenths()
    {
        Load("Tutorial");
        Image image = Find<Image>("HandbrakeButton");
        Run("press HandbrakeButton");
        Assert.Equal(1.12f, image.transform.localScale.x);
        Run("wait 0.5");
        Assert.Equal("Handbrake", image.sprite.name);
        // The held sprite appears only after 0.6 seconds of holding in total, so at 0.5 seconds
        // the plain sprite must still show.
        Run("wait 0.1");
        Assert.Equal("HandbrakeHeld", image.sprite.name);
        Run("release HandbrakeButton");
        Assert.Equal("Handbrake", image.sprite.name);
        Assert.Equal(1f, image.transform.localScale.x);
    }

    [Fact]
    public void PageButtonsPopAndClickWhileTouched()
    {
        Load("Tutorial");
        Run("TutorialManager Scoring");
        Transform button = GameObject.Find("NextPageButton").transform;
        // Clearing the captured output first means the haptic check only sees text logged by this
        // press.
        output.GetStringBuilder().Clear();
        Run("press NextPageButton");
        // The comparison allows for float error up to four decimal places.
        Assert.Equal(1.02f, button.localScale.x, 4);
        Assert.Contains("Haptic: Selection", output.ToString());
        Run("release NextPageButton");
        Assert.Equal(1f, button.localScale.x);
    }
}
