/*
 * Drives the tutorial scene, which has a self-driving demo and a scoring section with paged text.
 * In the demo, a steering-wheel graphic and the car's front wheels follow the demo car. Driving
 * and Scoring swap cameras, panels and highlights as matched pairs, and button callbacks cycle the
 * instruction strings and tutorial pages with wrap-around. Each frame, Update first rolls the
 * on-screen wheel from the car's yaw, then derives the front-wheel angle from that wheel, so the
 * wheels use this frame's steering. MainMenu resets the master volume and the time scale before
 * loading the main menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class TutorialManager : MonoBehaviour
{
    public AudioMixer masterMixer;

    private AudioSource myAudio;
    public AudioClip menuForward, menuBack, menuSelect;

    public GameObject trackCamera, scoringCamera;
    public GameObject drivingPanel, scoringPanel;
    public GameObject drivingHighlight, scoringHighlight;
    /// <summary>
    /// tutorialTitles is read with the same index as tutorialTexts, so it needs at least as many
    /// entries.
    /// </summary>
    public GameObject[] tutorialTexts;
    public string[] tutorialTitles;
    private int tutorialIndex;

    public string[] demoStrings;
    /// <summary>
    /// Starts at 0, and NextText advances before reading, so the first call shows the second
    /// string.
    /// </summary>
    private int stringIndex;

    public Text instructionText;

    public Text scoringText, blinkText;

    public Transform[] wheelContainers, wheelVisuals;

    public ParticleSystem[] particles;
    private bool particlesOn;

    //UI elements for animating wheels in canvas
    public RectTransform wheelRT;
    public Transform vehicleTR;

    //UI elements for handbrake icon pop
    public RectTransform handbrakeRT;
    private Image handbrakeImage;
    /// <summary>
    /// Captured once in Start; RestoreScale always returns to it, so overlapping pops cannot leave
    /// the icon enlarged.
    /// </summary>
    private Vector3 startScale;

    //Tire trail object for the demo car's wheels
    public GameObject tireTrail;

    //Store drift value for use in UpdateWheelVisuals
    [HideInInspector]
    public bool drift;

    private void Start() {
        myAudio = GetComponent<AudioSource>();

        handbrakeImage = handbrakeRT.GetComponent<Image>();
        startScale = handbrakeRT.localScale;

        StartCoroutine(BlinkText());
    }

    IEnumerator BlinkText() {
        // The loop never exits on its own; it ends only when the object is disabled or destroyed.
        while (true) {
            blinkText.text = string.Empty;
            // WaitForSeconds uses scaled time, so the blink follows Time.timeScale; a full
            // blank-then-text cycle takes one second.
            yield return new WaitForSeconds(0.5f);
            blinkText.text = "SELF DRIVING DEMO";
            yield return new WaitForSeconds(0.5f);
        }
    }

    void Update()
    {
        //Animate the wheel
        Quaternion targetRotation = Quaternion.Euler(0, 0, (vehicleTR.eulerAngles.y * -1));
        // The wheel graphic rolls opposite to the car's yaw, so a heading of 30 degrees targets a
        // roll of -30. The Slerp factor deltaTime*10 covers about a sixth of the remaining gap per
        // frame at 60 fps, so the wheel eases instead of snapping.
        wheelRT.rotation = Quaternion.Slerp(wheelRT.rotation, targetRotation, Time.deltaTime * 10);

        UpdateWheelVisuals();
    }

    //Turn drift on and off for demo mode
    public void ToggleDrift() {
        // Starts or stops every drift particle system to match the new state.
        if (!drift) {
            drift = true;

            for (int i = 0; i < particles.Length; i++) {
                particles[i].Play();
            }
        }
        else {
            drift = false;

            for (int i = 0; i < particles.Length; i++) {
                particles[i].Stop();
            }
        }
    }

    //Manage wheel visuals
    void UpdateWheelVisuals() {
        //Rotate wheels - always look forward
        for (int i = 0; i < wheelVisuals.Length; i++) {
            // Each wheel turns 10 degrees per frame, not scaled by deltaTime, so the spin speed
            // follows the frame rate.
            wheelVisuals[i].Rotate(Vector3.right * 10);
        }

        //Rotate wheels - match target towards updated wheel position
        //Reverse the curent rotation of controlWheels, set Euler to rotate around y axis (make sure to account for local rotation with forward)
        Quaternion eulerAngle = Quaternion.Euler(0, -wheelRT.eulerAngles.z + 90, 0);

        //Cache angle measurement
        float angle = GetSignedAngle(vehicleTR.rotation, eulerAngle, Vector3.up);

        //"Amplify" the angle to make visible changes
        angle *= 4;

        //Handle left turn reverse drift
        if (drift) {
            // Worked example: a signed angle of 12 becomes 48 after amplifying, or -48 while
            // drifting. An angle of 20 becomes 80 or -80, which the clamp then holds to 70 or -70.
            angle *= -1;
        }

        //Don't let wheels make a 360 turn
        angle = Mathf.Clamp(angle, -70, 70);

        //Create a new Quaternion to rotate the wheels towards
        Quaternion targetAngle = Quaternion.Euler(0, angle, 0);

        //Set the rotation of each wheel local container
        wheelContainers[0].localRotation = Quaternion.RotateTowards(wheelContainers[0].localRotation, targetAngle, 5f);
        // Both front containers share the target and turn at most 5 degrees per frame, so going
        // from 0 to 70 takes 14 frames.
        wheelContainers[1].localRotation = Quaternion.RotateTowards(wheelContainers[1].localRotation, targetAngle, 5f);
    }

    //Calculate angle between 2 quaternion's axes
    public static float GetSignedAngle(Quaternion A, Quaternion B, Vector3 axis) {
        float angle = 0f;
        Vector3 axis2 = Vector3.zero;
        (B * Quaternion.Inverse(A)).ToAngleAxis(out angle, out axis2);

        // ToAngleAxis gives a positive angle about some axis; if that axis points more than 90
        // degrees away from the given axis, the rotation counts as negative.
        if (Vector3.Angle(axis, axis2) > 90f) {
            angle = 0f - angle;
        }
        // DeltaAngle folds the result into -180 to 180; for example, 270 becomes -90.
        return Mathf.DeltaAngle(0f, angle);
    }

    //Cycle through driving demo strings and update UI text
    public void NextText() {
        ++stringIndex;

        // Stepping past the last string wraps back to index 0.
        if (stringIndex > demoStrings.Length - 1) {
            stringIndex = 0;
        }

        instructionText.text = demoStrings[stringIndex];
    }

    //Update Tutorial UI text when the user clicks forward or back
    public void NextTutorialText() {
        // The current page is hidden before the index moves, so only one page is ever active;
        // after the last page the index wraps to the first.
        tutorialTexts[tutorialIndex].SetActive(false);
        ++tutorialIndex;

        if (tutorialIndex > tutorialTexts.Length - 1) {
            tutorialIndex = 0;
        }

        scoringText.text = tutorialTitles[tutorialIndex];
        tutorialTexts[tutorialIndex].SetActive(true);

        //SFX
        myAudio.clip = menuSelect;
        myAudio.Play();
    }

    public void PreviousTutorialText() {
        tutorialTexts[tutorialIndex].SetActive(false);
        --tutorialIndex;

        // Going back from the first page wraps to the last one.
        if (tutorialIndex < 0) {
            tutorialIndex = tutorialTexts.Length - 1;
        }

        scoringText.text = tutorialTitles[tutorialIndex];
        tutorialTexts[tutorialIndex].SetActive(true);

        //SFX
        myAudio.clip = menuSelect;
        myAudio.Play();
    }

    //Handbrake icon "Pop" effect
    public void PopHandbrake() {
        // Grows each axis by 0.25 from the start scale, so 1 becomes 1.25, and the icon stays red
        // until RestoreScale runs 0.2 seconds later.
        handbrakeRT.localScale = new Vector3(startScale.x + 0.25f, startScale.y + 0.25f, startScale.z + 0.25f);
        handbrakeImage.color = Color.red;
        StartCoroutine(RestoreScale());   
    }

    //Restore scale back to start
    IEnumerator RestoreScale() {
        yield return new WaitForSeconds(0.2f);
        handbrakeImage.color = Color.white;
        handbrakeRT.localScale = startScale;
    }

    //Switch to scoring UI
    public void Scoring() {
        // Swaps every driving element for its scoring counterpart; Driving does the exact reverse,
        // so any new element must be added to both methods.
        trackCamera.SetActive(false);
        scoringCamera.SetActive(true);
        scoringHighlight.SetActive(true);
        drivingHighlight.SetActive(false);
        scoringPanel.SetActive(true);
        drivingPanel.SetActive(false);
        scoringText.enabled = true;
        instructionText.enabled = false;

        //SFX
        myAudio.clip = menuForward;
        myAudio.Play();
    }

    //Switch to driving demo UI
    public void Driving() {
        trackCamera.SetActive(true);
        scoringCamera.SetActive(false);
        scoringHighlight.SetActive(false);
        drivingHighlight.SetActive(true);
        scoringPanel.SetActive(false);
        drivingPanel.SetActive(true);
        scoringText.enabled = false;
        instructionText.enabled = true;

        //SFX
        myAudio.clip = menuForward;
        myAudio.Play();
    }

    //Navigate to main menu
    public void MainMenu() {
        myAudio.clip = menuBack;
        myAudio.Play();

        //Reset master volume
        masterMixer.SetFloat("MasterVol", 0);

        // Time.timeScale carries across scene loads, so it is reset to 1 before the main menu
        // loads.
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
    }
}
