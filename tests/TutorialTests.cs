/*
 * Checks the Tutorial scene's manager: demo instruction texts, the paged scoring tutorial,
 * switching between driving and scoring views, the handbrake pop, the blinking demo label, the
 * drift smoke, the demo car's wheels and the return to MainMenu. The constructor loads the scene
 * and finds the manager, and xUnit builds a new instance per test, so each test starts from a
 * freshly loaded scene. Pages and Shown turn active flags into strings of 0s and 1s so a whole
 * view is compared in one assert.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The Tutorial scene: demo texts, tutorial pages, the driving and scoring views, the
/// handbrake pop, the blinking label, the drift toggle and the way back to the main menu.
/// </summary>
public class TutorialTests : Game
{
    private TutorialManager tutorial;

    public TutorialTests()
    {
        Load("Tutorial");
        tutorial = Find<TutorialManager>("TutorialManager");
    }

    [Fact]
    public void DemoTextsAndTutorialPagesStepAndWrapBothWays()
    {
        // One NextText moves to the handbrake instruction; three reach the steering one.
        Run("TutorialManager NextText");
        Assert.Equal("TAP THE HANDBRAKE TO START A DRIFT", tutorial.instructionText.text);
        Run("TutorialManager NextText\nTutorialManager NextText");
        Assert.Equal("TURN THE WHEEL TO STEER", tutorial.instructionText.text);

        // From the first scoring page, going back wraps to the last, STYLE.
        Run("TutorialManager Scoring\nTutorialManager PreviousTutorialText");
        Assert.Equal("STYLE", tutorial.scoringText.text);
        Assert.Equal("0001", Pages());
        // Two steps forward wrap past the last page to the first and then on to LINE.
        Run("TutorialManager NextTutorialText\nTutorialManager NextTutorialText");
        Assert.Equal("LINE", tutorial.scoringText.text);
        Assert.Equal("0100", Pages());
        Run("TutorialManager PreviousTutorialText");
        Assert.Equal("ANGLE", tutorial.scoringText.text);
        Assert.Equal("1000", Pages());
    }

    [Fact]
    public void ScoringAndDrivingViewsSwapCamerasPanelsAndTexts()
    {
        Run("TutorialManager Scoring");
        // The scoring view turns on its camera, highlight and panel and hides the track camera;
        // the driving view is the reverse.
        Assert.Equal("011010", Shown());
        Assert.True(tutorial.scoringText.enabled && !tutorial.instructionText.enabled);
        Run("TutorialManager Driving");
        Assert.Equal("100101", Shown());
        Assert.True(!tutorial.scoringText.enabled && tutorial.instructionText.enabled);
    }

    [Fact]
    public void HandbrakePopsRedAndBigForAFifthOfASecondWhileTheDemoLabelBlinks()
    {
        var icon = tutorial.handbrakeRT.GetComponent<UnityEngine.UI.Image>();
        // At 0.46 s the blinking label is in its empty phase.
        Run("wait 0.46");
        Assert.Equal("", tutorial.blinkText.text);
        Run("TutorialManager PopHandbrake");
        Assert.Equal(new Vector3(1.25f, 1.25f, 1.25f), tutorial.handbrakeRT.localScale);
        Assert.Equal(Color.red, icon.color);
        Assert.Equal("SELF DRIVING DEMO", tutorial.blinkText.text);
        // Still red at 0.12 s and back to white and scale one by 0.16 s, so the pop ends between
        // those times.
        Run("wait 0.12");
        Assert.Equal(Color.red, icon.color);
        Run("wait 0.04");
        Assert.Equal(Vector3.one, tutorial.handbrakeRT.localScale);
        Assert.Equal(Color.white, icon.color);
        Run("wait 0.3");
        // 0.3 s later the label has blinked empty again.
        Assert.Equal("", tutorial.blinkText.text);
    }

    [Fact]
    public void DriftToggleStartsAndStopsTheDemoSmoke()
    {
        Run("TutorialManager ToggleDrift");
        // The drift flag and every particle system switch together.
        Assert.True(tutorial.drift && tutorial.particles.All(p => p.isPlaying));
        Run("TutorialManager ToggleDrift");
        Assert.True(!tutorial.drift && tutorial.particles.All(p => !p.isPlaying));
    }

    [Fact]
    public void FrontWheelsTurnAsFarWhateverTheDemoCarsHeading()
    {
        Run("wait 1");
        Assert.Equal(70, tutorial.wheelContainers[0].localEulerAngles.y, 1);
        // After turning the car to 90 degrees, wheelRT's world z reads 270 while both front wheel
        // containers keep 70 degrees locally, within one degree.
        tutorial.vehicleTR.rotation = Quaternion.Euler(0, 90, 0);
        Run("wait 1");
        Assert.Equal(270, tutorial.wheelRT.eulerAngles.z, 1);
        Assert.Equal(70, tutorial.wheelContainers[0].localEulerAngles.y, 1);
        Assert.Equal(70, tutorial.wheelContainers[1].localEulerAngles.y, 1);
    }

    [Fact]
    public void MainMenuButtonGoesBackWithTimeAndVolumeRestored()
    {
        // Silences the mixer and pauses time first, so the checks show MainMenu restores both.
        tutorial.masterMixer.SetFloat("MasterVol", -80);
        Time.timeScale = 0;
        Run("TutorialManager MainMenu\nwait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        tutorial.masterMixer.GetFloat("MasterVol", out float level);
        Assert.Equal(0, level);
    }

    private string Pages()
    {
        // One digit per tutorial page, 1 when active.
        return string.Concat(tutorial.tutorialTexts.Select(p => p.activeSelf ? "1" : "0"));
    }

    private string Shown()
    {
        // Digits in order: track camera, scoring camera, scoring highlight, driving highlight,
        // scoring panel, driving panel.
        return string.Concat(new[] { tutorial.trackCamera, tutorial.scoringCamera, tutorial.scoringHighlight, tutorial.drivingHighlight, tutorial.scoringPanel, tutorial.drivingPanel }.Select(g => g.activeSelf ? "1" : "0"));
    }
}
