/*
 * Exercises the store: coin packs, remove-ads, restore, cancelled purchases, the free-coins ad,
 * purchase reminders and interstitial ads. Purchases first fail with a declined payment and
 * succeed once testStorePays is set, and the tests read the balance, prefs, panel states and the
 * lines written to output. Ads counts interstitial lines in that output, so a test checking
 * several loads clears it between rounds. Prefs such as sessions, counts and targets are set
 * before a scene loads so its startup sees them.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;
using static EMBase.STATE;

public class StoreTests : MenuGame
{
    [Fact]
    public void CoinPackBoughtAfterAnEventGoesToTheMenuShowingIt()
    {
        Load("MainMenu");
        // A first launch picks car 0 and returns to the menu, then an event round trip precedes
        // the purchase.
        Run("CarSelector Select\nMenuManager MainMenu\nwait 0.5");
        Load("TheOval_Event_1");
        Load("MainMenu");
        PlayerPrefs.SetInt("coinBalance", 20000);
        // The balance is raised before this load so the label starts at 20000.
        Load("MainMenu");
        UnityPurchasing.testStorePays = true;
        Run("PurchaseManager BuyConsumable difd_10k");
        // 20000 plus the 10000 pack gives 30000, and the label follows.
        Assert.Equal(30000, PlayerPrefs.GetInt("coinBalance"));
        Assert.Equal("30000", Find<UnityEngine.UI.Text>("CoinBalanceText").text);
    }

    [Theory]
    [InlineData("difd_10k", 10000)]
    [InlineData("difd_35k", 35000)]
    [InlineData("difd_70k", 70000)]
    [InlineData("difd_150k", 150000)]
    [InlineData("difd_300k", 300000)]
    public void CoinPackIsGrantedOnlyWhenTheStorePays(string product, int coins)
    {
        Menu();
        Run("MenuManager StoreMenu\nwait 0.5\nPurchaseManager BuyConsumable " + product);
        // The first attempt is declined and the balance stays at the starting 10500.
        Assert.Contains("Product: '" + product + "', PurchaseFailureReason: PaymentDeclined", output.ToString());
        Assert.Equal(10500, Coins());
        UnityPurchasing.testStorePays = true;
        Run("PurchaseManager BuyConsumable " + product);
        // A paid pack adds its amount, for example 10500 + 35000 = 45500.
        Assert.Equal(10500 + coins, Coins());
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, "difd_removeads")]
    [InlineData(RuntimePlatform.IPhonePlayer, "difd_removeinterstitials")]
    public void RemoveAdsIsGrantedOnlyWhenPaidAndStopsInterstitials(RuntimePlatform platform, string product)
    {
        Application.platform = platform;
        // Three sessions and a target of 99 keep interstitials from showing before the purchase.
        PlayerPrefs.SetInt("sessions", 3);
        PlayerPrefs.SetInt("interstitialTarget", 99);
        Menu();
        Run("MenuManager StoreMenu\nwait 0.5\nPurchaseManager BuyRemoveAds");
        Assert.Contains("Product: '" + product + "', PurchaseFailureReason: PaymentDeclined", output.ToString());
        Assert.True(Shown("RemoveAdsButton"));
        UnityPurchasing.testStorePays = true;
        Run("PurchaseManager BuyRemoveAds");
        Assert.Equal(1, PlayerPrefs.GetInt("removeAds"));
        Assert.False(Shown("RemoveAdsButton"));
        // Setting the count to 99 brings it to the target, so only the removed ads keep the next
        // loads from showing an interstitial.
        PlayerPrefs.SetInt("interstitialCount", 99);
        Load("MainMenu");
        Load("TheOval_Event_1");
        Load("MainMenu");
        Assert.False(Shown("RemoveAdsButton"));
        Assert.DoesNotContain("Ad: interstitial shown", output.ToString());
    }

    [Fact]
    public void RestoreWorksOnIosOnlyAndItsReminderIsDismissed()
    {
        Menu();
        // On the default platform the restore button is hidden and restoring fails as not
        // supported, leaving the reminder closed.
        Assert.False(Shown("RestoreButton"));
        Run("PurchaseManager RestorePurchases\nwait 0.5");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", output.ToString());
        Assert.Equal(CLOSED, State("RestoreReminder"));
        // On iOS, after a reload, the button shows in options and a restore opens the reminder.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Load("MainMenu");
        Run("MenuManager OptionsMenu\nwait 0.5");
        Assert.True(Shown("RestoreButton"));
        Run("PurchaseManager RestorePurchases\nwait 0.5");
        Assert.Contains("RestorePurchases continuing: True", output.ToString());
        Assert.Equal(OPENED, State("RestoreReminder"));
        Run("PurchaseManager DismissReminder\nwait 0.5");
        Assert.Equal(CLOSED, State("RestoreReminder"));
    }

    [Theory]
    [InlineData("CarSelector CycleRight\nCarSelector Buy", "GaragePanel")]
    [InlineData("MenuManager CustomizeMenu\nCustomizeSelector StartCustomize\nwait 0.5\nCustomizeSelector CycleRight\nCustomizeSelector Select", "CustomizePanel")]
    public void CancelGoesBackWithoutBuying(string choose, string panel)
    {
        Menu(0);
        Run(Garage + choose + "\nwait 0.5\nPurchaseManager CancelPurchase\nwait 0.5");
        Assert.Equal(OPENED, State(panel));
        Assert.Equal(CLOSED, State("ConfirmPanel"));
        Assert.Equal(10500, Coins());
        // Cancelling leaves the coins, car 1's purchase key and car 0's primary pref unchanged.
        Assert.False(PlayerPrefs.HasKey("car_1_purchased"));
        Assert.Equal("CC1919", PlayerPrefs.GetString("car_0_primary"));
    }

    [Theory]
    [InlineData(ShowResult.Finished, 11000)]
    [InlineData(ShowResult.Skipped, 10500)]
    [InlineData(ShowResult.Failed, 10500)]
    public void FreeCoinsPayOnlyForAWatchedAd(ShowResult result, int coins)
    {
        // The ad result is fixed before the load; only Finished pays 500, moving 10500 to 11000.
        Advertisement.result = result;
        Menu();
        Run("wait 0.5");
        // The free-coins button is open after half a second and closes after one try whatever the
        // result.
        Assert.Equal(OPENED, State("FreeCoinsButton"));
        Run("PurchaseManager FreeCoins\nwait 0.5");
        Assert.Contains("Ad: rewardedVideo shown, " + result, output.ToString());
        Assert.Equal(coins, Coins());
        Assert.Equal(CLOSED, State("FreeCoinsButton"));
    }

    /// <summary>
    /// Each load of MainMenu counts one toward a reminder (target 5 here); it shows when the count
    /// reaches the target with coins enough to buy, and is dismissed.
    /// </summary>
    [Theory]
    [InlineData("customization", 4, 500, true)]
    [InlineData("customization", 3, 500, false)]
    [InlineData("customization", 4, 499, false)]
    [InlineData("vehicle", 4, 10000, true)]
    [InlineData("vehicle", 3, 10000, false)]
    [InlineData("vehicle", 4, 9999, false)]
    public void ReminderShowsWhenDueWithCoinsEnough(string kind, int count, int coins, bool shown)
    {
        // Builds the reminder's object name by capitalizing the kind, so vehicle gives
        // VehicleReminder.
        string reminder = char.ToUpper(kind[0]) + kind.Substring(1) + "Reminder";
        PlayerPrefs.SetInt(kind + "ReminderCount", count);
        PlayerPrefs.SetInt(kind + "ReminderTarget", 5);
        // Coins must reach the price in question, 500 for a customization and 10000 for a vehicle,
        // so 499 and 9999 keep the reminder closed.
        PlayerPrefs.SetInt("coinBalance", coins);
        // Loading MainMenu adds one to the count: 4 reaches the target 5, while 3 only reaches 4.
        Menu();
        Run("wait 0.5");
        Assert.Equal(shown ? OPENED : CLOSED, State(reminder));
        // A shown reminder resets its count to 0; otherwise the count keeps the load's increase.
        Assert.Equal(shown ? 0 : count + 1, PlayerPrefs.GetInt(kind + "ReminderCount"));
        Run("PurchaseManager DismissReminder\nwait 0.5");
        Assert.Equal(CLOSED, State(reminder));
    }

    [Fact]
    public void InterstitialFollowsTheTargetNumberOfEventsFromTheThirdSession()
    {
        // With a target of 3, the interstitial appears only in the loop's third round.
        PlayerPrefs.SetInt("interstitialTarget", 3);
        Menu();

        for (int i = 1; i <= 4; i++)
        {
            Load("TheOval_Event_1");
            // It shows on the event load, and the following MainMenu load adds no second one.
            Assert.Equal(i == 3 ? 1 : 0, Ads());
            Load("MainMenu");
            Assert.Equal(i == 3 ? 1 : 0, Ads());
            // Clearing the output makes each round count only its own ads.
            output.GetStringBuilder().Clear();
        }
    }

    /// <summary>
    /// An interstitial needs ads not removed, three sessions and the count at its target (4 here);
    /// an event scene counts one event and one session as it starts.
    /// </summary>
    [Theory]
    [InlineData("MainMenu", 0, 3, 4, true)]
    [InlineData("MainMenu", 1, 3, 4, false)]
    [InlineData("MainMenu", 0, 2, 4, false)]
    [InlineData("MainMenu", 0, 3, 3, false)]
    [InlineData("TheOval_Event_1", 0, 2, 3, true)]
    [InlineData("TheOval_Event_1", 1, 2, 3, false)]
    [InlineData("TheOval_Event_1", 0, 1, 3, false)]
    [InlineData("TheOval_Event_1", 0, 2, 2, false)]
    public void InterstitialNeedsAdsSessionsAndCount(string scene, int removeAds, int sessions, int count, bool shown)
    {
        // Each row changes one condition from a showing case.
        PlayerPrefs.SetInt("removeAds", removeAds);
        PlayerPrefs.SetInt("sessions", sessions);
        PlayerPrefs.SetInt("interstitialCount", count);
        PlayerPrefs.SetInt("interstitialTarget", 4);
        // firstCar keeps MainMenu from starting the welcome.
        PlayerPrefs.SetInt("firstCar", 0);
        // An event scene adds one session and one count before deciding, so 2 and 3 there match 3
        // and 4 on MainMenu.
        Load(scene);
        Run("wait 0.2");
        Assert.Equal(shown ? 1 : 0, Ads());

        if (shown)
        {
            Assert.Equal(0, PlayerPrefs.GetInt("interstitialCount"));
            // After showing, the count resets and a new target is drawn, expected between 4 and 7.
            Assert.InRange(PlayerPrefs.GetInt("interstitialTarget"), 4, 7);
        }
    }

    private int Ads()
    {
        // Counts every interstitial line in the output so far.
        return Regex.Matches(output.ToString(), "Ad: interstitial shown").Count;
    }
}
