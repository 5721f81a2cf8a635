/*
 * Runs a single event scene from spawn to results. Awake spawns the car chosen in PlayerPrefs and
 * briefly lets it simulate before freezing it, and Begin releases it and starts a countdown.
 * Update accumulates run time only while eventStarted is set, and EventFinished freezes the car
 * and hands off to ShowScoreboard. ShowScoreboard turns the car and line statistics into stars, a
 * medal and coins, and stores those in PlayerPrefs. PlayerPrefs is the state shared across scenes:
 * selected car, coin balance, ad counters, and each event's best finish keyed by scene name. The
 * pause, restart, menu and next handlers restore time scale and master volume before any scene
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using MoreMountains.NiceVibrations;
using UnityEngine.SocialPlatforms;
using UnityEngine.Events;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Taken from the spawned car in Awake; toggling isKinematic is how the car is held still
    /// before the start and after the finish.
    /// </summary>
    private Rigidbody playerRb;
    /// <summary>
    /// Supplies driftTime, initiations and GetAverageAngle, which feed three of the four scoring
    /// categories.
    /// </summary>
    private CarController carController;
    /// <summary>
    /// Can be null when no MusicManager exists in the scene, so every call on it is guarded.
    /// </summary>
    private MusicManager musicManager;

    [Header("Cameras")]
    public Camera trackCamera;
    public Camera gameCamera;
    public FollowCam followCam;

    [Header("Player Car Prefabs")]
    public GameObject[] carPrefabs;         // assign in inspector and enable, others will be disabled

    [Header("Gameplay Objects")]
    public Transform startPos;
    public LineManager lineManager;

    [Header("Angle Scoring -- avg angle during run")]
    public float angleTarget1;
    public float angleTarget2;
    public float angleTarget3;

    [Header("Line Scoring -- avg distance from target")]
    public float lineTarget1;
    public float lineTarget2;
    public float lineTarget3;

    [Header("Speed Scoring -- duration (seconds) of run")]
    public float speedTarget1;
    public float speedTarget2;
    public float speedTarget3;

    [Header("Style Scoring -- # of initiations")]
    public float styleTarget1;
    public float styleTarget2;
    public float styleTarget3;

    [Header("Trophy Scoring -- # of stars")]
    public int platinum;
    public int gold;
    public int silver;
    public int bronze;
    
    [Header("Event Colors")]
    public Color incompleteColor;
    public Color bronzeColor;
    public Color silverColor;
    public Color goldColor;
    public Color platinumColor;

    [Header("Event Coins")]
    public int bronzeCoins;
    public int silverCoins;
    public int goldCoins;
    public int platinumCoins;

    [Header("Audio")]
    public AudioMixer masterMixer;
    public AudioClip confirm;
    public AudioClip menuForward;
    public AudioClip menuBack;

    private AudioSource myAudio;
    /// <summary>
    /// Remembers the medal's coin amount so HandleShowResult can credit the same amount a second
    /// time.
    /// </summary>
    private int coinsEarned;

    [HideInInspector]
    public bool eventStarted;
    /// <summary>
    /// Grows by scaled delta time, so it stops while Time.timeScale is 0.
    /// </summary>
    private float timer;
    private bool isPaused;

    [Header("UI Elements")]
    public GameObject startPanel;
    public GameObject endPanel;
    public GameObject pausePanel;
    public GameObject nextButton;
    public GameObject doubleCoinsButton;
    public Text eventText;
    public Text coinsEarnedText;
    public Text coinBalanceText;
    public Text medalText;
    public Image medalImage;
    public Image wheelImage;
    public Image brakeImage;
    public Image pauseImage;
    /// <summary>
    /// Each star array needs at least three Images, because the three-star branches index 0 to 2.
    /// </summary>
    public Image[] angleStars;
    public Image[] lineStars;
    public Image[] speedStars;
    public Image[] styleStars;

    /// <summary>
    /// Set only when no medal is earned; it keeps the double-coins offer hidden.
    /// </summary>
    private bool incomplete;
    /// <summary>
    /// The ad counters are read and written only while removedAds is 0.
    /// </summary>
    private int interstitialCount;
    private int interstitialTarget;
    private int removedAds;
    private int sessions;

    // to unlock capital:
    private int theOvalMedals;
    private int theMomumentMedals;
    private int theKeyMedals;
    private int theCreatureMedals;
    private int theSerpentMedals;
    private int theCapitalMedals;
    


    /// <summary>
    /// Spawns the car before any Start runs, so followCam, the scoring references and the ad
    /// counters are ready in time.
    /// </summary>
    private void Awake()
    {
        // make the selected car start strtup 
		int charIndex = PlayerPrefs.GetInt("selectedCar");
		// Spawns at startPos with its rotation, which is also what the wheel image is rotated to
		// match.
		GameObject playerCar = Instantiate(carPrefabs[charIndex], startPos.position, startPos.rotation);
   
        // assign camera target to player car
        // MUST START WITH CAR CHASSIS INSTANTIATION -- ASSIGN CAMERA TO PLAYER CAR CHASSIS COLIDER
        // (I set the parent of each car to be car chassis collider invisible rigidbody)
        // the car mesh that I intedned to set as parent is the 3rd child, so prefab MUST be built that way
        // (probably a better way to do this but need to maintain forward car rotation in prefab construction 
        // as that rotates the parent children in a set way)
        followCam.target = playerCar.transform.GetChild(0);

        playerRb = playerCar.GetComponent<Rigidbody>();
        carController = playerCar.GetComponent<CarController>();
        // The controller is enabled explicitly, so prefabs can keep it disabled until they are
        // spawned here.
        carController.enabled = true;

        // set wheel rotation image
        wheelImage.rectTransform.rotation = Quaternion.Euler(0, 0, -startPos.eulerAngles.y);

        // Looked up by type rather than assigned, since the music object may come from another
        // scene.
        musicManager = FindObjectOfType<MusicManager>();
        myAudio = GetComponent<AudioSource>();

        // The car simulates physics for a quarter second after spawning and is then made kinematic
        // until Begin.
        StartCoroutine(DelayRB());

        // A missing key reads as 0, so ads stay active unless something has stored a non-zero
        // value.
        removedAds = PlayerPrefs.GetInt("removeAds");
        if (removedAds == 0)
        {
            interstitialCount = PlayerPrefs.GetInt("interstitialCount");
            // Counts one scene load toward the next interstitial; Start reads the value back from
            // PlayerPrefs.
            interstitialCount++;
            PlayerPrefs.SetInt("interstitialCount", interstitialCount);
            interstitialTarget = PlayerPrefs.GetInt("interstitialTarget");
        }

        // The stored value is the build index minus one; for example, build index 3 stores 2.
        PlayerPrefs.SetInt("prevEvent", SceneManager.GetActiveScene().buildIndex -1);   // save prev even scene (for replay function in main menu)
    }

    private void Start()
    {
        if (removedAds == 0)
        {
            interstitialCount = PlayerPrefs.GetInt("interstitialCount");
            interstitialTarget = PlayerPrefs.GetInt("interstitialTarget");

            // The session count rises on every event scene load, but only while ads are active.
            sessions = PlayerPrefs.GetInt("sessions");
            sessions++;
            PlayerPrefs.SetInt("sessions", sessions);       // increment player session count
        }   

        // The interstitial needs a ready ad, the load count at or above the target, ads not
        // removed, and at least three sessions. With no stored target, the target reads 0, so the
        // count condition holds.
        if (Advertisement.IsReady() && (interstitialCount >= interstitialTarget) && removedAds == 0 && sessions >= 3)
        {
            Advertisement.Show();
            // After showing, the count resets and the next gap is drawn from 4 to 7, because
            // Random.Range with ints excludes its upper bound.
            interstitialCount = 0;
            PlayerPrefs.SetInt("interstitialCount", interstitialCount);
            int rInt = Random.Range(4, 8);
            PlayerPrefs.SetInt("interstitialTarget", rInt);
        }
    }

    IEnumerator DelayRB()
    {
        // Scaled time, so this delay does not elapse while the game is paused.
        yield return new WaitForSeconds(.25f);
        playerRb.isKinematic = true;
    }

    /// <summary>
    /// Called from the start panel. The car is released here, but the timer does not run until
    /// CountDown reaches "GO", so the READY phase is not timed.
    /// </summary>
    public void Begin()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        playerRb.isKinematic = false;

        myAudio.clip = confirm;
        myAudio.Play();

        gameCamera.enabled = true;
        trackCamera.enabled = false;
        startPanel.SetActive(false);

        if (musicManager != null)
        {
            // Music fades while driving; EventFinished fades it back on.
            musicManager.FadeOff();
        }
        // CountDown runs after the start panel is hidden and the game camera is active.
        StartCoroutine(CountDown());
    }

    void Update()
    {
        // track timer
        if (eventStarted)
        {
            // Time.deltaTime is scaled, so a paused game adds nothing to the run time used for
            // speed scoring.
            timer += Time.deltaTime;
        }

        // TESTING:
        if (Input.GetKeyDown(KeyCode.A))
        {
            // Pressing A flips time between frozen and normal without touching isPaused, the pause
            // panel or the mixer.
            if (Time.timeScale == 1)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }          
        }
    }

    /// <summary>
    /// Shows the driving controls during READY, then starts timing 1.5 seconds later and clears the
    /// text one second after that.
    /// </summary>
    IEnumerator CountDown()
    {
        eventText.text = "READY";
        wheelImage.enabled = true;
        brakeImage.enabled = true;
        pauseImage.enabled = true;
        yield return new WaitForSeconds(1.5f);
        eventText.text = "GO";
        // From this point Update accumulates time and EventFinished is allowed to run.
        eventStarted = true;
        playerRb.isKinematic = false;
        yield return new WaitForSeconds(1f);
        eventText.text = string.Empty;
    }

    /// <summary>
    /// Hides the driving controls, then waits 1.5 seconds with "FINISH" showing before scoring.
    /// </summary>
    IEnumerator ShowScoreboard()
    {
        wheelImage.enabled = false;
        brakeImage.enabled = false;
        pauseImage.enabled = false;
        yield return new WaitForSeconds(1.5f);

        // Up to three stars from each of four categories, for a maximum of 12.
        int starCount = 0;

        // calculate drift time percentage throughout run
        float driftPercentage = (carController.driftTime / timer) * 100;

        // Drifting under 45% of the run skips all scoring, so starCount stays 0 and the result is
        // incomplete. For example, 27 s of drift over a 60 s run is 45% and passes.
        if (driftPercentage >= 45)
        {
            // calculate avg angle near corners
            float avgAngle = carController.GetAverageAngle();
            
            // Rounded to the nearest whole number before comparison, so 39.6 meets a target of 40.
            avgAngle = Mathf.Round(avgAngle);
            if (avgAngle >= angleTarget3)
            {
                // 3 stars
                for (int i = 0; i < 3; i++)
                {
                    // Stars are shown by recolouring the first n images; the rest keep their
                    // inspector colour.
                    angleStars[i].color = Color.yellow;
                }
                starCount += 3;
            }
            else if (avgAngle >= angleTarget2)
            {
                // 2 stars
                for (int i = 0; i < 2; i++)
                {
                    angleStars[i].color = Color.yellow;
                }
                starCount += 2;
            }
            else if (avgAngle >= angleTarget1)
            {
                // 1 star
                angleStars[0].color = Color.yellow;
                starCount += 1;
            }

            // get avg distance from target
            float avgDistance = lineManager.GetAverageDist();
            // Rounded like the angle, then compared with "at or below" because smaller distances
            // are better.
            avgDistance = Mathf.Round(avgDistance);
            if (avgDistance <= lineTarget3)
            {
                // 3 stars
                for (int i = 0; i < 3; i++)
                {
                    lineStars[i].color = Color.yellow;
                }
                starCount += 3;
            }
            else if (avgDistance <= lineTarget2)
            {
                // 2 stars
                for (int i = 0; i < 2; i++)
                {
                    lineStars[i].color = Color.yellow;
                }
                starCount += 2;
            }
            else if (avgDistance <= lineTarget1)
            {
                // 1 star
                lineStars[0].color = Color.yellow;
                starCount += 1;
            }

            // get event finish time 
            timer = Mathf.Round(timer);
            // The timer itself is replaced by its rounded value; the run is over, so the field is
            // not timed again.
            if (timer <= speedTarget3)
            {
                // 3 stars
                for (int i = 0; i < 3; i++)
                {
                    speedStars[i].color = Color.yellow;
                }
                starCount += 3;
            }
            else if (timer <= speedTarget2)
            {
                // 2 stars
                for (int i = 0; i < 2; i++)
                {
                    speedStars[i].color = Color.yellow;
                }
                starCount += 2;
            }
            else if (timer <= speedTarget1)
            {
                // 1 star
                speedStars[0].color = Color.yellow;
                starCount += 1;
            }

            // calculate number of initiations (drift in sessions) throughout event
            if (carController.initiations <= styleTarget3 && carController.initiations > 0 && driftPercentage >= 70)
            {
                // 3 stars
                for (int i = 0; i < 3; i++)
                {
                    // Three style stars need 70% drift as well as 1 to styleTarget3 initiations. A
                    // run with few initiations at 60% drift falls to the two-star test.
                    styleStars[i].color = Color.yellow;
                }
                starCount += 3;
            }
            else if (carController.initiations <= styleTarget2 && carController.initiations > 0 && driftPercentage >= 55)
            {
                // 2 stars
                for (int i = 0; i < 2; i++)
                {
                    styleStars[i].color = Color.yellow;
                }
                starCount += 2;
            }
            else if (carController.initiations <= styleTarget1 && carController.initiations > 0 && driftPercentage >= 45)
            {
                // 1 star
                styleStars[0].color = Color.yellow;
                starCount += 1;
            }
        }

        // The scene name doubles as the PlayerPrefs key for this event's best finish.
        Scene scene = SceneManager.GetActiveScene();
        string sceneName = scene.name;
        bool canNext = false;
        // Stays empty when nothing has been stored, which matches the "" case in the switches
        // below.
        string bestFinish = string.Empty;
        if (PlayerPrefs.HasKey(scene.name))
        {
            bestFinish = PlayerPrefs.GetString(scene.name);
        }
        

        // The first threshold met decides the medal; for example, with platinum 11 and gold 9, a
        // total of 10 gives gold.
        if (starCount >= platinum)
        {
            // platinum
            medalImage.color = platinumColor;
            medalText.text = "PLATINUM";
            coinsEarned = platinumCoins;
            coinsEarnedText.text = platinumCoins.ToString();
            // The balance is read, increased and written back right away, so coins are saved even
            // if the player leaves immediately.
            int coinBalance = PlayerPrefs.GetInt("coinBalance");
            coinBalance += platinumCoins;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
            // canNext marks a medal result; the next button still depends on the fifth-scene check
            // further down.
            canNext = true;
            
            if (bestFinish != null)
            {
                // Only lower or missing finishes are overwritten, so a stored best is never
                // downgraded; for example, a stored "gold" is left alone by a silver run.
                switch (bestFinish)
                {
                    case "incomplete":
                        PlayerPrefs.SetString(sceneName, "platinum");
                        break;
                    case "bronze":
                        PlayerPrefs.SetString(sceneName, "platinum");
                        break;
                    case "silver":
                        PlayerPrefs.SetString(sceneName, "platinum");
                        break;
                    case "gold":
                        PlayerPrefs.SetString(sceneName, "platinum");
                        break;
                    case "":
                        PlayerPrefs.SetString(sceneName, "platinum");
                        break;
                }
            }

            // The "firstmedal" key makes the achievement report happen at most once across all
            // events.
            if (!PlayerPrefs.HasKey("firstmedal"))
            {
                PlayerPrefs.SetInt("firstmedal", 1);
                // Reports the achievement as 100 percent complete with no completion callback.
                Social.ReportProgress("ACHIEVEMENT_FIRST_MEDAL_ID", 100, null);
            }

        }
        else if (starCount >= gold)
        {
            // gold
            medalImage.color = goldColor;
            medalText.text = "GOLD";
            coinsEarned = goldCoins;
            coinsEarnedText.text = goldCoins.ToString();
            int coinBalance = PlayerPrefs.GetInt("coinBalance");
            coinBalance += goldCoins;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
            canNext = true;
            if (bestFinish != null)
            {
                switch (bestFinish)
                {
                    case "incomplete":
                        PlayerPrefs.SetString(sceneName, "gold");
                        break;
                    case "bronze":
                        PlayerPrefs.SetString(sceneName, "gold");
                        break;
                    case "silver":
                        PlayerPrefs.SetString(sceneName, "gold");
                        break;
                    case "":
                        PlayerPrefs.SetString(sceneName, "gold");
                        break;
                }
            }

            if (!PlayerPrefs.HasKey("firstmedal"))
            {
                PlayerPrefs.SetInt("firstmedal", 1);
                Social.ReportProgress("ACHIEVEMENT_FIRST_MEDAL_ID", 100, null);
            }
        }
        else if (starCount >= silver)
        {
            // silver
            medalImage.color = silverColor;
            medalText.text = "SILVER";
            coinsEarned = silverCoins;
            coinsEarnedText.text = silverCoins.ToString();
            int coinBalance = PlayerPrefs.GetInt("coinBalance");
            coinBalance += silverCoins;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
            canNext = true;
            if (bestFinish != null)
            {
                switch (bestFinish)
                {
                    case "incomplete":
                        PlayerPrefs.SetString(sceneName, "silver");
                        break;
                    case "bronze":
                        PlayerPrefs.SetString(sceneName, "silver");
                        break;
                    case "":
                        PlayerPrefs.SetString(sceneName, "silver");
                        break;
                }
            }

            if (!PlayerPrefs.HasKey("firstmedal"))
            {
                PlayerPrefs.SetInt("firstmedal", 1);
                Social.ReportProgress("ACHIEVEMENT_FIRST_MEDAL_ID", 100, null);
            }
        }
        else if (starCount >= bronze)
        {
            // bronze
            medalImage.color = bronzeColor;
            medalText.text = "BRONZE";
            coinsEarned = bronzeCoins;
            coinsEarnedText.text = bronzeCoins.ToString();
            int coinBalance = PlayerPrefs.GetInt("coinBalance");
            coinBalance += bronzeCoins;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
            canNext = true;

            if (bestFinish != null)
            {
                switch (bestFinish)
                {
                    case "incomplete":
                        PlayerPrefs.SetString(sceneName, "bronze");
                        break;
                    case "":
                        PlayerPrefs.SetString(sceneName, "bronze");
                        break;
                }
            }

            if (!PlayerPrefs.HasKey("firstmedal"))
            {
                PlayerPrefs.SetInt("firstmedal", 1);
                Social.ReportProgress("ACHIEVEMENT_FIRST_MEDAL_ID", 100, null);
            }
        }
        else
        {
            // incomplete
            incomplete = true;
            // No coins are added and no best finish is written; only the current balance is shown.
            medalImage.color = incompleteColor;
            medalText.text = "INCOMPLETE";

            int coinBalance = PlayerPrefs.GetInt("coinBalance");
            coinBalanceText.text = coinBalance.ToString();
        }

        // Runs after this run's finish is stored, so the current event counts toward the totals.
        CountMedals();   // count medals for all externtion events (same script on each event scene)

        Scene currScene = SceneManager.GetActiveScene();
        string currSceneName = currScene.name;
        // The final character of the scene name marks the fifth event of a track. There, the next
        // button needs all five medals for that track.
        string lastChar = currSceneName.Substring(currSceneName.Length - 1);
        
        // A fifth scene whose name is not listed below leaves the next button hidden even with a
        // medal.
        if (lastChar == "5" && canNext)
        {
            Debug.Log("this is a 5th scene");

            if (currScene.name == "TheOval_Event_5" && theOvalMedals == 5)
            {
                nextButton.SetActive(true);
            }
            else if (currScene.name == "Monument_Event_5" && theMomumentMedals == 5)
            {
                nextButton.SetActive(true);
            }
            else if (currScene.name == "TheKey_Event_5" && theKeyMedals == 5)
            {
                nextButton.SetActive(true);
            }
            else if (currScene.name == "Creature_Event_5" && theCreatureMedals == 5)
            {
                nextButton.SetActive(true);
            }
            else if (currScene.name == "Serpent_Event_5" && theSerpentMedals == 5)
            {
                nextButton.SetActive(true);
            }
            else if (currScene.name == "Capital_Event_5" && theCapitalMedals == 5)
            {
                nextButton.SetActive(true);
            }
        }
        else if (canNext)
        {
            nextButton.SetActive(true);
        }

        eventText.text = string.Empty;
        // The end panel is shown only after all text, medal and button states are set.
        endPanel.SetActive(true);

        // switch cameras
        gameCamera.enabled = false;

        // switch to overhead camera for raceline 
        trackCamera.enabled = true;

        // if rewarded video ads are ready, allow player to double coin earnings
        if (Advertisement.IsReady("rewardedVideo") && !incomplete)
        {
            Debug.Log("rewarded video ready");
            // Offered only when a medal was earned, since incomplete results earn no coins to
            // double.
            doubleCoinsButton.SetActive(true);
        }
    }

    /// <summary>
    /// For each of the six tracks, checks events 1 to 5. A missing key is skipped, but a stored
    /// "incomplete" stops counting that track. For example, Oval events 1 to 3 at gold, 4 missing
    /// and 5 at bronze gives 4.
    /// </summary>
    private void CountMedals()
    {
        Debug.Log("count medals");
        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("TheOval_Event_" + i))
            {
                string bestFinish = PlayerPrefs.GetString("TheOval_Event_" + i);
                if (bestFinish == "incomplete")
                {
                    break;
                }
                theOvalMedals += 1;
                Debug.Log("oval medas = " + theOvalMedals);
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Monument_Event_" + i))
            {
                string bestFinish = PlayerPrefs.GetString("Monument_Event_" + i);
                if (bestFinish == "incomplete")
                {
                    break;
                }
                theMomumentMedals += 1;
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("TheKey_Event_" + i))
            {
                string bestFinish = PlayerPrefs.GetString("TheKey_Event_" + i);
                if (bestFinish == "incomplete")
                {
                    break;
                }
                theKeyMedals += 1;
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Creature_Event_" + i))
            {
                string bestFinish = PlayerPrefs.GetString("Creature_Event_" + i);
                if (bestFinish == "incomplete")
                {
                    break;
                }
                theCreatureMedals += 1;
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Serpent_Event_" + i))
            {
                string bestFinish = PlayerPrefs.GetString("Serpent_Event_" + i);
                if (bestFinish == "incomplete")
                {
                    break;
                }
                theSerpentMedals += 1;
            }
        }

        for (int i = 1; i < 6; i++)
        {
            if (PlayerPrefs.HasKey("Capital_Event_" + i))
            {
                string bestFinish = PlayerPrefs.GetString("Capital_Event_" + i);
                if (bestFinish == "incomplete")
                {
                    break;
                }
                theCapitalMedals += 1;
            }
        }
    }

    /// <summary>
    /// The reward is applied only through HandleShowResult once the video reports its outcome.
    /// </summary>
    public void DoubleCoins()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        ShowOptions options = new ShowOptions
        {
            resultCallback = HandleShowResult
        };
        Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// On Finished, coinsEarned is added a second time and the doubled amount is displayed. With
    /// goldCoins at 50, the balance gains 50 more and the display shows 100. Hiding the button
    /// prevents a repeat, while Skipped or Failed leave it visible.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                {
                    // Multiply coins by two
                    int coinBalance = PlayerPrefs.GetInt("coinBalance");
                    coinBalance += coinsEarned;
                    PlayerPrefs.SetInt("coinBalance", coinBalance);
                    coinBalanceText.text = coinBalance.ToString();
                    coinsEarnedText.text = (coinsEarned * 2).ToString();
                    doubleCoinsButton.SetActive(false);
                    break;
                }
            case ShowResult.Skipped:
                {
                    Debug.Log("The ad was skipped before reaching the end.");
                    break;
                }
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Returning early ignores calls before "GO" and repeated calls after the finish.
    /// </summary>
    public void EventFinished()
    {
        if (!eventStarted)
        {
            return;
        }
       
        if (musicManager != null)
        {
            musicManager.FadeOn();
        }
        eventText.text = "FINISH";
        // Freezes the car so its statistics stop changing before ShowScoreboard reads them.
        playerRb.isKinematic = true;
        eventStarted = false;
        StartCoroutine(ShowScoreboard());
    }

    /// <summary>
    /// Time scale and master volume are restored first, because pausing sets them to 0 and -80 dB
    /// and they would otherwise carry into the reloaded scene.
    /// </summary>
    public void Restart()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        myAudio.clip = confirm;
        myAudio.Play();
        masterMixer.SetFloat("MasterVol", 0f);
        Time.timeScale = 1f;
        int sceneIndex = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(sceneIndex);
    }

    public void MainMenu()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        myAudio.clip = menuBack;
        myAudio.Play();
        masterMixer.SetFloat("MasterVol", 0f);
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Loads the next build index, or returns to the main menu when this is the last scene in the
    /// build.
    /// </summary>
    public void NextEvent()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        myAudio.clip = menuForward;
        myAudio.Play();
        masterMixer.SetFloat("MasterVol", 0f);
        Time.timeScale = 1f;
        int thisScene = SceneManager.GetActiveScene().buildIndex;
        int nextScene = thisScene + 1;
        if (nextScene < SceneManager.sceneCountInBuildSettings)
        {
            SceneManager.LoadScene(nextScene);
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
        
    }

    /// <summary>
    /// Pausing freezes time, hides the driving controls and mutes the master mixer at -80 dB;
    /// resuming restores time scale 1 and 0 dB.
    /// </summary>
    public void TogglePause()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        if (!isPaused)
        {
            myAudio.clip = menuForward;
            myAudio.Play();
            isPaused = true;
            pausePanel.SetActive(true);
            Time.timeScale = 0;
            wheelImage.enabled = false;
            brakeImage.enabled = false;
            pauseImage.enabled = false;
            masterMixer.SetFloat("MasterVol", -80f);
        }
        else
        {
            isPaused = false;
            pausePanel.SetActive(false);
            myAudio.clip = confirm;
            myAudio.Play();
            Time.timeScale = 1;
            wheelImage.enabled = true;
            brakeImage.enabled = true;
            pauseImage.enabled = true;
            masterMixer.SetFloat("MasterVol", 0f);
        }
    }
}
