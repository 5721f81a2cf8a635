/*
 * Shares the MainMenu setup and probes the menu-side tests use, then checks the welcome flow,
 * panel switching, the showcase car, sign-in and the prefs reset. MenuGame builds on Game's Load,
 * Run and Find: Menu writes prefs and loads the scene, while State, Shown and Coins read the
 * result. Commands given to Run are newline-separated lines such as CarSelector CycleRight or wait
 * 0.5, and the waits let open and close motions finish before states are read.
 */
using UnityEngine;
using Xunit;
using static EMBase.STATE;

/// <summary>
/// The MainMenu helpers the menu-side tests share.
/// </summary>
public abstract class MenuGame : Game
{
    /// <summary>
    /// Opens the garage and lets it settle; the trailing newline lets callers append more commands
    /// directly, as Garage + "CarSelector CycleRight" does.
    /// </summary>
    protected const string Garage = "MenuManager GarageMenu\nCarSelector EnableCycle\nwait 0.5\n";

    /// <summary>
    /// A returning player who owns the given cars loads MainMenu.
    /// </summary>
    protected static void Menu(params int[] owned)
    {
        // A saved firstCar marks a returning player, so the welcome stays closed; without it
        // MainMenu starts the welcome.
        PlayerPrefs.SetInt("firstCar", 0);

        foreach (int car in owned)
        {
            PlayerPrefs.SetInt("car_" + car + "_purchased", 1);
        }

        // The prefs are written before the load so the scene reads them as it starts.
        Load("MainMenu");
    }

    protected static EMBase.STATE State(string motion)
    {
        // Returns the named object's open/close motion state, compared by the tests against
        // OPENED, OPENING or CLOSED.
        return Find<EMOpenCloseMotion>(motion).motionState;
    }

    protected static bool Shown(string name)
    {
        // GameObject.Find only returns active objects, so an inactive object counts as not shown.
        return GameObject.Find(name) != null;
    }

    protected static int Coins()
    {
        // Every balance read also checks that the on-screen label matches the stored balance.
        Assert.Equal(PlayerPrefs.GetInt("coinBalance").ToString(), Find<UnityEngine.UI.Text>("CoinBalanceText").text);
        return PlayerPrefs.GetInt("coinBalance");
    }
}

public class MenuTests : MenuGame
{
    [Fact]
    public void FirstLaunchWelcomesThenShowsTheMenuOnceACarIsPicked()
    {
        Load("MainMenu");
        // With no firstCar saved, the garage opens at once under the opening welcome, and the main
        // menu button stays hidden until a car is picked.
        Assert.Equal(OPENED, State("GaragePanel"));
        Assert.Equal(OPENING, State("WelcomePanel"));
        Assert.False(Shown("MainMenuButton"));
        Run("MenuManager NextWelcomeMenu");
        Assert.False(Shown("WelcomePage1"));
        Assert.True(Shown("WelcomePage2"));
        // Three NextWelcomeMenu calls go past the last page, and the wait lets the welcome close.
        Run("MenuManager NextWelcomeMenu\nMenuManager NextWelcomeMenu\nwait 0.5");
        Assert.Equal(CLOSED, State("WelcomePanel"));
        // Picking car 2 saves it as both the first and the selected car.
        Run("CarSelector CycleRight\nCarSelector CycleRight\nCarSelector Select");
        Assert.True(Shown("MainMenuButton"));
        Assert.Equal(2, PlayerPrefs.GetInt("firstCar"));
        Assert.Equal(2, PlayerPrefs.GetInt("selectedCar"));
        Run("MenuManager MainMenu\nwait 0.5");
        Assert.Equal(OPENED, State("MainPanel"));
        Assert.True(Shown("Car3(Clone)"));
    }

