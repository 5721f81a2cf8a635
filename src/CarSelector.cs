/*
 * Runs the car showroom. One index picks which car object is shown, and CycleLeft and CycleRight
 * wrap it around carPrefabs while canCycle is set. Each move resets the drive, buy, premium,
 * customize and official objects from the saved purchase flag, the saved selection and the coin
 * balance. Choices persist in PlayerPrefs under selectedCar, firstCar and one car_<i>_purchased
 * key per car, where a missing key reads as 0, meaning not purchased. EnableCycle must run before
 * cycling, DisableSelector hides everything, Buy hands off to a confirm menu and ConfirmPurchase
 * saves the result.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class CarSelector : MonoBehaviour
{
    public GameObject[] carPrefabs;
    /// <summary>
    /// Index into carPrefabs of the car on show; it can differ from the saved selectedCar until
    /// Select or ConfirmPurchase writes it.
    /// </summary>
    public int index;
    /// <summary>
    /// Gate for the cycle buttons: EnableCycle sets it, and DisableCycle and DisableSelector clear
    /// it.
    /// </summary>
    private bool canCycle;
    public GameObject tableBase;
    public GameObject tableTop;
	public GameObject driveObj;
    public GameObject buyObj;
    public GameObject premiumObj;
    public GameObject customizeObj;
    public GameObject mainMenuObj;
    public GameObject officialObj;
    public Button buyBtn;
    public Text priceText;
    private MenuManager menuManager;
    private PurchaseManager purchaseManager;

    [Header("Available Colors")]
    public Color[] availableColors;
    private Color previewColor;

    private AudioSource myAudio;
    public AudioClip cycleBeep;
    public AudioClip confirm;
    
    void Awake()
	{
        // On first run the saved choice defaults to car 0. With no firstCar key the main menu
        // stays hidden until Select or ConfirmPurchase brings it back, so a first pick is forced.
        if(!PlayerPrefs.HasKey("selectedCar"))
        {
            PlayerPrefs.SetInt("selectedCar", 0);
        }

        index = PlayerPrefs.GetInt("selectedCar");
        menuManager = FindObjectOfType<MenuManager>();
        purchaseManager = FindObjectOfType<PurchaseManager>();
        myAudio = GetComponent<AudioSource>();

        if(!PlayerPrefs.HasKey("firstCar"))
        {
            mainMenuObj.SetActive(false);
        }

	}

    void Start()
    {
        // Counts purchase flags equal to 1 over the first 19 indices and reports the all-cars
        // achievement at full progress only when all of them are set.
        int unlockedCars = 0;

        for(int i = 0; i < 19; i ++) // change if new cars are added.
        {
            int checkPurchaseResult = 0;

            if(PlayerPrefs.HasKey("car_" + i + "_purchased"))
            {
                checkPurchaseResult = PlayerPrefs.GetInt("car_" + i + "_purchased");
            }

            if(checkPurchaseResult == 1)
            {
                unlockedCars += 1;
            }
        }

        int checkSessions = 0;

        if(PlayerPrefs.HasKey("sessions"))
        {
            checkSessions = PlayerPrefs.GetInt("sessions", 0);
        }

        else
        {
            PlayerPrefs.SetInt("sessions", 0);
        }

        if(unlockedCars == 19)
        {
            Social.ReportProgress("ACHIEVEMENT_ALL_CARS_ID", 100, null);
        }
    }

    public void CycleLeft()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        // The haptic fires even while cycling is locked; the guard only stops the sound and the
        // index change.
        if(!canCycle) {return;}
        myAudio.clip = cycleBeep;
        myAudio.Play();
        carPrefabs[index].SetActive(false);
        index--;

        // Wraps from the first car to the last.
        if(index < 0)
        {
            index = carPrefabs.Length - 1;
        }

        carPrefabs[index].SetActive(true);
        
        // Indices 16, 17 and 18 are handled as a group throughout: they show officialObj, are
        // offered through premiumObj instead of the coin buy, and never turn customizeObj on.
        if(index == 16 || index == 17 || index == 18)
        {
            officialObj.SetActive(true);
        }
        else
        {
            officialObj.SetActive(false);
        }

        int checkPurchaseResult = PlayerPrefs.GetInt("car_" + index + "_purchased");

        // An owned car that is not the saved choice offers Drive. An owned, saved car offers
        // Customize, except 16 to 18, where customizeObj is left as it was.
        if(checkPurchaseResult == 1)
        {
            if(index != PlayerPrefs.GetInt("selectedCar"))
            {
                driveObj.SetActive(true);
                buyObj.SetActive(false);
                premiumObj.SetActive(false);
                customizeObj.SetActive(false);
            }

            else
            {
                driveObj.SetActive(false);
                buyObj.SetActive(false);
                premiumObj.SetActive(false);
                
                if(index != 16 && index != 17 && index != 18) // You can edit these cars preferences
                {
                    customizeObj.SetActive(true);
                }
            }
        }

        else
        {
            if(index == 16 || index == 17 || index == 18)
            {
                buyObj.SetActive(false);
                driveObj.SetActive(false);
                customizeObj.SetActive(false);
                premiumObj.SetActive(true);
            }

            else
            {
                // An unowned regular car shows Buy only when the balance covers the fixed 10000
                // price; otherwise every button is hidden and buyBtn is made non-interactable.
                if(purchaseManager.coinBalance >= 10000)
                {
                    premiumObj.SetActive(false);
                    buyObj.SetActive(true);
                    driveObj.SetActive(false);
                    buyBtn.interactable = true;
                    customizeObj.SetActive(false);
                }

                else
                {
                    premiumObj.SetActive(false);
                    buyObj.SetActive(false);
                    driveObj.SetActive(false);
                    buyBtn.interactable = false;
                    customizeObj.SetActive(false);
                }
            }
        }
    }

    public void CycleRight()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        if(!canCycle) {return;}
        myAudio.clip = cycleBeep;
        myAudio.Play();
        carPrefabs[index].SetActive(false);
        index++;

        // Wraps from the last car to the first.
        if(index > carPrefabs.Length - 1)
        {
            index = 0;
        }

        carPrefabs[index].SetActive(true);

        if(index == 16 || index == 17 || index == 18)
        {
            officialObj.SetActive(true);
        }
        else
        {
            officialObj.SetActive(false);
        }

        // Same panel rules as CycleLeft, applied to the new index.
        int checkPurchaseResult = PlayerPrefs.GetInt("car_" + index + "_purchased");

        if(checkPurchaseResult == 1)
        {
            if(index != PlayerPrefs.GetInt("selectedCar"))
            {
                driveObj.SetActive(true);
                premiumObj.SetActive(false);
                buyObj.SetActive(false);
                customizeObj.SetActive(false);
            }

            else
            {
                driveObj.SetActive(false);
                buyObj.SetActive(false);
                premiumObj.SetActive(false);
                
                if(index != 16 && index != 17 && index != 18)
                {
                    customizeObj.SetActive(true);
                }
            }
        }

        else
        {
            if(index == 16 || index == 17 || index == 18)
            {
                buyObj.SetActive(false);
                driveObj.SetActive(false);
                customizeObj.SetActive(false);
                premiumObj.SetActive(true);
            }

            else
            {
                if(purchaseManager.coinBalance >= 10000)
                {
                    buyObj.SetActive(true);
                    premiumObj.SetActive(false);
                    driveObj.SetActive(false);
                    buyBtn.interactable = true;
                    customizeObj.SetActive(false);
                }

                else
                {
                    premiumObj.SetActive(false);
                    buyObj.SetActive(false);
                    driveObj.SetActive(false);
                    buyBtn.interactable = false;
                    customizeObj.SetActive(false);
                }
            }
        }
    }

	public void EnableCycle()
	{
        if(index == 16 || index == 17 || index == 18)
        {
            officialObj.SetActive(true);
        }
        else
        {
            officialObj.SetActive(false);
        }

		canCycle = true;
        carPrefabs[index].SetActive(true);
        tableBase.SetActive(true);
        tableTop.SetActive(true);

        // For an owned car only customizeObj is set here; drive, buy and premium keep whatever
        // state they already had.
        int checkPurchaseResult = PlayerPrefs.GetInt("car_" + index + "_purchased");

        if(checkPurchaseResult == 1)
        {
            if(index != 16 && index != 17 && index != 18)
            {
                customizeObj.SetActive(true);
            }
            else
            {
                customizeObj.SetActive(false);
            }
        }

        else
        {
            if(index == 16 || index == 17 || index == 18)
            {
                buyObj.SetActive(false);
                driveObj.SetActive(false);
                customizeObj.SetActive(false);
                premiumObj.SetActive(true);
            }

            else
            {
                if(purchaseManager.coinBalance >= 10000)
                {
                    premiumObj.SetActive(false);
                    buyObj.SetActive(true);
                    driveObj.SetActive(false);
                    buyBtn.interactable = true;
                    customizeObj.SetActive(false);
                }

                else
                {
                    premiumObj.SetActive(false);
                    buyObj.SetActive(false);
                    driveObj.SetActive(false);
                    buyBtn.interactable = false;
                    customizeObj.SetActive(false);
                }
            }
        }
	}

    public void DisableCycle()
	{
		canCycle = false;
	}

    /// <summary>
    /// Hides every car and button and restores index to the saved choice, so the next EnableCycle
    /// opens on the saved car.
    /// </summary>
    public void DisableSelector()
    {
        canCycle = false;
        int checkIndexResult = PlayerPrefs.GetInt("selectedCar");

        for(int i = 0; i < carPrefabs.Length; i ++)
        {
            carPrefabs[i].SetActive(false);
        }

        index = checkIndexResult;

        buyObj.SetActive(false);
        premiumObj.SetActive(false);
        driveObj.SetActive(false);
        customizeObj.SetActive(false);
        tableBase.SetActive(false);
        tableTop.SetActive(false);
    }

    /// <summary>
    /// Saves the shown car as the selection; no purchase flag is checked here.
    /// </summary>
    public void Select()
	{
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        buyObj.SetActive(false);
		driveObj.SetActive(false);

        if(index != 16 && index != 17 && index != 18)
        {
            customizeObj.SetActive(true);
        }
        
		PlayerPrefs.SetInt("selectedCar", index);
        myAudio.clip = confirm;
        myAudio.Play();

        // On the very first pick, firstCar is written with the car index. This class reads only
        // whether the key exists, so the value does not matter here.
        if(!PlayerPrefs.HasKey("firstCar"))
        {
            PlayerPrefs.SetInt("firstCar", index);
            PlayerPrefs.SetInt("selectedCar", index);

            if(!mainMenuObj.activeSelf)
            {
                mainMenuObj.SetActive(true);
            }
        }
	}

    public void Buy()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        // Sets the shown price to 10000 and marks the pending purchase as a car before the confirm
        // menu opens; nothing is saved until ConfirmPurchase.
        priceText.text = "10000";
        purchaseManager.purchaseType = PurchaseManager.PurchaseType.Car;
        menuManager.ConfirmMenu();
    }

    public void ConfirmPurchase()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
        PlayerPrefs.SetInt("selectedCar", index);
        // Saves the shown car as both owned and selected.
        PlayerPrefs.SetInt("car_" + index + "_purchased", 1);
        buyObj.SetActive(false);
        premiumObj.SetActive(false);
		driveObj.SetActive(false);

        if(index != 16 && index != 17 && index != 18)
        {
            customizeObj.SetActive(true);
        }

        else
        {
            // Buying any of 16, 17 or 18 unlocks all three at once.
            PlayerPrefs.SetInt("car_" + 16 + "_purchased", 1);
            PlayerPrefs.SetInt("car_" + 17 + "_purchased", 1);
            PlayerPrefs.SetInt("car_" + 18 + "_purchased", 1);
        }

        if(!mainMenuObj.activeSelf)
        {
            mainMenuObj.SetActive(true);
        }

        // Writes firstCar as 1 whatever the index, so a first purchase also counts as the first
        // pick and the main menu stays visible after that.
        PlayerPrefs.SetInt("firstCar", 1);
    }
}
