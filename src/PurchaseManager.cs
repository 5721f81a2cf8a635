/*
 * Runs the game's in-app store, its coin wallet and the pacing of ads and reminders from one
 * component. Start loads the coin balance from PlayerPrefs, along with the counters and random
 * targets that pace ads and reminders, then registers nine products with Unity IAP. The store
 * later calls back into OnInitialized, ProcessPurchase and OnPurchaseFailed through
 * IStoreListener. Purchases, rewarded ads and coin-priced unlocks all change coinBalance, and each
 * change is written at once to PlayerPrefs and to coinBalanceText so the three stay in step.
 * Update polls every frame to open the rewarded-ad button, show interstitials and open purchase
 * reminders once their counters reach their targets.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

public class PurchaseManager : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Set in OnInitialized and null until store initialization succeeds; IsInitialized checks it
    /// together with m_StoreExtensionProvider.
    /// </summary>
    private IStoreController m_StoreController;
    /// <summary>
    /// Also set in OnInitialized; RestorePurchases gets the Apple extension from it.
    /// </summary>
    private IExtensionProvider m_StoreExtensionProvider;

    // Product ID list
    public static string coins10k = "difd_10k";
    public static string coins35k = "difd_35k";
    public static string coins70k = "difd_70k";
    public static string coins150k = "difd_150k";
    public static string coins300k = "difd_300k";
    /// <summary>
    /// Android buys removeads and bifbcarpack, and every other platform buys removeinterstitials
    /// and bifbcarpack1; ProcessPurchase grants the same result for either ID of a pair.
    /// </summary>
    public static string removeads = "difd_removeads";
    public static string bifbcarpack = "difd_bifbcarpack";
    public static string removeinterstitials = "difd_removeinterstitials";
    public static string bifbcarpack1 = "difd_bifbcarpack1";

    //Types of purchases
    public enum PurchaseType { Car, Customization, Coins }
    /// <summary>
    /// Chooses the branch in ConfirmPurchase and CancelPurchase; ConfirmPurchase has no Coins case,
    /// so with Coins selected it only plays the haptic.
    /// </summary>
    public PurchaseType purchaseType;

    private MenuManager menuManager;
    private CustomizeSelector customizeSelector;
    private CarSelector carSelector;

    /// <summary>
    /// Mirrors the PlayerPrefs key coinBalance; every change in this class writes the key and
    /// refreshes coinBalanceText in the same step.
    /// </summary>
    public int coinBalance;
    public Text coinBalanceText;
    public EMOpenCloseMotion freeCoinsBTN;
    public GameObject removeAdsButton;

    //Bool to keep track of ad button's first appearance
    private bool buttonActive;

    //Track how many interstitials have been shown
    private int interstitialCount;
    /// <summary>
    /// Interstitials become due once interstitialCount reaches this value; 4 only holds until Start
    /// loads or rolls a stored target.
    /// </summary>
    private int interstitialTarget = 4;

    //Track removed ads status, sessions, and reminder counts
    private int removedAds;
    /// <summary>
    /// Loaded in Start; Update shows no interstitial until this is at least 3.
    /// </summary>
    private int sessions;
    /// <summary>
    /// Counts launches: Start adds one on every run after the first, and Update opens the
    /// customization reminder when this reaches customizationReminderTarget.
    /// </summary>
    private int customizationReminderCount;
    private int customizationReminderTarget = 3;
    /// <summary>
    /// Counted per launch in the same way as the customization reminder, but checked against
    /// vehicleReminderTarget.
    /// </summary>
    private int vehicleReminderCount;
    private int vehicleReminderTarget = 3;

    public EMOpenCloseMotion customizationReminderMotion;
    public EMOpenCloseMotion vehicleReminderMotion;
    public EMOpenCloseMotion restoreReminder;

    /// <summary>
    /// Each setting follows one pattern: if the key is missing, write a default (a random roll for
    /// targets) and use it, otherwise load the stored value. Int fields already start at 0, so
    /// branches that only write 0 leave the field untouched.
    /// </summary>
    void Start()
    {
        //Load coinBalance and update text display
        if (!PlayerPrefs.HasKey("coinBalance")) {
            // A first run starts the player with 10500 coins, which covers one 10000-coin car plus
            // one 500-coin customization at the prices ConfirmPurchase charges.
            PlayerPrefs.SetInt("coinBalance", 10500);
            coinBalance = 10500;
        }
        else {
            coinBalance = PlayerPrefs.GetInt("coinBalance");
        }
        coinBalanceText.text = coinBalance.ToString();

        // ProcessPurchase and ConfirmPurchase use these references; they are looked up before
        // InitializePurchasing starts the store.
        customizeSelector = FindObjectOfType<CustomizeSelector>();
        carSelector = FindObjectOfType<CarSelector>();
        menuManager = FindObjectOfType<MenuManager>();

        //Initialize IAPs
        if (m_StoreController == null) {
            // The store is started only when no controller is held yet; InitializePurchasing also
            // returns early if it is already initialized.
            InitializePurchasing();
        }

        //Load interstitial count
        if (!PlayerPrefs.HasKey("interstitialCount")) {
            PlayerPrefs.SetInt("interstitialCount", 0);
        }
        else {
            interstitialCount = PlayerPrefs.GetInt("interstitialCount");
        }

        //Load interstitial target
        if (!PlayerPrefs.HasKey("interstitialTarget")) {
            // Random.Range with int arguments excludes the upper bound, so the first interstitial
            // target is 3, 4 or 5.
            int target = Random.Range(3, 6);
            PlayerPrefs.SetInt("interstitialTarget", target);

            interstitialTarget = target;
        }
        else {
            interstitialTarget = PlayerPrefs.GetInt("interstitialTarget");
        }

        //Load app sessions
        if (!PlayerPrefs.HasKey("sessions")) {
            PlayerPrefs.SetInt("sessions", 0);
        }
        else {
            sessions = PlayerPrefs.GetInt("sessions");
        }

        //Load customization reminder count
        if (!PlayerPrefs.HasKey("customizationReminderCount")) {
            PlayerPrefs.SetInt("customizationReminderCount", 0);
        }
        else {
            customizationReminderCount = PlayerPrefs.GetInt("customizationReminderCount");
            // The first launch stores 0 without counting, so the count is 1 on the second launch.
            // With a target of 3, the reminder becomes due on the fourth launch if the player has
            // enough coins when Update checks.
            customizationReminderCount++;
            PlayerPrefs.SetInt("customizationReminderCount", customizationReminderCount);
        }

        //Load customization reminder target
        if (!PlayerPrefs.HasKey("customizationReminderTarget")) {
            int target = Random.Range(3, 6);
            PlayerPrefs.SetInt("customizationReminderTarget", target);

            customizationReminderTarget = target;
        }
        else {
            customizationReminderTarget = PlayerPrefs.GetInt("customizationReminderTarget");
        }

        //Load vehicle reminder count
        if (!PlayerPrefs.HasKey("vehicleReminderCount")) {
            PlayerPrefs.SetInt("vehicleReminderCount", 0);
        }
        else {
            // Counted like the customization reminder; the first vehicle target rolled below is 4
            // to 7.
            vehicleReminderCount = PlayerPrefs.GetInt("vehicleReminderCount");
            vehicleReminderCount++;
            PlayerPrefs.SetInt("vehicleReminderCount", vehicleReminderCount);
        }

        //Load vehicle reminder target
        if (!PlayerPrefs.HasKey("vehicleReminderTarget")) {
            int target = Random.Range(4, 8);
            PlayerPrefs.SetInt("vehicleReminderTarget", target);

            vehicleReminderTarget = target;
        }
        else {
            vehicleReminderTarget = PlayerPrefs.GetInt("vehicleReminderTarget");
        }

        //Load removeAds status
        if (!PlayerPrefs.HasKey("removeAds")) {
            PlayerPrefs.SetInt("removeAds", 0);
        }
        else {
            int removed = PlayerPrefs.GetInt("removeAds");
            removedAds = removed;

            // A stored 1 means remove-ads was bought. The button is hidden at launch, and
            // removedAds also keeps Update from showing interstitials.
            if (removedAds == 1) {
                removeAdsButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Registers every product ID with its type and passes this object to UnityPurchasing as the
    /// listener. The result arrives later in OnInitialized or OnInitializeFailed, and until then
    /// purchase and restore calls only log.
    /// </summary>
    public void InitializePurchasing()
    {
        //Don't re-initialize
        if (IsInitialized()) {
            return;
        }

        //Create ConfigurationBuilder, add IAPs and initialize
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // Coin packs are consumable, so they can be bought again and again; the remaining four are
        // non-consumable one-time unlocks.
        builder.AddProduct(coins10k, ProductType.Consumable);
        builder.AddProduct(coins35k, ProductType.Consumable);
        builder.AddProduct(coins70k, ProductType.Consumable);
        builder.AddProduct(coins150k, ProductType.Consumable);
        builder.AddProduct(coins300k, ProductType.Consumable);
        builder.AddProduct(removeads, ProductType.NonConsumable);
        builder.AddProduct(bifbcarpack, ProductType.NonConsumable);
        builder.AddProduct(removeinterstitials, ProductType.NonConsumable);
        builder.AddProduct(bifbcarpack1, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    //Consumable product
    public void BuyConsumable(string id) {
        BuyProductID(id);
    }

    //Non-consumable product
    public void BuyNonConsumable(string nonConId) {
        BuyProductID(nonConId);
    }

    //Remove ads button
    public void BuyRemoveAds() {
        if (Application.platform == RuntimePlatform.Android) {
            BuyNonConsumable(removeads);
        }
        else {
            BuyNonConsumable(removeinterstitials);
        }
    }

    //Bonus car pack button
    public void BuyCarPack() {
        if (Application.platform == RuntimePlatform.Android) {
            BuyNonConsumable(bifbcarpack);
        }
        else {
            BuyNonConsumable(bifbcarpack1);
        }
    }

    //Purchase functionality
    private void BuyProductID(string productId)
    {
        // The haptic fires on every tap, even when the purchase is then refused.
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        if (IsInitialized()) {
            // WithID looks up a product registered in InitializePurchasing. A null result or
            // availableToPurchase being false makes the tap only log.
            Product product = m_StoreController.products.WithID(productId);

            if(product != null && product.availableToPurchase) {
                // Starts the platform purchase flow; the outcome comes back later in
                // ProcessPurchase or OnPurchaseFailed, not here.
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    //Restore purchases for IOS
    public void RestorePurchases()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring runs only on iOS and macOS; other platforms just log.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback opens restoreReminder whatever the result is; any restored products
            // arrive separately through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                restoreReminder.Open(false);
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //Store Controller setup
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Setting both fields is what makes IsInitialized true and enables BuyProductID and
        // RestorePurchases.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // A failure only logs. Both fields stay null, so later purchase taps log that the store is
        // not initialized.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    //Process purchase events
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Each branch matches the product ID with an ordinal, case-sensitive comparison. Coin
        // packs add their amount; for example, coins35k takes a balance of 10500 to 45500, which
        // is saved and shown at once.
        if (string.Equals(args.purchasedProduct.definition.id, coins10k, System.StringComparison.Ordinal)) { //10k

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            coinBalance += 10000;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, coins35k, System.StringComparison.Ordinal)) {//35k

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            coinBalance += 35000;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, coins70k, System.StringComparison.Ordinal)) {//70k

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            coinBalance += 70000;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, coins150k, System.StringComparison.Ordinal)) {//150k

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            coinBalance += 150000;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, coins300k, System.StringComparison.Ordinal)) {//300k

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            coinBalance += 300000;
            PlayerPrefs.SetInt("coinBalance", coinBalance);
            coinBalanceText.text = coinBalance.ToString();
        }
        else if (string.Equals(args.purchasedProduct.definition.id, removeads, System.StringComparison.Ordinal) || string.Equals(args.purchasedProduct.definition.id, removeinterstitials, System.StringComparison.Ordinal)) {//removeads

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Storing 1 keeps ads off on later launches, because Start reads it back into
            // removedAds and hides the button.
            PlayerPrefs.SetInt("removeAds", 1);
            removedAds = 1;
            removeAdsButton.SetActive(false);
        }
        else if (string.Equals(args.purchasedProduct.definition.id, bifbcarpack, System.StringComparison.Ordinal) || string.Equals(args.purchasedProduct.definition.id, bifbcarpack1, System.StringComparison.Ordinal)) {//bifbcarpack

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Marks cars 16, 17 and 18 as owned under keys of the form car_N_purchased.
            PlayerPrefs.SetInt("car_" + 16 + "_purchased", 1);
            PlayerPrefs.SetInt("car_" + 17 + "_purchased", 1);
            PlayerPrefs.SetInt("car_" + 18 + "_purchased", 1);

            // When firstCar exists, the unlock goes through this class's ConfirmPurchase, which
            // charges no coins for indices 16 to 18. Otherwise the car selector confirms directly,
            // but only when it is showing one of those three cars.
            if (PlayerPrefs.HasKey("firstCar")) {
                ConfirmPurchase();
            }
            else if (carSelector.index == 16 || carSelector.index == 17 || carSelector.index == 18) {
                carSelector.ConfirmPurchase();
            }
        }
        else {//Unrecognized product

            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Every branch, including the unrecognized one, returns Complete, which tells Unity IAP
        // the purchase is fully handled.
        return PurchaseProcessingResult.Complete;
    }

    //Purchase fail
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific ID, while ProcessPurchase logs the definition ID.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    //Check for IAP initialization
    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized, so they are either both null or both
        // set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Runs every frame, so each block is gated by a flag or a counter to avoid repeating its
    /// action.
    /// </summary>
    void Update()
    {
        //First Ad availability, show button
        if (Advertisement.IsReady("rewardedVideo")) {
            // buttonActive lets the free-coins button open only the first time a rewarded video is
            // ready in this component's life.
            if (!buttonActive) {
                freeCoinsBTN.Open(false);
                buttonActive = true;
            }
        }

        //Display an interstitial ad
        if (Advertisement.IsReady()) {
            // An interstitial needs all three conditions: the count is at or above the target, ads
            // are not removed, and there have been at least 3 sessions.
            if (interstitialCount >= interstitialTarget) {
                if (removedAds == 0) {
                    if (sessions >= 3) {//Disable interstitials until sessions >= 3
                        Advertisement.Show();

                        // Resetting the count right after Show keeps the next frame from showing
                        // another ad.
                        interstitialCount = 0;
                        PlayerPrefs.SetInt("interstitialCount", interstitialCount);

                        // The new target, 4 to 7, goes to PlayerPrefs, where Start reads it on the
                        // next launch.
                        int newTarget = Random.Range(4, 8);
                        PlayerPrefs.SetInt("interstitialTarget", newTarget);
                    }
                }
            }
        }

        //Display a customization reminder
        if (customizationReminderCount >= customizationReminderTarget) {
            // The reminder opens only when a 500-coin customization is affordable. With fewer
            // coins the count stays at or above the target and the check repeats every frame until
            // coins arrive.
            if (coinBalance >= 500) {
                customizationReminderMotion.Open(false);

                customizationReminderCount = 0;
                PlayerPrefs.SetInt("customizationReminderCount", customizationReminderCount);

                // Later targets are 5 to 9 and are kept in memory as well as in PlayerPrefs. Since
                // the count grows only in Start, the reminder does not open again this session.
                int newTarget = Random.Range(5, 10);
                PlayerPrefs.SetInt("customizationReminderTarget", newTarget);
                customizationReminderTarget = newTarget;
            }
        }

        //Display a vehicle reminder
        if (vehicleReminderCount >= vehicleReminderTarget) {
            // Same flow as the customization reminder, gated on 10000 coins, the price
            // ConfirmPurchase charges for a car.
            if (coinBalance >= 10000) {
                vehicleReminderMotion.Open(false);

                vehicleReminderCount = 0;
                PlayerPrefs.SetInt("vehicleReminderCount", vehicleReminderCount);

                int newTarget = Random.Range(5, 10);
                PlayerPrefs.SetInt("vehicleReminderTarget", newTarget);
                vehicleReminderTarget = newTarget;
            }
        }
    }

    //Called through UI button to confirm purchase
    public void ConfirmPurchase()
    {
        // Both cases set menuManager.madePurchase and switch menus before charging coins and
        // handing the unlock to the matching selector.
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        switch (purchaseType)
        {
            case PurchaseType.Car://Unlock vehicle

                menuManager.madePurchase = true;
                menuManager.GarageMenu();

                // For example, buying any car other than 16, 17 or 18 takes a balance of 10500
                // down to 500.
                if(carSelector.index != 16 && carSelector.index != 17 && carSelector.index != 18) {//Deduct coins unless a car pack vehicle is being purchased
                    coinBalance -= 10000;
                    PlayerPrefs.SetInt("coinBalance", coinBalance);
                    coinBalanceText.text = coinBalance.ToString();
                }

                carSelector.ConfirmPurchase();
                break;

            case PurchaseType.Customization://Unlock customization

                menuManager.madePurchase = true;
                menuManager.CustomizeMenu();

                // A customization costs 500 coins; the balance is saved and shown before
                // customizeSelector records the unlock.
                coinBalance -= 500;
                PlayerPrefs.SetInt("coinBalance", coinBalance);
                coinBalanceText.text = coinBalance.ToString();

                customizeSelector.ConfirmPurchase();
                break;
        }
    }

    //Navigate away from IAP menu (unlock panel)
    public void CancelPurchase()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        // Returns to the menu that matches purchaseType; unlike ConfirmPurchase, this also handles
        // Coins.
        switch (purchaseType)
        {
            case PurchaseType.Car://Go to Garage

                menuManager.GarageMenu();

                break;

            case PurchaseType.Coins://Go to Store

                menuManager.StoreMenu();

                break;

            case PurchaseType.Customization://Go to Customization

                menuManager.CustomizeMenu();

                break;
        }
    }

    //Trigger free coins ad
    public void FreeCoins()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        // HandleShowResult receives the outcome when the rewarded video ends.
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show("rewardedVideo", options);

        // The button closes as soon as the ad is requested, and because buttonActive stays true,
        // Update does not open it again.
        freeCoinsBTN.Close(false);
    }

    //Ad callback
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Only a fully watched video pays 500 coins; skipped and failed views only log.
                coinBalance += 500;
                PlayerPrefs.SetInt("coinBalance", coinBalance);
                coinBalanceText.text = coinBalance.ToString();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");

                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");

                break;
        }
    }

    //Close a reminder prompt
    public void DismissReminder()
    {
        // Each panel is closed only if it is open, so one dismiss button works for whichever
        // reminder is showing.
        if (customizationReminderMotion.motionState == EMBase.STATE.OPENED) {
            customizationReminderMotion.Close(false);
        }

        if (vehicleReminderMotion.motionState == EMBase.STATE.OPENED) {
            vehicleReminderMotion.Close(false);
        }

        if (restoreReminder.motionState == EMBase.STATE.OPENED) {
            restoreReminder.Close(false);
        }

        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
    }
}
