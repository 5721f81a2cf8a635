/*
 * Lets the player preview and buy paint, wheel, hood and spoiler changes for the car currently
 * picked in CarSelector. StartCustomize binds to that car's Customize and must run before the mode
 * or cycle methods, which all dereference it. The mode methods switch the highlight and reset the
 * car through RestoreVehicle. CycleLeft and CycleRight swap in live previews and show the buy
 * button only when the option differs from the committed one and the coin balance is at least 500.
 * ConfirmPurchase writes the previewed choice both to PlayerPrefs and to the Customize fields, so
 * later restores keep it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

//A very rudimentary interface to navigating and selecting various customizations for the player's currently selected vehicle
//Little effort has been placed in this to make it clean or readable.
public class CustomizeSelector : MonoBehaviour {
    //Selection Management
    private PreviewMode currMode;
    /// <summary>
    /// True only between StartCustomize and StopCustomize; the cycle methods return early
    /// otherwise, while the mode methods do not check it.
    /// </summary>
    private bool canCycle;
    public GameObject paintHighlight;
    public GameObject wheelHighlight;
    public GameObject spoilerHighlight;
    public GameObject hoodHighlight;
    /// <summary>
    /// Each mode method hides this before replacing it, so only one highlight is on at a time.
    /// </summary>
    private GameObject activeHighlight;

    //Confirm buy button
    public GameObject buyButton;

    public Text confirmPriceText;

    //Customization Management
    private CarSelector carSelector;
    private Customize currCustomize;
    private RotateCar rotator;
    private MenuManager menuManager;
    private PurchaseManager purchaseManager;

    //Paint Management
    public Color[] availableColors; //An array of the available colors for cars. Note that you can make this a list if you'd like
    /// <summary>
    /// Reset to the committed color on start and on every mode change; newly spawned hoods and
    /// spoilers take this tint so a part swap keeps the paint being previewed.
    /// </summary>
    private Color previewColor; //Serves as a tint for all parts of the car

    //Save Management
    private int colorIndex; //Index in the above array for car color (primary)
    /// <summary>
    /// None of these indices is reset on start or on a mode change, so cycling resumes from the
    /// last position, possibly one reached on another car.
    /// </summary>
    private int wheelIndex;
    private int spoilerIndex;
    private int hoodIndex;

    // Audio
    private AudioSource myAudio;
    public AudioClip cycleBeep;
    public AudioClip modeBeep;

    private void Start () {
        currMode = PreviewMode.Paint;
        activeHighlight = paintHighlight;
        // Paint is the starting mode, so its highlight is the first one shown.
        activeHighlight.SetActive (true);
        carSelector = FindObjectOfType<CarSelector> (); //This is bad practice
        rotator = FindObjectOfType<RotateCar> ();
        menuManager = FindObjectOfType<MenuManager> ();
        purchaseManager = FindObjectOfType<PurchaseManager> ();
        myAudio = GetComponent<AudioSource> ();

        // The achievement is reported at 100% only if all four bought flags already exist when
        // this starts.
        if (PlayerPrefs.HasKey ("boughtPaint") && PlayerPrefs.HasKey ("boughtWheels") && PlayerPrefs.HasKey ("boughtHood") && PlayerPrefs.HasKey ("boughtSpoiler")) {
            Social.ReportProgress ("ACHIEVEMENT_ALL_GARAGE_PURCHASES_ID", 100.0f, null); // All purchases in the garage
        }
    }

    public void StartCustomize () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        // Takes the Customize from the CarSelector's carPrefabs entry at its current index.
        currCustomize = carSelector.carPrefabs[carSelector.index].GetComponent<Customize> ();
        previewColor = currCustomize.primaryDef;
        // Fixed at 500, the same amount the buy-button checks compare the balance against.
        confirmPriceText.text = "500";
        buyButton.SetActive (false);
        canCycle = true;

        // Each mode has its own camera angle on the car.
        switch (currMode) {
            case PreviewMode.Paint:
                rotator.RotateView ();
                break;
            case PreviewMode.Wheel:
                rotator.SideView ();
                break;
            case PreviewMode.Hood:
                rotator.FrontView ();
                break;
            case PreviewMode.Spoiler:
                rotator.RearView ();
                break;
        }
    }

    public void StopCustomize () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        canCycle = false;
        // Throws away any preview the player did not buy.
        currCustomize.RestoreVehicle ();
    }

    public void CycleLeft () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        // The haptic still fires when cycling is disabled.
        if (!canCycle) {
            return;
        }

        myAudio.clip = cycleBeep;
        myAudio.Play ();

        switch (currMode) {
            case PreviewMode.Paint:
                CycleColorLeft ();
                break;
            case PreviewMode.Wheel:
                CycleWheelLeft ();
                break;
            case PreviewMode.Hood:
                CycleHoodLeft ();
                break;
            case PreviewMode.Spoiler:
                CycleSpoilerLeft ();
                break;
        }
    }

    public void CycleRight () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        if (!canCycle) {
            return;
        }

        myAudio.clip = cycleBeep;
        myAudio.Play ();

        switch (currMode) {
            case PreviewMode.Paint:
                CycleColorRight ();
                break;
            case PreviewMode.Wheel:
                CycleWheelRight ();
                break;
            case PreviewMode.Hood:
                CycleHoodRight ();
                break;
            case PreviewMode.Spoiler:
                CycleSpoilerRight ();
                break;
        }
    }

    public void PaintMode () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        myAudio.clip = modeBeep;
        myAudio.Play ();

        activeHighlight.SetActive (false);
        currMode = PreviewMode.Paint;
        activeHighlight = paintHighlight;
        activeHighlight.SetActive (true);
        buyButton.SetActive (false);

        // Leaving a mode discards its unbought preview before the new mode starts.
        currCustomize.RestoreVehicle ();
        previewColor = currCustomize.primaryDef;
    }

    public void WheelMode () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        myAudio.clip = modeBeep;
        myAudio.Play ();

        activeHighlight.SetActive (false);
        currMode = PreviewMode.Wheel;
        activeHighlight = wheelHighlight;
        activeHighlight.SetActive (true);
        buyButton.SetActive (false);

        currCustomize.RestoreVehicle ();
        previewColor = currCustomize.primaryDef;
    }

    public void SpoilerMode () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        myAudio.clip = modeBeep;
        myAudio.Play ();

        activeHighlight.SetActive (false);
        currMode = PreviewMode.Spoiler;
        activeHighlight = spoilerHighlight;
        activeHighlight.SetActive (true);
        buyButton.SetActive (false);

        currCustomize.RestoreVehicle ();
        previewColor = currCustomize.primaryDef;
    }

    public void HoodMode () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        myAudio.clip = modeBeep;
        myAudio.Play ();

        activeHighlight.SetActive (false);
        currMode = PreviewMode.Hood;
        activeHighlight = hoodHighlight;
        activeHighlight.SetActive (true);
        buyButton.SetActive (false);

        currCustomize.RestoreVehicle ();
        previewColor = currCustomize.primaryDef;
    }

    //Color cycling/////////////////////////////////////////////////////////////////////////////////////////////////
    public void CycleColorLeft () {
        // Wraps to the last color: with 5 colors, index 0 becomes -1 and then 4.
        colorIndex--;

        if (colorIndex < 0) {
            colorIndex = availableColors.Length - 1;
        }

        // The body, hood and spoiler are all tinted so the whole car shows the candidate color.
        currCustomize.bodyRenderer.material.SetColor ("_PriColor", availableColors[colorIndex]);
        currCustomize.hoodRenderer.material.SetColor ("_PriColor", availableColors[colorIndex]);
        currCustomize.spoilerRenderer.material.SetColor ("_PriColor", availableColors[colorIndex]);

        previewColor = availableColors[colorIndex];

        // Comparing hex strings compares 8-bit RGB only, ignoring alpha and small float
        // differences.
        string hex = ColorToHex (previewColor);
        string hexOriginal = ColorToHex (currCustomize.primaryDef);
        // The buy button appears only for a color that differs from the committed one and is
        // affordable.
        if (hex != hexOriginal && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }
    }

    public void CycleColorRight () {
        colorIndex++;

        // Wraps to the first color: with 5 colors, index 4 becomes 5 and then 0.
        if (colorIndex > availableColors.Length - 1) {
            colorIndex = 0;
        }

        currCustomize.bodyRenderer.material.SetColor ("_PriColor", availableColors[colorIndex]);
        currCustomize.hoodRenderer.material.SetColor ("_PriColor", availableColors[colorIndex]);
        currCustomize.spoilerRenderer.material.SetColor ("_PriColor", availableColors[colorIndex]);

        previewColor = availableColors[colorIndex];

        string hex = ColorToHex (previewColor);
        string hexOriginal = ColorToHex (currCustomize.primaryDef);
        if (hex != hexOriginal && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }
    }

    //Convert Color32 to Hex string
    private string ColorToHex (Color32 color) {
        // Same format Customize uses, so the string saved here is one that Customize.HexToColor
        // reads back.
        string hex = color.r.ToString ("X2") + color.g.ToString ("X2") + color.b.ToString ("X2");
        return hex;
    }

    //Wheel cycling/////////////////////////////////////////////////////////////////////////////////////////////////
    public void CycleWheelLeft () {
        wheelIndex--;
        // The upper bound catches an index left over from a car with more wheel styles, e.g. index
        // 5 with 3 prefabs becomes 4 and then resets to 2.
        if (wheelIndex < 0 || wheelIndex > currCustomize.wheelPrefabs.Length - 1) {
            wheelIndex = currCustomize.wheelPrefabs.Length - 1;
        }
        // Every wheel point is rebuilt so all wheels match.
        for (int i = 0; i < currCustomize.wheelVisuals.Length; i++) {
            Transform child = currCustomize.wheelVisuals[i].GetChild (0);
            Destroy (child.gameObject);
            Instantiate (currCustomize.wheelPrefabs[wheelIndex], currCustomize.wheelVisuals[i]);
        }

        // Compared against the committed style index, not against the previous preview.
        if (wheelIndex != currCustomize.wheelStyleDef && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }
    }

    public void CycleWheelRight () {
        wheelIndex++;
        // Any index past the end, including one left over from another car, restarts at 0.
        if (wheelIndex > currCustomize.wheelPrefabs.Length - 1) {
            wheelIndex = 0;
        }
        for (int i = 0; i < currCustomize.wheelVisuals.Length; i++) {
            Transform child = currCustomize.wheelVisuals[i].GetChild (0);
            Destroy (child.gameObject);
            Instantiate (currCustomize.wheelPrefabs[wheelIndex], currCustomize.wheelVisuals[i]);
        }

        if (wheelIndex != currCustomize.wheelStyleDef && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }
    }

    //Hood cycle/////////////////////////////////////////////////////////////////////////////////////////////////
    public void CycleHoodLeft () {
        hoodIndex--;
        // Same range rule as the wheels: out-of-range indices restart at the last hood.
        if (hoodIndex < 0 || hoodIndex > currCustomize.hoodPrefabs.Length - 1) {
            hoodIndex = currCustomize.hoodPrefabs.Length - 1;
        }
        Transform child = currCustomize.hoodVisual.GetChild (0);
        Destroy (child.gameObject);
        GameObject addedHood = Instantiate (currCustomize.hoodPrefabs[hoodIndex], currCustomize.hoodVisual);
        // Replacing the reference means a later paint preview tints this new hood, not the
        // destroyed one.
        currCustomize.hoodRenderer = addedHood.GetComponent<MeshRenderer> ();
        // Uses the preview tint, not the committed color, so the paint stays consistent across the
        // swap.
        currCustomize.hoodRenderer.material.SetColor ("_PriColor", previewColor);

        if (hoodIndex != currCustomize.hoodStyleDef && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }
    }

    public void CycleHoodRight () {
        hoodIndex++;
        if (hoodIndex > currCustomize.hoodPrefabs.Length - 1) {
            hoodIndex = 0;
        }
        Transform child = currCustomize.hoodVisual.GetChild (0);
        Destroy (child.gameObject);
        GameObject addedHood = Instantiate (currCustomize.hoodPrefabs[hoodIndex], currCustomize.hoodVisual);
        currCustomize.hoodRenderer = addedHood.GetComponent<MeshRenderer> ();
        currCustomize.hoodRenderer.material.SetColor ("_PriColor", previewColor);

        if (hoodIndex != currCustomize.hoodStyleDef && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }
    }

    //Spoiler cycling/////////////////////////////////////////////////////////////////////////////////////////////////
    public void CycleSpoilerLeft () {
        spoilerIndex--;
        // An index below zero or beyond this car's spoiler count resets to the last spoiler.
        if (spoilerIndex < 0 || spoilerIndex > currCustomize.spoilerPrefabs.Length - 1) {
            spoilerIndex = currCustomize.spoilerPrefabs.Length - 1;
        }
        Transform child = currCustomize.spoilerVisual.GetChild (0);
        Destroy (child.gameObject);
        GameObject addedSpoiler = Instantiate (currCustomize.spoilerPrefabs[spoilerIndex], currCustomize.spoilerVisual);
        // Updated so paint cycling and RestoreVehicle reach the live spoiler.
        currCustomize.spoilerRenderer = addedSpoiler.GetComponent<MeshRenderer> ();
        currCustomize.spoilerRenderer.material.SetColor ("_PriColor", previewColor);

        if (spoilerIndex != currCustomize.spoilerStyleDef && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }

    }

    public void CycleSpoilerRight () {
        spoilerIndex++;
        // Overflow or a leftover index from another car wraps to the first spoiler.
        if (spoilerIndex > currCustomize.spoilerPrefabs.Length - 1) {
            spoilerIndex = 0;
        }
        Transform child = currCustomize.spoilerVisual.GetChild (0);
        Destroy (child.gameObject);
        GameObject addedSpoiler = Instantiate (currCustomize.spoilerPrefabs[spoilerIndex], currCustomize.spoilerVisual);
        currCustomize.spoilerRenderer = addedSpoiler.GetComponent<MeshRenderer> ();
        currCustomize.spoilerRenderer.material.SetColor ("_PriColor", previewColor);

        if (spoilerIndex != currCustomize.spoilerStyleDef && purchaseManager.coinBalance >= 500) {
            buyButton.SetActive (true);
        } else {
            buyButton.SetActive (false);
        }

    }

    ///Selection!/////////////////////////////////////////////////////////////////////////////////////////////////
    //There are a ton of checks and inelegant things in this section
    public void Select () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        // Every mode does the same thing here: it marks the purchase as a customization before
        // opening the confirm menu.
        switch (currMode) {
            case PreviewMode.Paint:
                purchaseManager.purchaseType = PurchaseManager.PurchaseType.Customization;
                menuManager.ConfirmMenu ();
                break;
            case PreviewMode.Wheel:
                purchaseManager.purchaseType = PurchaseManager.PurchaseType.Customization;
                menuManager.ConfirmMenu ();
                break;
            case PreviewMode.Hood:
                purchaseManager.purchaseType = PurchaseManager.PurchaseType.Customization;
                menuManager.ConfirmMenu ();
                break;
            case PreviewMode.Spoiler:
                purchaseManager.purchaseType = PurchaseManager.PurchaseType.Customization;
                menuManager.ConfirmMenu ();
                break;
        }
    }

    public void ConfirmPurchase () {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSTriggerHaptics (MoreMountains.NiceVibrations.HapticTypes.Selection);
        // Writes both the saved key and the Customize field, so the next RestoreVehicle, for
        // example on a mode change, shows the bought option instead of the old one.
        switch (currMode) {
            case PreviewMode.Paint:
                // Stored as RGB hex so the car's next Awake can parse it.
                PlayerPrefs.SetString ("car_" + currCustomize.carIndex + "_primary", ColorToHex (previewColor));
                currCustomize.primaryDef = previewColor;
                buyButton.SetActive (false);

                // Each flag is set once; Start checks all four for the achievement.
                if (!PlayerPrefs.HasKey ("boughtPaint")) {
                    PlayerPrefs.SetInt ("boughtPaint", 1);
                }

                break;
            case PreviewMode.Wheel:
                // The wheel index becomes the car's committed style, both in storage and on
                // Customize.
                PlayerPrefs.SetInt ("car_" + currCustomize.carIndex + "_wheel_style", wheelIndex);
                currCustomize.wheelStyleDef = wheelIndex;
                buyButton.SetActive (false);

                if (!PlayerPrefs.HasKey ("boughtWheels")) {
                    PlayerPrefs.SetInt ("boughtWheels", 1);
                }

                break;
            case PreviewMode.Hood:
                // The new hood index is what the next Awake and RestoreVehicle will spawn.
                PlayerPrefs.SetInt ("car_" + currCustomize.carIndex + "_hood_style", hoodIndex);
                currCustomize.hoodStyleDef = hoodIndex;
                buyButton.SetActive (false);

                if (!PlayerPrefs.HasKey ("boughtHood")) {
                    PlayerPrefs.SetInt ("boughtHood", 1);
                }

                break;
            case PreviewMode.Spoiler:
                // The spoiler index is saved under this car's own key, so other carIndex values
                // are unaffected.
                PlayerPrefs.SetInt ("car_" + currCustomize.carIndex + "_spoiler_style", spoilerIndex);
                currCustomize.spoilerStyleDef = spoilerIndex;
                buyButton.SetActive (false);

                if (!PlayerPrefs.HasKey ("boughtSpoiler")) {
                    PlayerPrefs.SetInt ("boughtSpoiler", 1);
                }
                break;
        }
    }

    /// <summary>
    /// The active customization category; it picks the camera view, the cycle target and the field
    /// that ConfirmPurchase saves.
    /// </summary>
    private enum PreviewMode {
        Paint,
        Wheel,
        Spoiler,
        Hood
    }

}//!CLASS
