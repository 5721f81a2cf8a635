/*
 * Builds the tutorial scene around one TutorialManager. It starts with the event system, canvas,
 * mixer and menu clips, then the driving and scoring panels with their highlights, with only the
 * driving side active at first. The four scoring pages and the three demo strings decide what the
 * first texts show. Next it builds a demo car and takes its wheel containers and wheel visuals
 * from fixed child positions. Last come the steering wheel, the handbrake button and the two page
 * buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Tutorial scene: the self-driving demo car with its steering wheel and handbrake icon, the
/// driving and scoring views and the tutorial pages.
/// </summary>
public static class TutorialScene
{
    public static void Create()
    {
        Build.Object("EventSystem", null, typeof(EventSystem));
        Transform canvas = Build.Ui("Canvas", null).transform;
        var tutorial = Build.Manager<TutorialManager>();
        tutorial.masterMixer = Build.Mixer();
        tutorial.menuForward = Build.Clip("MenuForward");
        tutorial.menuBack = Build.Clip("MenuBack");
        tutorial.menuSelect = Build.Clip("MenuSelect");
        // trackCamera is stored as a GameObject, not as a Camera. The scoring camera starts
        // inactive.
        tutorial.trackCamera = Build.Object("TrackCamera", null, typeof(Camera));
        tutorial.scoringCamera = Build.Inactive(Build.Object("ScoringCamera", null, typeof(Camera)));
        tutorial.drivingPanel = Build.Ui("DrivingPanel", canvas);
        tutorial.scoringPanel = Build.Inactive(Build.Ui("ScoringPanel", canvas));
        tutorial.drivingHighlight = Build.Ui("DrivingHighlight", canvas);
        tutorial.scoringHighlight = Build.Inactive(Build.Ui("ScoringHighlight", canvas));
        tutorial.tutorialTitles = new[] { "ANGLE", "LINE", "SPEED", "STYLE" };
        // The number of pages follows tutorialTitles, which gives four pages here, and only the
        // first starts active.
        tutorial.tutorialTexts = new GameObject[tutorial.tutorialTitles.Length];

        for (int i = 0; i < tutorial.tutorialTexts.Length; i++)
        {
            tutorial.tutorialTexts[i] = Build.Ui("TutorialPage" + (i + 1), tutorial.scoringPanel.transform);
            tutorial.tutorialTexts[i].SetActive(i == 0);
        }

        tutorial.demoStrings = new[] { "TURN THE WHEEL TO STEER", "TAP THE HANDBRAKE TO START A DRIFT", "HOLD THE HANDBRAKE TO SLOW DOWN" };
        // The instruction starts on the first demo string. The scoring text starts on the first
        // title but is disabled.
        tutorial.instructionText = Build.Text("InstructionText", tutorial.drivingPanel.transform, tutorial.demoStrings[0]);
        tutorial.scoringText = Build.Text("ScoringText", tutorial.scoringPanel.transform, tutorial.tutorialTitles[0], false);
        tutorial.blinkText = Build.Text("BlinkText", canvas);

        // The demo car: a premium car, which carries its own wheel models.
        GameObject car = Cars.Car(16, Cars.Parts());
        car.name = "DemoCar";
        tutorial.vehicleTR = car.transform;
        tutorial.wheelContainers = new Transform[4];
        tutorial.wheelVisuals = new Transform[4];

        for (int i = 0; i < 4; i++)
        {
            // Children 2 to 5 are the wheel containers, as in the event scenes.
            tutorial.wheelContainers[i] = car.transform.GetChild(2 + i);
            // The visual is the grandchild of its container, so each container needs a child that
            // itself has a child, or GetChild throws.
            tutorial.wheelVisuals[i] = tutorial.wheelContainers[i].GetChild(0).GetChild(0);
        }

        // Both smoke effects are parented to the car, so they move with it.
        tutorial.particles = new[] { Build.Particles("SmokeLeft", car.transform), Build.Particles("SmokeRight", car.transform) };
        tutorial.wheelRT = Build.Image("SteeringWheel", tutorial.drivingPanel.transform, new Vector3(300, 300, 0)).rectTransform;

        // The handbrake icon is a held button; the page buttons pop and click when touched.
        Image handbrake = Build.Image("HandbrakeButton", tutorial.drivingPanel.transform, new Vector3(2200, 300, 0));
        var button = handbrake.gameObject.AddComponent<VirtualButton>();
        button.myImage = handbrake;
        // The image starts on the default sprite, and the button holds that same Sprite object.
        button.defaultSprite = handbrake.sprite = Build.Sprite("Handbrake");
        button.heldSprite = Build.Sprite("HandbrakeHeld");
        tutorial.handbrakeRT = handbrake.rectTransform;

        foreach (string name in new[] { "NextPageButton", "PreviousPageButton" })
        {
            GameObject pageButton = Build.Ui(name, tutorial.scoringPanel.transform, typeof(Image), typeof(AudioSource), typeof(PopButton), typeof(TouchSound));
            // Both page buttons play the same menuSelect clip.
            pageButton.GetComponent<TouchSound>().audioClip = tutorial.menuSelect;
        }
    }
}
