/*
 * Drives the garage through scripted menu commands and checks what the turntable and the car
 * buttons show. Each test saves prefs and owned cars through Menu, opens the garage with the
 * Garage command prefix, then cycles, buys or selects cars with CarSelector and PurchaseManager
 * commands. Visibility is read with Shown, which only finds active objects, so a hidden car or
 * button reads as absent. Car objects are named one above their index, so car 0 is Car1 and car 18
 * is Car19, and cars 16 and up carry the official badge.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static EMBase.STATE;

public class GarageTests : MenuGame
{
    /// <summary>
    /// Every button the garage can show for a car; the ownership theory expects exactly one of
    /// them, or none, to be active.
    /// </summary>
    private static readonly string[] buttons = { "DriveButton", "BuyButton", "PremiumButton", "CustomizeButton" };

    [Fact]
    public void BrowsingCyclesTheCarsOnTheTurntableAndPutsThemAway()
    {
        Menu(0);
        Run(Garage);
        Assert.True(Shown("TableTop"));
        Assert.True(Shown("Car1"));
        // From car 0, one step right lands on car 1, whose object is Car2.
        Run("CarSelector CycleRight");
        Assert.False(Shown("Car1"));
        Assert.True(Shown("Car2"));
        // Two steps left from car 1 wrap past car 0 to the last car, Car19, which shows the badge.
        Run("CarSelector CycleLeft\nCarSelector CycleLeft");
        Assert.True(Shown("Car19"));
        Assert.True(Shown("OfficialBadge"));
        // Disabling the selector hides the turntable, the cars and the buttons, and a cycle sent
        // while it is disabled still brings no car back.
        Run("CarSelector DisableSelector\nCarSelector CycleRight");
        Assert.False(Shown("Car19"));
        Assert.False(Shown("Car1"));
        Assert.False(Shown("TableTop"));
        Assert.False(Shown("PremiumButton"));
        // Enabling it again returns to the selected car 0 with its customize button.
        Run("CarSelector EnableCycle");
        Assert.True(Shown("Car1"));
        Assert.True(Shown("CustomizeButton"));
    }

    /// <summary>
    /// Cars 0, 2 and 17 owned; the shown car is reached through EnableCycle, CycleRight and
    /// CycleLeft in turn, and each must show the same button.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 10500, "CustomizeButton")]
    [InlineData(0, 2, 10500, "DriveButton")]
    [InlineData(0, 17, 10500, "DriveButton")]
    [InlineData(0, 16, 90000, "PremiumButton")]
    [InlineData(0, 1, 10000, "BuyButton")]
    [InlineData(0, 1, 9999, null)]
    [InlineData(17, 17, 10500, null)]
    public void GarageShowsTheButtonForOwnershipCoinsAndPremium(int selected, int car, int coins, string button)
    {
        PlayerPrefs.SetInt("selectedCar", selected);
        PlayerPrefs.SetInt("coinBalance", coins);
        Menu(0, 2, 17);
        Run(Garage);

        // Sends one CycleRight per step from the selected car to the checked one, wrapping at
        // Cars.Count; from 0 to 17 that is 17 presses, and when both are equal none is sent.
        for (int i = selected; i != car; i = (i + 1) % Cars.Count)
        {
            Run("CarSelector CycleRight");
        }

        // The empty command checks the car as first reached; the other two leave it in each
        // direction and come back, so the button must not depend on how the car was reached.
        foreach (string cycle in new[] { "", "CarSelector CycleLeft\nCarSelector CycleRight", "CarSelector CycleRight\nCarSelector CycleLeft" })
        {
            Run(cycle);

            foreach (string b in buttons)
            {
                // A button must be active exactly when it is the expected one; an expected null
                // means every button is hidden.
                Assert.True(Shown(b) == (b == button), b + " at car " + car + " after " + cycle);
            }

            Assert.Equal(car >= 16, Shown("OfficialBadge"));

            // For unowned car 1, priced 10000, the buy button is interactable with 10000 coins and
            // not with 9999.
            if (car == 1)
            {
                Assert.Equal(button != null, Find<CarSelector>("CarSelector").buyBtn.interactable);
            }
        }
    }

    [Fact]
    public void BuyingTheLastCarCostsTenThousandAndReportsAllCarsAtTheNextLoad()
    {
        // Marks cars 2 to the last as owned; with car 0 owned through Menu, car 1 is the only car
        // left to buy.
        for (int i = 2; i < Cars.Count; i++)
        {
            PlayerPrefs.SetInt("car_" + i + "_purchased", 1);
        }

        Menu(0);
        // The closing wait lets the confirm panel finish opening before its state is read.
        Run(Garage + "CarSelector CycleRight\nCarSelector Buy\nwait 0.5");
        Assert.Equal(OPENED, State("ConfirmPanel"));
        Assert.Equal("10000", Find<Text>("PriceText").text);
        Run("PurchaseManager ConfirmPurchase");
        Assert.Equal("Confirm", Find<AudioSource>("MenuManager").clip.name);
        Run("wait 0.5");
        Assert.Equal(OPENED, State("GaragePanel"));
        // The starting 10500 less the 10000 price leaves 500.
        Assert.Equal(500, Coins());
        Assert.Equal(1, PlayerPrefs.GetInt("car_1_purchased"));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedCar"));
        Assert.True(Shown("CustomizeButton"));
        Assert.False(Shown("BuyButton"));
        // The all-cars achievement is not reported during the purchase; it appears only once
        // MainMenu loads again.
        Assert.DoesNotContain("ACHIEVEMENT_ALL_CARS_ID", output.ToString());
        Load("MainMenu");
        Assert.Contains("Achievement ACHIEVEMENT_ALL_CARS_ID: 100%", output.ToString());
    }

    [Fact]
    public void SelectingAnOwnedCarMakesItTheShowcaseCar()
    {
        Menu(0, 2);
        // Two right steps from car 0 reach owned but unselected car 2, which offers Drive.
        Run(Garage + "CarSelector CycleRight\nCarSelector CycleRight");
        Assert.True(Shown("DriveButton"));
        Run("CarSelector Select");
        Assert.Equal(2, PlayerPrefs.GetInt("selectedCar"));
        Assert.False(Shown("DriveButton"));
        Assert.True(Shown("CustomizeButton"));
        Run("CarSelector DisableSelector\nMenuManager MainMenu\nwait 0.5");
        // Selected car 2 becomes the main menu showcase car, Car3(Clone).
        Assert.True(Shown("Car3(Clone)"));
        Assert.False(Shown("Car1(Clone)"));
    }

    /// <summary>
    /// The premium button sells the car pack: paid, it unlocks cars 16 to 18 and selects the shown
    /// one without taking coins; on a first launch it also ends the welcome.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.Android, "difd_bifbcarpack", false)]
    [InlineData(RuntimePlatform.IPhonePlayer, "difd_bifbcarpack1", false)]
    [InlineData(RuntimePlatform.IPhonePlayer, "difd_bifbcarpack1", true)]
    public void CarPackUnlocksThePremiumCarsOnlyWhenPaidAndForNoCoins(RuntimePlatform platform, string product, bool firstLaunch)
    {
        Application.platform = platform;

        // Without a saved firstCar, MainMenu opens straight onto the garage under the welcome;
        // otherwise a returning player owning car 0 opens the garage.
        if (firstLaunch)
        {
            Load("MainMenu");
        }
        else
        {
            Menu(0);
            Run(Garage);
        }

        // One step left from car 0 shows car 18; this first request is declined, so nothing is
        // unlocked.
        Run("CarSelector CycleLeft\nPurchaseManager BuyCarPack");
        Assert.Contains("Product: '" + product + "', PurchaseFailureReason: PaymentDeclined", output.ToString());
        Assert.False(PlayerPrefs.HasKey("car_18_purchased"));
        UnityPurchasing.testStorePays = true;
        // Once testStorePays is set, the same request succeeds, and the wait lets the menus
        // settle.
        Run("PurchaseManager BuyCarPack\nwait 0.5");

        for (int i = 16; i < Cars.Count; i++)
        {
            Assert.Equal(1, PlayerPrefs.GetInt("car_" + i + "_purchased"));
        }

        // The shown car 18 is selected and the balance stays at 10500, so the pack costs no coins.
        Assert.Equal(18, PlayerPrefs.GetInt("selectedCar"));
        Assert.Equal(10500, Coins());
        Assert.False(Shown("PremiumButton"));
        Assert.True(Shown("MainMenuButton"));
        // firstCar is saved after the purchase, so in the first-launch row the welcome ends and
        // the main menu button appears.
        Assert.True(PlayerPrefs.HasKey("firstCar"));
        Assert.Equal(OPENED, State("GaragePanel"));
    }
}
