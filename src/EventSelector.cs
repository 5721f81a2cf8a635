/*
 * Lets the player step through an array of event panels with left and right buttons, showing the
 * saved result for the chosen event and locking a venue until the previous venue has a result in
 * all five of its events. Start restores the last chosen index, gives every panel a default result
 * in PlayerPrefs, then counts each venue's finished and platinum events and reports achievements.
 * CycleLeft and CycleRight move a wrapping index, swap the active panel, enable the child Text
 * that matches the saved result, and switch between the lock panel and the begin controls. Hide
 * and EnableCycle turn cycling off and on through canCycle, and Begin saves the index and loads
 * the scene named after the current panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
//Controls the arrow buttons to display the medal and event info before starting each event
public class EventSelector : MonoBehaviour
{
    /// <summary>
    /// Fetched in Start and shared by the cycle beep and the begin sound, so both cannot play at
    /// once.
    /// </summary>
    AudioSource myAudio;
    /// <summary>
    /// Each panel's GameObject name is used three ways: as its PlayerPrefs result key, as the scene
    /// name Begin loads, and as the text searched for venue and "Tutorial" words; its children at
    /// indices 2 to 6 are read as result Texts.
    /// </summary>
    public GameObject[] objects;
    /// <summary>
    /// Position of the panel on show; it wraps at both ends and is saved by Begin as "prevEvent".
    /// </summary>
    int index;

    /// <summary>
    /// Stays false until EnableCycle runs and is cleared again by Hide; while false the cycle
    /// buttons give only haptic feedback.
    /// </summary>
    bool canCycle;

    public AudioClip cycleBeep;
    public AudioClip menuForward;

    int prevEvent;

    public Image beginImage;
    public Text beginText;

    public GameObject beginButton;
    public GameObject lockPanel;

    public Text lockText;

    /// <summary>
    /// Number of this venue's events 1 to 5 whose saved value is anything other than "incomplete";
    /// only a count of 5 unlocks the next venue in the cycle methods. The Medals field always
    /// equals it, and Platinums counts "platinum" values. The same three-field pattern repeats for
    /// each venue below.
    /// </summary>
    int theOval;
    int theOvalMedals;
    int theOvalPlatinums;

    int theMomument;
    int theMomumentMedals;
    int theMomumentPlatinums;

    int theKey;
    int theKeyMedals;
    int theKeyPlatinums;

    int theCreature;
    int theCreatureMedals;
    int theCreaturePlatinums;

    int theSerpent;
    int theSerpentMedals;
    int theSerpentPlatinums;

    /// <summary>
    /// The Capital counts feed only the achievement checks; no venue is locked behind them.
    /// </summary>
    int theCapital;
    int theCapitalMedals;
    int theCapitalPlatinums;

    void Start()
    {
        // Without a saved key, index keeps its default of 0, so the first panel is used.
        if (PlayerPrefs.HasKey("prevEvent"))
        {
            prevEvent = PlayerPrefs.GetInt("prevEvent");
            index = prevEvent;
        }

        // After this loop every panel name has a key, including tutorial panels, so later HasKey
        // checks find a value unless it is removed elsewhere.
        for (int i = 0; i < objects.Length; i++)
        {
            if (!PlayerPrefs.HasKey(objects[i].name))
            {
                PlayerPrefs.SetString(objects[i].name, "incomplete");
            }
        }

        myAudio = GetComponent<AudioSource>();

        // Event keys that were never saved are skipped without counting. Example: values bronze,
        // gold, platinum, silver, platinum give a count of 5 and 2 platinums, so only the medal
        // achievement is reported.
        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("TheOval_Event_" + i))
            {
                string eventValue = PlayerPrefs.GetString("TheOval_Event_" + i);

                if (eventValue == "incomplete")
                {
                    // This leaves Start entirely, not just this loop, so every later venue keeps
                    // counts of 0 and reports nothing; in the cycle methods that keeps each later
                    // venue locked.
                    return;
                }
                else
                {
                    theOval++;

                    theOvalMedals = theOval;

                    if (eventValue == "platinum")
                    {
                        theOvalPlatinums++;
                    }
                }
            }

            //Unlock achievements based on Time Attack
            if (theOvalMedals == 5)
            {
                // The checks sit inside the loop, and a count can never exceed i, so 5 can only be
                // reached on the last pass; 100 reports the achievement as complete and the null
                // callback ignores the result.
                Social.ReportProgress("ACHIEVEMENT_ID_OVAL_MEDALS", 100.0f, null);
            }

            if (theOvalPlatinums == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_OVAL_PLATINUMS", 100.0f, null);
            }
        }

        // Same counting as for the Oval; an "incomplete" here also ends Start before the Key,
        // Creature, Serpent and Capital loops.
        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Monument_Event_" + i))
            {
                string eventValue = PlayerPrefs.GetString("Monument_Event_" + i);

                if (eventValue == "incomplete")
                {
                    return;
                }
                else
                {
                    theMomument++;

                    theMomumentMedals = theMomument;

                    if (eventValue == "platinum")
                    {
                        theMomumentPlatinums++;
                    }
                }
            }

            //Unlock achievements based on Time Attack
            if (theMomumentMedals == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_MONUMENT_MEDALS", 100.0f, null);
            }

            if (theMomumentPlatinums == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_MONUMENT_PLATINUMS", 100.0f, null);
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("TheKey_Event_" + i))
            {
                string eventValue = PlayerPrefs.GetString("TheKey_Event_" + i);

                if (eventValue == "incomplete")
                {
                    return;
                }
                else
                {
                    theKey++;

                    theKeyMedals = theKey;

                    if (eventValue == "platinum")
                    {
                        theKeyPlatinums++;
                    }
                }
            }

            //Unlock achievements based on Time Attack
            if (theKeyMedals == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_KEY_MEDALS", 100.0f, null);
            }

            if (theKeyPlatinums == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_KEY_PLATINUMS", 100.0f, null);
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Creature_Event_" + i))
            {
                string eventValue = PlayerPrefs.GetString("Creature_Event_" + i);

                if (eventValue == "incomplete")
                {
                    return;
                }
                else
                {
                    theCreature++;

                    theCreatureMedals = theCreature;

                    if (eventValue == "platinum")
                    {
                        theCreaturePlatinums++;
                    }
                }
            }

            //Unlock achievements based on Time Attack
            if (theCreatureMedals == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_CREATURE_MEDALS", 100.0f, null);
            }

            if (theCreaturePlatinums == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_CREATURE_PLATINUMS", 100.0f, null);
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Serpent_Event_" + i))
            {
                string eventValue = PlayerPrefs.GetString("Serpent_Event_" + i);

                if (eventValue == "incomplete")
                {
                    return;
                }
                else
                {
                    theSerpent++;

                    theSerpentMedals = theSerpent;

                    if (eventValue == "platinum")
                    {
                        theSerpentPlatinums++;
                    }
                }
            }

            //Unlock achievements based on Time Attack
            if (theSerpentMedals == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_SERPENT_MEDALS", 100.0f, null);
            }

            if (theSerpentPlatinums == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_SERPENT_PLATINUMS", 100.0f, null);
            }
        }

        // Last venue counted; nothing is locked behind it, so these counts only drive its two
        // achievements.
        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Capital_Event_" + i))
            {
                string eventValue = PlayerPrefs.GetString("Capital_Event_" + i);

                if (eventValue == "incomplete")
                {
                    return;
                }
                else
                {
                    theCapital++;

                    theCapitalMedals = theCapital;

                    if (eventValue == "platinum")
                    {
                        theCapitalPlatinums++;
                    }
                }
            }

            //Unlock achievements based on Time Attack
            if (theCapitalMedals == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_CAPITAL_MEDALS", 100.0f, null);
            }

            if (theCapitalPlatinums == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_CAPITAL_PLATINUMS", 100.0f, null);
            }
        }
    }

    //Cycle left
    public void CycleLeft()
    {
        // The haptic fires before the canCycle check, so a press gives feedback even while cycling
        // is off.
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        if (!canCycle)
        {
            return;
        }
        
        //Audio
        myAudio.clip = cycleBeep;
        myAudio.Play();

        //Disable medals
        objects[index].SetActive(false);

        //Index decrementing and depending on which event medal is selected it will display what medal is on that event
        index--;
        // Wraps from the first panel to the last: with 7 panels, index 0 becomes 6.
        if (index < 0)
        {
            index = objects.Length - 1;
        }

        objects[index].SetActive(true);

        if (PlayerPrefs.HasKey(objects[index].name))
        {
            // Tutorial entries are never locked and return before the lock checks.
            if (objects[index].name.Contains("Tutorial"))
            {
                lockPanel.SetActive(false);
                beginImage.enabled = true;
                beginText.enabled = true;
                beginButton.SetActive(true);
                // Leaving here skips both the result text and the lock chain below.
                return;
            }

            // Maps the saved string to a child Text: "incomplete" is child 2 up to "platinum" at
            // child 6. Any other string enables nothing, and Texts enabled here are not disabled
            // again; leaving a panel only deactivates the whole object.
            switch (PlayerPrefs.GetString(objects[index].name))
            {
                case "incomplete":
                    objects[index].transform.GetChild(2).GetComponent<Text>().enabled = true;
                    break;
                case "bronze":
                    objects[index].transform.GetChild(3).GetComponent<Text>().enabled = true;
                    break;
                case "silver":
                    objects[index].transform.GetChild(4).GetComponent<Text>().enabled = true;
                    break;
                case "gold":
                    objects[index].transform.GetChild(5).GetComponent<Text>().enabled = true;
                    break;
                case "platinum":
                    objects[index].transform.GetChild(6).GetComponent<Text>().enabled = true;
                    break;
            }
        } 
        else
        {
            // Only this method falls back to child 1 for a panel with no key; CycleRight shows
            // nothing and EnableCycle uses child 2.
            objects[index].transform.GetChild(1).GetComponent<Text>().enabled = true;
        }

        // Each venue needs the previous venue's count to be exactly 5, and the first matching name
        // wins. Example: with theOval at 4, a Monument panel shows the lock panel with the Oval
        // message and hides the begin controls.
        if (objects[index].name.Contains("Monument") && theOval != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT THE OVAL";
        }
        else if (objects[index].name.Contains("TheKey") && theMomument != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT MONUMENT";
        }
        else if (objects[index].name.Contains("Creature") && theKey != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT THE KEY";
        }
        else if (objects[index].name.Contains("Serpent") && theCreature != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT CREATURE";
        }
        else if (objects[index].name.Contains("Capital") && theSerpent != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT SERPENT";
        }
        else
        {
            // Reached for tutorial-free panels whose venue is open and for names matching no
            // venue, such as Oval panels, which are never locked.
            lockPanel.SetActive(false);
            beginImage.enabled = true;
            beginText.enabled = true;
            beginButton.SetActive(true);
        } 
    }

    //Cycle right
    public void CycleRight()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        if (!canCycle)
        {
            return;
        }

        //Audio
        myAudio.clip = cycleBeep;
        myAudio.Play();

        //Disable medals
        objects[index].SetActive(false);

        //Index incrementing and depending on which event medal is selected it will display what medal is on that event
        index++;
        // Wraps from the last panel back to the first: with 7 panels, index 6 becomes 0.
        if (index > objects.Length - 1)
        {
            index = 0;
        }

        objects[index].SetActive(true);

        // Tutorial panels skip the result text here but, unlike in CycleLeft, still go through the
        // lock chain, which for them ends in the unlocked branch unless the name also holds a
        // venue word.
        if (PlayerPrefs.HasKey(objects[index].name) && !objects[index].name.Contains("Tutorial"))
        {
            switch (PlayerPrefs.GetString(objects[index].name))
            {
                case "incomplete":
                    objects[index].transform.GetChild(2).GetComponent<Text>().enabled = true;
                    break;
                case "bronze":
                    objects[index].transform.GetChild(3).GetComponent<Text>().enabled = true;
                    break;
                case "silver":
                    objects[index].transform.GetChild(4).GetComponent<Text>().enabled = true;
                    break;
                case "gold":
                    objects[index].transform.GetChild(5).GetComponent<Text>().enabled = true;
                    break;
                case "platinum":
                    objects[index].transform.GetChild(6).GetComponent<Text>().enabled = true;
                    break;
            }
        }

        // Same lock chain as CycleLeft, so both directions give the same lock state for a given
        // panel.
        if (objects[index].name.Contains("Monument") && theOval != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT THE OVAL";
        }
        else if (objects[index].name.Contains("TheKey") && theMomument != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT MONUMENT";
        }
        else if (objects[index].name.Contains("Creature") && theKey != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT THE KEY";
        }
        else if (objects[index].name.Contains("Serpent") && theCreature != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT CREATURE";
        }
        else if (objects[index].name.Contains("Capital") && theSerpent != 5)
        {
            lockPanel.SetActive(true);
            beginImage.enabled = false;
            beginText.enabled = false;
            beginButton.SetActive(false);
            lockText.text = "EARN A MEDAL IN EACH EVENT AT SERPENT";
        }
        else
        {
            lockPanel.SetActive(false);
            beginImage.enabled = true;
            beginText.enabled = true;
            beginButton.SetActive(true);
        }
    }

    //Hide
    public void Hide()
    {
        // Clearing this first means cycle presses made while the panels are hidden change neither
        // index nor panels.
        canCycle = false;

        // Index is kept, so EnableCycle without a saved "prevEvent" shows the same panel again.
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(false);
        }
    }

    //Can cycle
    public void EnableCycle()
    {
        //Cycled is enabled
        canCycle = true;

        //If we have a player prefs key for the previous event (user has played and came back here)
        if (PlayerPrefs.HasKey("prevEvent"))
        {
            //Set index to the previous event
            prevEvent = PlayerPrefs.GetInt("prevEvent");

            //Activate whichever object is assocaited with the previous event
            objects[prevEvent].SetActive(true);

            //Index is previous event
            index = prevEvent;

            // The previous event was begun, so it is open; clear the lock that the last entry shown
            // left.
            lockPanel.SetActive(false);
            beginImage.enabled = true;
            beginText.enabled = true;
            beginButton.SetActive(true);
        }
        else
        {
            //Activate first object
            objects[index].SetActive(true);
        }


        // Lock state is not evaluated here: without a previous event the entry shown is the last
        // one cycled to, and the panel keeps the state that cycle gave it.
        if (PlayerPrefs.HasKey(objects[index].name))
        {
            // Tutorial panels return before any result Text is enabled, and the lock state is left
            // as it was.
            if (objects[index].name.Contains("Tutorial"))
            {
                return;
            }

            // Same string to child mapping as the cycle methods.
            switch (PlayerPrefs.GetString(objects[index].name))
            {
                case "incomplete":
                    objects[index].transform.GetChild(2).GetComponent<Text>().enabled = true;
                    break;
                case "bronze":
                    objects[index].transform.GetChild(3).GetComponent<Text>().enabled = true;
                    break;
                case "silver":
                    objects[index].transform.GetChild(4).GetComponent<Text>().enabled = true;
                    break;
                case "gold":
                    objects[index].transform.GetChild(5).GetComponent<Text>().enabled = true;
                    break;
                case "platinum":
                    objects[index].transform.GetChild(6).GetComponent<Text>().enabled = true;
                    break;
            }
        }
        else
        {
            // A panel with no key shows child 2, the same Text that "incomplete" enables.
            objects[index].transform.GetChild(2).GetComponent<Text>().enabled = true;
        }
    }


    //Begin
    public void Begin()
    {
        // Nothing checks the lock here; the begin button is hidden by the cycle methods while a
        // venue is locked.
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        //Audio
        myAudio.clip = menuForward;
        // The saved index is read back by Start and EnableCycle as a position in objects, so
        // reordering the array changes which panel reopens, and the scene loaded must be named
        // exactly like the panel.
        myAudio.Play();

        //Set player pref for previous event for next time event selector animates
        PlayerPrefs.SetInt("prevEvent", index);

        //Load scene
        SceneManager.LoadScene(objects[index].name);
    }
}
