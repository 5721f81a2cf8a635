/*
 * Drives the main menu screen: it opens one panel at a time, animates the transitions and places a
 * spinning showcase car. On start it decides between a first-run flow (garage panel plus welcome
 * pages, when the "firstCar" preference is missing) and the normal main panel with the showcase
 * car. It also makes sure a MusicManager exists and shows the platform leaderboard button when
 * online. Each public menu method starts the ChangePanel coroutine, which closes the panel named
 * by activePanel, waits, opens the requested one and records it as the new activePanel. The
 * canCycle flag blocks new switches while one is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using MoreMountains.NiceVibrations;

public class MenuManager : MonoBehaviour
{
    #region References
    //Main
    [Header("Main Menu")]
    public GameObject mainPanel;
    /// <summary>
    /// Each panel has its own list of motions, and ChangePanel opens or closes every motion in the
    /// list together.
    /// </summary>
    public EMOpenCloseMotion[] mainMotions;

    //Garage
    [Header("Garage Menu")]
    public GameObject garagePanel;
    public EMOpenCloseMotion[] garageMotions;

    //Customize
    [Header("Customize Menu")]
    public GameObject customizePanel;
    public EMOpenCloseMotion[] customizeMotions;

    //Event
    [Header("Event Menu")]
    public GameObject eventPanel;
    public EMOpenCloseMotion[] eventMotions;

    //Store
    [Header("Store Menu")]
    public GameObject storePanel;
    public EMOpenCloseMotion[] storeMotions;

    //Options
    [Header("Options Menu")]
    public GameObject optionsPanel;
    public EMOpenCloseMotion[] optionsMotions;

    //Confirm
    [Header("Confirm Menu")]
    public GameObject confirmPanel;
    public EMOpenCloseMotion[] confirmMotions;

    //Welcome Panels
    [Header("Welcome Panels")]
    public EMOpenCloseMotion welcomeMotion;
    public GameObject[] welcomeMenus;
    /// <summary>
    /// Index of the welcome page on screen; it starts at 0 and NextWelcomeMenu advances it.
    /// </summary>
    private int welcomeIndex;

    //Social Buttons
    [Header("Service Buttons")]
    public GameObject gamecenterBtn;
    public GameObject googleplayBtn;

    //Other Objects
    private GameObject activePanel;
    private CarSelector carSelector;
    /// <summary>
    /// Instance created by ConfigureShowcaseCar; it stays null until the main panel is configured
    /// for the first time.
    /// </summary>
    private GameObject showcaseCar;

    [Header("Showcase Objects")]
    public GameObject showcaseTrack;
    public GameObject showcaseParticles;
    public Transform showcaseCarPos;

    [Header("Audio")]
    public AudioClip menuForward;
    public AudioClip menuBack;
    public AudioClip menuConfirm;

    [HideInInspector]
    public bool madePurchase;

    private AudioSource myAudio;

    public GameObject musicManagerPrefab;

    /// <summary>
    /// Guard shared by every panel switch: ChangePanel sets it false at the start and true at the
    /// end, so taps during a transition are ignored.
    /// </summary>
    private bool canCycle = true;
    #endregion

    #region UnitySetup
    void Awake()
    {
        // Haptics are set up here, before any Start or button handler triggers them.
        MMVibrationManager.iOSInitializeHaptics();
    }

    void Start()
    {
        activePanel = mainPanel;
        carSelector = FindObjectOfType<CarSelector>();
        myAudio = GetComponent<AudioSource>();

        // Creates a music manager only when none is in the scene, so returning to this menu
        // doesn't add a second one.
        MusicManager mm = FindObjectOfType(typeof(MusicManager)) as MusicManager;
        if (!mm)
        {
            Instantiate(musicManagerPrefab);
        }

        //First time playing?
        if (!PlayerPrefs.HasKey("firstCar"))
        {
            // First run: the garage is shown instead of the main panel, so no showcase car is
            // built on this path.
            for (int i = 0; i < garageMotions.Length; i++)
            {
                garageMotions[i].Open(false);
                garageMotions[i].SetStateToOpen();
            }

            activePanel = garagePanel;
            // Lets the car selector switch between cars while the garage is open on first run.
            carSelector.EnableCycle();

            //Play welcome
            welcomeMotion.Open(false);
        }
        else
        {
            for (int i = 0; i < mainMotions.Length; i++)
            {
                mainMotions[i].Open(false);
                mainMotions[i].SetStateToOpen();
            }
            activePanel = mainPanel;
            ConfigureShowcaseCar();
        }

        #region Social
        // Sign-in and the service button only happen when a connection is reported; the button
        // matches the platform (iPhone or Android) and others show none.
        if (LeaderboardManager.CheckInternetConnection())
        {
            LeaderboardManager.AuthenticateToSocialPlatform();

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                gamecenterBtn.SetActive(true);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                googleplayBtn.SetActive(true);
            }
        }
        #endregion
    }

    private void Update()
    {
        // The A key toggles time between stopped (0) and normal (1); any other time scale is set
        // back to 1.
        if (Input.GetKeyDown(KeyCode.A))
        {
            if (Time.timeScale == 1f)
            {
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
    }
    #endregion

    /// <summary>
    /// Hides the current welcome page and shows the next one; after the last page the whole welcome
    /// panel is closed instead. It must not be called again after that, because welcomeIndex then
    /// equals the array length. With three pages: 0→1, 1→2, then 2→3 closes the panel.
    /// </summary>
    public void NextWelcomeMenu()
    {
        welcomeMenus[welcomeIndex].SetActive(false);
        welcomeIndex += 1;

        if (welcomeIndex == welcomeMenus.Length)
        {
            welcomeMenus[welcomeIndex - 1].SetActive(false);
            welcomeMotion.Close(false);
        }
        else
        {
            welcomeMenus[welcomeIndex].SetActive(true);
        }

        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
    }

    /// <summary>
    /// Builds the car shown on the main panel from the "selectedCar" preference (0 when unset),
    /// placing it at showcaseCarPos, then sets its wheels turning. A showcase that already exists
    /// is destroyed and replaced with a new instance; the track and particles are switched on
    /// together with the car.
    /// </summary>
    private void ConfigureShowcaseCar()
    {
        int selectedCar = PlayerPrefs.GetInt("selectedCar");

        if (!showcaseCar)
        {
            showcaseCar = Instantiate(carSelector.carPrefabs[selectedCar], showcaseCarPos.position, showcaseCarPos.rotation);
            showcaseCar.SetActive(true);
            showcaseTrack.SetActive(true);
            showcaseParticles.SetActive(true);
        }
        else if (showcaseCar != carSelector.carPrefabs[selectedCar])
        {
            Destroy(showcaseCar);
            showcaseCar = Instantiate(carSelector.carPrefabs[selectedCar], showcaseCarPos.position, showcaseCarPos.rotation);
            showcaseCar.SetActive(true);
            showcaseTrack.SetActive(true);
            showcaseParticles.SetActive(true);
        }

        //Go through each transform
        foreach (Transform child in showcaseCar.transform)
        {
            switch (child.gameObject.name)
            {
                case ("WheelBase_FL"):
                    // Front wheel bases are turned 50 degrees around Y so the front wheels look
                    // steered, and they spin at 30.
                    child.localRotation = Quaternion.Euler(0f, 50f, 0f);
                    GameObject gameWheel1 = child.GetChild(0).gameObject;
                    RotateWheel toBeSpun = gameWheel1.AddComponent<RotateWheel>();
                    toBeSpun.speed = 30f;
                    break;
                case ("WheelBase_FR"):
                    child.localRotation = Quaternion.Euler(0f, 50f, 0f);
                    GameObject gameWheel2 = child.GetChild(0).gameObject;
                    RotateWheel toBeSpun2 = gameWheel2.AddComponent<RotateWheel>();
                    toBeSpun2.speed = 30f;
                    break;
                case ("WheelBase_RL"):
                    GameObject gameWheel3 = child.GetChild(0).gameObject;
                    RotateWheel toBeSpun3 = gameWheel3.AddComponent<RotateWheel>();
                    // Rear wheels spin at 300, ten times the front value.
                    toBeSpun3.speed = 300f;
                    break;
                case ("WheelBase_RR"):
                    GameObject gameWheel4 = child.GetChild(0).gameObject;
                    RotateWheel toBeSpun4 = gameWheel4.AddComponent<RotateWheel>();
                    toBeSpun4.speed = 300f;
                    break;
                default:
                    break;
            }
        }
    }

    #region Functions
    //--Panel Switches-- 
    public void MainMenu()
    {
        // Each panel method only starts a switch when no other switch is running; a tap during a
        // transition is dropped and not queued.
        if (canCycle)
        {
            StartCoroutine(ChangePanel(mainPanel));
        }
        else { return; }
    }

    public void GarageMenu()
    {
        if (canCycle)
        {
            StartCoroutine(ChangePanel(garagePanel));
        }
        else { return; }
    }

    public void EventMenu()
    {
        if (canCycle)
        {
            StartCoroutine(ChangePanel(eventPanel));
        }
        else { return; }
    }

    public void StoreMenu()
    {
        if (canCycle)
        {
            StartCoroutine(ChangePanel(storePanel));
        }
        else { return; }
    }

    public void CustomizeMenu()
    {
        if (canCycle)
        {
            StartCoroutine(ChangePanel(customizePanel));
        }
        else { return; }
    }

    //Options
    public void OptionsMenu()
    {
        if (canCycle)
        {
            StartCoroutine(ChangePanel(optionsPanel));
        }
        else { return; }
    }

    public void ConfirmMenu()
    {
        if (canCycle)
        {
            StartCoroutine(ChangePanel(confirmPanel));
        }
        else { return; }
    }

    //--Unlock Panel--
    public void HideUnlockPanel()
    {
        if (canCycle == false) { return; }
    }

    /// <summary>
    /// Switches panels in two stages: close the active panel's motions and play a sound, wait 0.35
    /// seconds, then open the target's motions and store it as activePanel. Both stages choose by
    /// GameObject name, so the panels must be named exactly "MainPanel", "GaragePanel",
    /// "EventPanel", "StorePanel", "CustomizePanel", "OptionsPanel" and "ConfirmPanel"; a panel
    /// with any other name is neither closed nor opened.
    /// </summary>
    IEnumerator ChangePanel(GameObject newPanel)
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        canCycle = false;
        // Clears the UI selection so no button from the panel being closed stays selected.
        EventSystem.current.SetSelectedGameObject(null);

        switch (activePanel.name)
        {
            case ("MainPanel"):
                for (int i = 0; i < mainMotions.Length; i++)
                {
                    mainMotions[i].Close(false);
                    mainMotions[i].SetStateToClose();
                    // Leaving the main panel also hides the showcase car, track and particles; the
                    // main-panel branch of the opening stage shows them again.
                    showcaseCar.SetActive(false);
                    showcaseTrack.SetActive(false);
                    showcaseParticles.SetActive(false);
                }

                myAudio.clip = menuForward;
                myAudio.Play();
                break;

            case ("GaragePanel"):
                for (int i = 0; i < garageMotions.Length; i++)
                {
                    garageMotions[i].Close(false);
                    garageMotions[i].SetStateToClose();
                }

                // The sound shows direction: going from the garage to the main panel plays the
                // back sound and every other target plays the forward sound. Leaving customize for
                // the garage is also treated as going back.
                if (newPanel.name == "MainPanel")
                {
                    myAudio.clip = menuBack;
                }
                else
                {
                    myAudio.clip = menuForward;
                }

                myAudio.Play();
                break;

            case ("EventPanel"):
                for (int i = 0; i < eventMotions.Length; i++)
                {
                    eventMotions[i].Close(false);
                    eventMotions[i].SetStateToClose();
                }
                myAudio.clip = menuBack;
                myAudio.Play();
                break;

            case ("StorePanel"):
                for (int i = 0; i < storeMotions.Length; i++)
                {
                    storeMotions[i].Close(false);
                    storeMotions[i].SetStateToClose();
                }

                myAudio.clip = menuBack;
                myAudio.Play();
                break;

            case ("CustomizePanel"):
                for (int i = 0; i < customizeMotions.Length; i++)
                {
                    customizeMotions[i].Close(false);
                    customizeMotions[i].SetStateToClose();
                }

                if (newPanel.name == "GaragePanel")
                {
                    myAudio.clip = menuBack;
                }
                else
                {
                    myAudio.clip = menuForward;
                }
                myAudio.Play();
                break;

            case ("OptionsPanel"):
                for (int i = 0; i < optionsMotions.Length; i++)
                {
                    optionsMotions[i].Close(false);
                    optionsMotions[i].SetStateToClose();
                }

                myAudio.clip = menuBack;
                myAudio.Play();
                break;

            case ("ConfirmPanel"):
                for (int i = 0; i < confirmMotions.Length; i++)
                {
                    confirmMotions[i].Close(false);
                    confirmMotions[i].SetStateToClose();
                }

                // Leaving the confirm panel after a purchase plays the confirm sound; otherwise it
                // plays the back sound.
                if (madePurchase == true)
                {
                    myAudio.clip = menuConfirm;
                }
                else
                {
                    myAudio.clip = menuBack;
                }
                myAudio.Play();
                break;
        }

        // WaitForSeconds runs on scaled time, so while the A key has set the time scale to 0 the
        // switch stays here and canCycle stays false.
        yield return new WaitForSeconds(0.35f);

        switch (newPanel.name)
        {
            case ("MainPanel"):
                for (int i = 0; i < mainMotions.Length; i++)
                {
                    mainMotions[i].Open(false);
                    mainMotions[i].SetStateToOpen();
                }
                activePanel = mainPanel;

                int selectedCar = PlayerPrefs.GetInt("selectedCar");

                // Rebuilds the showcase when this comparison finds the selected prefab different
                // from the current car; otherwise it only reactivates the existing car, track and
                // particles.
                if (showcaseCar != carSelector.carPrefabs[selectedCar])
                {
                    ConfigureShowcaseCar();
                }
                else
                {
                    showcaseCar.SetActive(true);
                    showcaseTrack.SetActive(true);
                    showcaseParticles.SetActive(true);
                }

                break;

            case ("GaragePanel"):
                for (int i = 0; i < garageMotions.Length; i++)
                {
                    garageMotions[i].Open(false);
                    garageMotions[i].SetStateToOpen();
                }
                activePanel = garagePanel;
                break;

            case ("EventPanel"):
                for (int i = 0; i < eventMotions.Length; i++)
                {
                    eventMotions[i].Open(false);
                    eventMotions[i].SetStateToOpen();
                }
                activePanel = eventPanel;
                break;

            case ("StorePanel"):
                for (int i = 0; i < storeMotions.Length; i++)
                {
                    storeMotions[i].Open(false);
                    storeMotions[i].SetStateToOpen();
                }
                activePanel = storePanel;
                break;

            case ("CustomizePanel"):
                for (int i = 0; i < customizeMotions.Length; i++)
                {
                    customizeMotions[i].Open(false);
                    customizeMotions[i].SetStateToOpen();
                }
                activePanel = customizePanel;
                break;

            case ("OptionsPanel"):
                for (int i = 0; i < optionsMotions.Length; i++)
                {
                    optionsMotions[i].Open(false);
                    optionsMotions[i].SetStateToOpen();
                }

                activePanel = optionsPanel;
                break;

            case ("ConfirmPanel"):
                for (int i = 0; i < confirmMotions.Length; i++)
                {
                    confirmMotions[i].Open(false);
                    confirmMotions[i].SetStateToOpen();
                }
                activePanel = confirmPanel;
                break;
        }

        // The switch is done: further switches are allowed again and the purchase flag is cleared
        // so it only affects one confirm exit.
        canCycle = true;
        madePurchase = false;
    }

    #endregion

    #region Social
    //Achievements
    public void ShowAchievements()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        LeaderboardManager.ShowAchievement();
    }

    /// <summary>
    /// Opens the given URL with the platform handler after a haptic tap.
    /// </summary>
    public void LinkOut(string str)
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        Application.OpenURL(str);
    }
    #endregion
}