    [Theory]
    [InlineData("GarageMenu", "GaragePanel")]
    [InlineData("CustomizeMenu", "CustomizePanel")]
    [InlineData("EventMenu", "EventPanel")]
    [InlineData("StoreMenu", "StorePanel")]
    [InlineData("OptionsMenu", "OptionsPanel")]
    [InlineData("ConfirmMenu", "ConfirmPanel")]
    public void PanelOpensFromTheMainMenuAndClosesBackToIt(string method, string panel)
    {
        Menu();
        Run("MenuManager " + method + "\nwait 0.5");
        Assert.Equal(OPENED, State(panel));
        Assert.Equal(CLOSED, State("MainPanel"));
        // While any panel is open the showcase car and track are hidden, and they return with the
        // main panel.
        Assert.False(Shown("Car1(Clone)"));
        Assert.False(Shown("ShowcaseTrack"));
        Run("MenuManager MainMenu\nwait 0.5");
        Assert.Equal(CLOSED, State(panel));
        Assert.Equal(OPENED, State("MainPanel"));
        Assert.True(Shown("Car1(Clone)"));
        Assert.True(Shown("ShowcaseTrack"));
    }

    [Fact]
    public void MainMenuSpinsTheShowcaseCarPlaysSoundsAndLinksOut()
    {
        Menu();
        Assert.Equal(CLOSED, State("WelcomePanel"));
        Transform car = GameObject.Find("Car1(Clone)").transform;
        // The first children of children 2 and 5 are taken as front and rear wheels; child 2 is
        // turned to 50 degrees, within one degree.
        Transform front = car.GetChild(2).GetChild(0);
        Transform rear = car.GetChild(5).GetChild(0);
        Assert.Equal(50, car.GetChild(2).localEulerAngles.y, 1);
        Assert.Equal(30, front.GetComponent<RotateWheel>().speed);
        Assert.Equal(300, rear.GetComponent<RotateWheel>().speed);
        // The rear wheel, at speed 300, must have turned after a tenth of a second.
        Quaternion before = rear.localRotation;
        Run("wait 0.1");
        Assert.NotEqual(before, rear.localRotation);
        AudioSource audio = Find<AudioSource>("MenuManager");
        Run("MenuManager GarageMenu\nwait 0.5");
        // Opening a panel plays MenuForward and going back plays MenuBack on the MenuManager audio
        // source.
        Assert.Equal("MenuForward", audio.clip.name);
        Run("MenuManager MainMenu\nwait 0.5");
        Assert.Equal("MenuBack", audio.clip.name);
        Run("MenuManager LinkOut https://example.com/more");
        Assert.Contains("OpenURL: https://example.com/more", output.ToString());
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, NetworkReachability.ReachableViaLocalAreaNetwork, "GameCenterButton")]
    [InlineData(RuntimePlatform.Android, NetworkReachability.ReachableViaCarrierDataNetwork, "GooglePlayButton")]
    [InlineData(RuntimePlatform.IPhonePlayer, NetworkReachability.NotReachable, null)]
    public void SignsInOnlineAndOpensTheAchievementsView(RuntimePlatform platform, NetworkReachability net, string button)
    {
        Application.platform = platform;
        Application.internetReachability = net;
        Menu();

        // Authentication is attempted only when the network is reachable; the platform's own
        // button then shows, and offline neither does.
        Assert.Equal(button != null, output.ToString().Contains("AuthenticateToSocialPlatform: PASS"));
        Assert.Equal(button == "GameCenterButton", Shown("GameCenterButton"));
        Assert.Equal(button == "GooglePlayButton", Shown("GooglePlayButton"));
        Run("MenuManager ShowAchievements");
        // The achievements view is requested even when offline.
        Assert.Contains("Achievements view", output.ToString());
    }

    [Fact]
    public void ResetPrefsWipesTheSavedDataWhenAdded()
    {
        Menu(3);
        // Adding the ResetPrefs component deletes the saved keys, so the next load is a first
        // launch again.
        Run("add ResetPrefs");
        Assert.False(PlayerPrefs.HasKey("firstCar"));
        Assert.False(PlayerPrefs.HasKey("car_3_purchased"));
        Assert.False(PlayerPrefs.HasKey("coinBalance"));
        Load("MainMenu");
        Assert.Equal(OPENING, State("WelcomePanel"));
    }
}
