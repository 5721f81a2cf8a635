/*
 * Tests the garage customising flow by running scripted command lines (a component and one of its
 * methods, or a wait in seconds) and then checking colours on the car renderers, PlayerPrefs keys,
 * the coin count and which panels or buttons are shown. Each test first sets up the menu, and
 * sometimes PlayerPrefs, then walks the garage, previews a paint or part, and buys it or leaves.
 * Persistence is checked by loading MainMenu again and inspecting the rebuilt car. Part styles are
 * read from the single child under the car's anchor for that part.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EMBase.STATE;

public class CustomizeTests : MenuGame
{
    /// <summary>
    /// Customizing continues from the Garage script: it opens the customize menu and starts
    /// customizing, with half-second waits between steps. Buying selects the previewed item,
    /// confirms the purchase, and waits after each step.
    /// </summary>
    private const string Customizing = Garage + "MenuManager CustomizeMenu\nCustomizeSelector StartCustomize\nwait 0.5\n";
    private const string Buying = "CustomizeSelector Select\nwait 0.5\nPurchaseManager ConfirmPurchase\nwait 0.5";

    /// <summary>
    /// The test expects this colour to be saved as "FF7F00": 1 becomes FF, and 0.5 × 255 = 127.5 is
    /// stored as 7F.
    /// </summary>
    private static readonly Color orange = new Color(1, 0.5f, 0);

    /// <summary>
    /// Indexes from 0, so Car(2) is the third entry of carPrefabs. Its spawned copy is found again
    /// as "Car3(Clone)" after a reload.
    /// </summary>
    private static Customize Car(int index)
    {
        return Find<CarSelector>("CarSelector").carPrefabs[index].GetComponent<Customize>();
    }

    private static void AssertPaint(Color expected, MeshRenderer renderer)
    {
        Color c = renderer.material.GetColor("_PriColor");
        // The sum of the absolute red, green and blue differences must be under 0.02. This lets a
        // colour that went through two-digit hex (steps of about 0.004) still match. Alpha is
        // ignored, and the message shows the actual colour.
        Assert.True(Mathf.Abs(c.r - expected.r) + Mathf.Abs(c.g - expected.g) + Mathf.Abs(c.b - expected.b) < 0.02f, c.ToString());
    }

    [Fact]
    public void PaintIsPreviewedBoughtForFiveHundredAndKeptPerCar()
    {
        Menu(0, 2);
        // Two CycleRight steps from car 0 reach car 2. After customizing starts, one CycleRight
        // previews the orange paint on the body, hood and spoiler.
        Run(Garage + "CarSelector CycleRight\nCarSelector CycleRight\nCarSelector Select\n" + Customizing + "CustomizeSelector CycleRight");
        Customize car = Car(2);
        AssertPaint(orange, car.bodyRenderer);
        AssertPaint(orange, car.hoodRenderer);
        AssertPaint(orange, car.spoilerRenderer);
        Assert.True(Shown("CustomizeBuyButton"));
        Run("CustomizeSelector Select\nwait 0.5");
        Assert.Equal(OPENED, State("ConfirmPanel"));
        Assert.Equal("500", Find<Text>("PriceText").text);
        Run("PurchaseManager ConfirmPurchase\nwait 0.5");
        Assert.Equal(OPENED, State("CustomizePanel"));
        Assert.Equal(10000, Coins());
        Assert.Equal("FF7F00", PlayerPrefs.GetString("car_2_primary"));
        // Car 0 keeps its own key. "CC1919" is 0.8 × 255 = 204 (CC) and 0.1 × 255 = 25.5 (19), the
        // red asserted on car 0 at the end.
        Assert.Equal("CC1919", PlayerPrefs.GetString("car_0_primary"));
        Assert.False(Shown("CustomizeBuyButton"));
        Load("MainMenu");
        // After the reload, the spawned car 2 already carries the bought paint. Cycling left twice
        // returns to car 0, which still has its red.
        AssertPaint(orange, Find<Customize>("Car3(Clone)").bodyRenderer);
        Run(Garage + "CarSelector CycleLeft\nCarSelector CycleLeft");
        AssertPaint(new Color(0.8f, 0.1f, 0.1f), Car(0).bodyRenderer);
    }

    /// <summary>
    /// A part bought is saved under the car's own key, previews after it are dropped on leaving,
    /// and the next load of MainMenu builds the car with it and reports the all-purchases
    /// achievement once each kind was bought.
    /// </summary>
    [Theory]
    [InlineData("Wheel", "wheel_style", "boughtWheels")]
    [InlineData("Hood", "hood_style", "boughtHood")]
    [InlineData("Spoiler", "spoiler_style", "boughtSpoiler")]
    public void PartIsPreviewedBoughtAndRebuiltAtTheNextLoad(string part, string key, string flag)
    {
        // The other three purchase flags are preset, so buying this one part completes the set.
        // The achievement line can then appear only once that purchase is counted.
        foreach (string other in new[] { "boughtPaint", "boughtWheels", "boughtHood", "boughtSpoiler" })
        {
            if (other != flag)
            {
                PlayerPrefs.SetInt(other, 1);
            }
        }

        // Car index 3 is spawned as "Car4(Clone)". That name is how the rebuilt car is found after
        // the reload.
        PlayerPrefs.SetInt("selectedCar", 3);
        Menu(3);
        Run(Customizing + "CustomizeSelector " + part + "Mode\nCustomizeSelector CycleRight");
        Assert.Equal(part + "Style2(Clone)", Part(Car(3), part));
        Assert.True(Shown("CustomizeBuyButton"));
        Run(Buying);
        Assert.Equal(1, PlayerPrefs.GetInt("car_3_" + key));
        Assert.Equal(10000, Coins());
        // After the purchase, a further CycleRight only previews. StopCustomize must drop that
        // preview and put back the bought Style2.
        Run("CustomizeSelector CycleRight\nCustomizeSelector StopCustomize\nwait 0.1");
        Assert.Equal(part + "Style2(Clone)", Part(Car(3), part));
        // The achievement is not reported while still in the garage. It appears only in the output
        // of the next MainMenu load.
        Assert.DoesNotContain("ALL_GARAGE_PURCHASES", output.ToString());
        Load("MainMenu");
        Assert.Equal(part + "Style2(Clone)", Part(Find<Customize>("Car4(Clone)"), part));
        Assert.Contains("Achievement ACHIEVEMENT_ALL_GARAGE_PURCHASES_ID: 100%", output.ToString());
    }

    /// <summary>
    /// The style browsed last on one car is past the end of a car with a single style of that
    /// part; cycling left there starts from its last style.
    /// </summary>
    [Theory]
    [InlineData("Wheel")]
    [InlineData("Hood")]
    [InlineData("Spoiler")]
    public void CyclingLeftOnACarWithFewerStylesStartsFromItsLastStyle(string part)
    {
        Menu(0, 1);
        Customize car = Car(1);
        // Uses reflection on the field named from the part, such as "wheelPrefabs". It cuts car
        // 1's styles down to the first one, so that car has a single style of this part.
        var styles = typeof(Customize).GetField(part.ToLower() + "Prefabs");
        styles.SetValue(car, new[] { ((GameObject[])styles.GetValue(car))[0] });
        // Cycling left on car 0 leaves a style index beyond car 1's single style. The next script
        // then cycles right to car 1 and cycles left from that stale index.
        Run(Customizing + "CustomizeSelector " + part + "Mode\nCustomizeSelector CycleLeft\nCustomizeSelector StopCustomize");
        Run(Garage + "CarSelector CycleRight\nCarSelector Select\n" + Customizing + "CustomizeSelector " + part + "Mode\nCustomizeSelector CycleLeft");
        Assert.DoesNotContain("ERROR", output.ToString());
        // The car must land on its only style without an error. Because that is already its
        // choice, there is nothing to buy.
        Assert.Equal(part + "Style1(Clone)", Part(car, part));
        Assert.False(Shown("CustomizeBuyButton"));
    }

    private static string Part(Customize car, string part)
    {
        // Wheels are checked on wheelVisuals[3], the fourth wheel anchor. Any part name other than
        // Wheel or Hood falls through to the spoiler anchor.
        Transform anchor = part == "Wheel" ? car.wheelVisuals[3] : part == "Hood" ? car.hoodVisual : car.spoilerVisual;
        // Exactly one child is required, so a preview left beside the new style fails here.
        Assert.Equal(1, anchor.childCount);
        return anchor.GetChild(0).name;
    }

    /// <summary>
    /// The buy button needs a change from the saved choice and 500 coins; five paints wrap back to
    /// the saved one.
    /// </summary>
    [Theory]
    [InlineData(500, 1, true)]
    [InlineData(499, 1, false)]
    [InlineData(500, 5, false)]
    public void BuyButtonNeedsAChangeAndFiveHundredCoins(int coins, int cycles, bool shown)
    {
        // 500 is the price. The 499 case is one coin short, and the five-cycle case wraps back to
        // the saved paint, so the buy button stays hidden.
        PlayerPrefs.SetInt("coinBalance", coins);
        Menu(0);
        Run(Customizing);

        for (int i = 0; i < cycles; i++)
        {
            Run("CustomizeSelector CycleLeft");
        }

        Assert.Equal(shown, Shown("CustomizeBuyButton"));
    }
}
