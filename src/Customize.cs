/*
 * Gives one car a saved look: in Awake it reads the paint color and the wheel, hood and spoiler
 * style indices from PlayerPrefs under keys built from carIndex, and writes the inspector defaults
 * back for any key that is missing. It then spawns the chosen part prefabs under their attach
 * transforms and tints the body, hood and spoiler. Premium cars skip all of this. RestoreVehicle
 * later rebuilds the parts from the same fields, so whatever those fields hold is the car's
 * committed look.
 */
using UnityEngine;

public class Customize : MonoBehaviour {
    [Header ("Premium Car")]
    public bool isPremium;

    [Header ("Car Number")]
    public int carIndex;

    // The renderers which require color changing
    [Header ("Visual Elements")]
    public MeshRenderer bodyRenderer;
    /// <summary>
    /// Set at runtime from the spawned hood instance and replaced each time the hood is rebuilt, so
    /// recoloring always reaches the part that is currently shown.
    /// </summary>
    [HideInInspector]
    public MeshRenderer hoodRenderer;
    [HideInInspector]
    public MeshRenderer spoilerRenderer;

    // The way each will be attached
    public Transform[] wheelVisuals;
    /// <summary>
    /// Parents for the spawned parts; RestoreVehicle treats child 0 of each as the current part, so
    /// nothing else should sit before it.
    /// </summary>
    public Transform hoodVisual;
    public Transform spoilerVisual;

    // The actual prefabs for each custom visual model (will spawn based on toggles)
    [Header ("Visual Prefabs")]
    public GameObject[] wheelPrefabs;
    public GameObject[] hoodPrefabs;
    public GameObject[] spoilerPrefabs;

    // All default values
    [Header ("Default Values")]
    public int wheelStyleDef;
    public int hoodStyleDef;
    public int spoilerStyleDef;
    public Color defaultColor;

    /// <summary>
    /// Committed body color: set in Awake, replaced by the selector after a paint purchase, and
    /// reapplied by RestoreVehicle.
    /// </summary>
    [HideInInspector]
    public Color primaryDef;

    private void Awake () {
        // Premium cars neither read nor write saved keys, so their hood and spoiler renderers stay
        // unassigned.
        if (!isPremium) {
            //Primary color
            if (PlayerPrefs.HasKey ("car_" + carIndex + "_primary")) {
                primaryDef = HexToColor (PlayerPrefs.GetString ("car_" + carIndex + "_primary"));
            } else {
                primaryDef = defaultColor;
                // Persisting the default on first run means every later load takes the saved
                // branch above.
                PlayerPrefs.SetString ("car_" + carIndex + "_primary", ColorToHex (primaryDef));
            }

            //Wheel style
            if (PlayerPrefs.HasKey ("car_" + carIndex + "_wheel_style")) {
                wheelStyleDef = PlayerPrefs.GetInt ("car_" + carIndex + "_wheel_style");
            } else {
                PlayerPrefs.SetInt ("car_" + carIndex + "_wheel_style", wheelStyleDef);
            }

            //Spoiler 
            if (PlayerPrefs.HasKey ("car_" + carIndex + "_spoiler_style")) {
                spoilerStyleDef = PlayerPrefs.GetInt ("car_" + carIndex + "_spoiler_style");
            } else {
                PlayerPrefs.SetInt ("car_" + carIndex + "_spoiler_style", spoilerStyleDef);
            }

            //Hood 
            if (PlayerPrefs.HasKey ("car_" + carIndex + "_hood_style")) {
                hoodStyleDef = PlayerPrefs.GetInt ("car_" + carIndex + "_hood_style");
            } else {
                PlayerPrefs.SetInt ("car_" + carIndex + "_hood_style", hoodStyleDef);
            }

            //Apply changes

            // Body Color
            bodyRenderer.material.SetColor ("_PriColor", primaryDef);

            // Hood
            GameObject addedHood = Instantiate (hoodPrefabs[hoodStyleDef], hoodVisual);
            // Kept so later recoloring targets this instance rather than the prefab.
            hoodRenderer = addedHood.GetComponent<MeshRenderer> ();
            hoodRenderer.material.SetColor ("_PriColor", primaryDef);

            // Spoiler
            GameObject addedSpoiler = Instantiate (spoilerPrefabs[spoilerStyleDef], spoilerVisual);
            spoilerRenderer = addedSpoiler.GetComponent<MeshRenderer> ();
            spoilerRenderer.material.SetColor ("_PriColor", primaryDef);

            // Wheels
            for (int i = 0; i < wheelVisuals.Length; i++) {
                Instantiate (wheelPrefabs[wheelStyleDef], wheelVisuals[i]);
            }
        }
    }

    // Convert Color object into hex string
    private string ColorToHex (Color32 color) {
        // Alpha is dropped and "X2" pads each channel to two uppercase digits, e.g.
        // Color32(255,10,0) gives "FF0A00".
        string hex = color.r.ToString ("X2") + color.g.ToString ("X2") + color.b.ToString ("X2");

        return hex;
    }

    // Convert hex string into Color object
    private Color HexToColor (string hex) {
        // Reads the first six characters as RR, GG and BB; a shorter string makes Substring throw.
        // The result is always fully opaque.
        byte r = byte.Parse (hex.Substring (0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse (hex.Substring (2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse (hex.Substring (4, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32 (r, g, b, 255);
    }

    /// <summary>
    /// Rebuilds the car from the committed fields, which discards any unbought preview.
    /// </summary>
    public void RestoreVehicle () {
        //body
        bodyRenderer.material.SetColor ("_PriColor", primaryDef);

        // Regenerate wheels
        for (int i = 0; i < wheelVisuals.Length; i++) {
            Transform child = wheelVisuals[i].GetChild (0);
            // Destroy takes effect at the end of the frame, so the old wheel briefly sits beside
            // the new one.
            Destroy (child.gameObject);
            Instantiate (wheelPrefabs[wheelStyleDef], wheelVisuals[i]);
        }

        // Destroy and regenerate spoiler to default
        GameObject childSpoiler = spoilerVisual.GetChild (0).gameObject;
        Destroy (childSpoiler);
        GameObject addedSpoiler = Instantiate (spoilerPrefabs[spoilerStyleDef], spoilerVisual);
        spoilerRenderer = addedSpoiler.GetComponent<MeshRenderer> ();
        spoilerRenderer.material.SetColor ("_PriColor", primaryDef);

        // Destroy and regenerate hood to default
        GameObject childHood = hoodVisual.GetChild (0).gameObject;
        Destroy (childHood);
        GameObject addedHood = Instantiate (hoodPrefabs[hoodStyleDef], hoodVisual);
        hoodRenderer = addedHood.GetComponent<MeshRenderer> ();
        hoodRenderer.material.SetColor ("_PriColor", primaryDef);
    }

}
