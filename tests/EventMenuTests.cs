using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EventMenuTests : MenuGame
{
    private const string Events = "MenuManager EventMenu\nEventSelector EnableCycle\nwait 0.5";
    private static readonly string[] venueNames = { "THE OVAL", "MONUMENT", "THE KEY", "CREATURE", "SERPENT" };

    /// <summary>
    /// Whether each label of the entry at that index (children 1 to 6) is enabled exactly when it
    /// is the expected one.
    /// </summary>
    private static void AssertLabel(int index, string label)
    {
        Transform entry = Find<EventSelector>("EventSelector").objects[index].transform;
        Assert.True(entry.gameObject.activeSelf);

        for (int i = 1; i < 7; i++)
        {
            Assert.True(entry.GetChild(i).GetComponent<Text>().enabled == (entry.GetChild(i).name == label), entry.name + " " + entry.GetChild(i).name);
        }
    }

    [Fact]
    public void EventMenuShowsTheMedalAndBeginLoadsTheEvent()
    {
        PlayerPrefs.SetString("TheOval_Event_1", "gold");
        Menu();
        Run(Events);
        Assert.True(Shown("Tutorial"));
        Run("EventSelector CycleRight");
        Assert.False(Shown("Tutorial"));
        AssertLabel(1, "Gold");
        Assert.False(Shown("LockPanel"));
        Assert.True(Shown("BeginButton"));
        Run("EventSelector Begin");
        Assert.Equal("TheOval_Event_1", SceneManager.GetActiveScene().name);
        Load("MainMenu");
        Run(Events);
        Assert.True(Shown("TheOval_Event_1"));
        AssertLabel(1, "Gold");
    }

    /// <summary>
    /// A locked entry viewed before leaving the events leaves no lock on the previous event nor on
    /// the tutorial shown next.
    /// </summary>
    [Fact]
    public void PreviousEventAndTutorialShowBeginAfterALockedEntryWasViewed()
    {
        PlayerPrefs.SetInt("prevEvent", 1);
        Menu();
        Run(Events + "\nEventSelector CycleLeft\nEventSelector CycleLeft");
        Assert.True(Shown("LockPanel"));
        Run("EventSelector Hide\nMenuManager MainMenu\nwait 0.5\n" + Events);
        Assert.True(Shown("TheOval_Event_1"));
        Assert.False(Shown("LockPanel"));
        Assert.True(Shown("BeginButton"));
        Run("EventSelector CycleLeft");
        Assert.True(Shown("Tutorial"));
        Assert.False(Shown("LockPanel"));
        Assert.True(Shown("BeginButton"));
    }

    /// <summary>
    /// Every event has a medal or "incomplete" once the menu started, and each of EnableCycle,
    /// CycleRight and CycleLeft shows its label.
    /// </summary>
    [Theory]
    [InlineData("incomplete", "Incomplete")]
    [InlineData("bronze", "Bronze")]
    [InlineData("silver", "Silver")]
    [InlineData("gold", "Gold")]
    [InlineData("platinum", "Platinum")]
    public void EachMedalShowsItsOwnLabel(string medal, string label)
    {
        for (int i = 1; i <= 3; i++)
        {
            PlayerPrefs.SetString("TheOval_Event_" + i, medal);
        }

        PlayerPrefs.SetInt("prevEvent", 2);
        Menu();
        Run(Events);
        AssertLabel(2, label);
        Run("EventSelector CycleRight");
        AssertLabel(3, label);
        Run("EventSelector CycleLeft\nEventSelector CycleLeft");
        AssertLabel(1, label);
    }

    /// <summary>
    /// A venue opens when all five events of the venue before it have a medal; the counting stops
    /// at the first "incomplete". Every entry is visited with CycleRight, then with CycleLeft.
    /// </summary>
    [Theory]
    [InlineData(0, 0, null)]
    [InlineData(1, 1, null)]
    [InlineData(3, 3, null)]
    [InlineData(5, 5, null)]
    [InlineData(2, 0, "TheOval_Event_3")]
    [InlineData(3, 1, "Monument_Event_5")]
    public void VenueOpensWhenEachEventOfTheVenueBeforeHasAMedal(int medalled, int open, string incomplete)
    {
        for (int v = 0; v < medalled; v++)
        {
            for (int i = 1; i <= 5; i++)
            {
                PlayerPrefs.SetString(Scenes.Venues[v] + "_Event_" + i, "bronze");
            }
        }

        if (incomplete != null)
        {
            PlayerPrefs.SetString(incomplete, "incomplete");
        }

        Menu();
        Run(Events);
        EventSelector selector = Find<EventSelector>("EventSelector");
        int index = 0;

        for (int step = 0; step < 62; step++)
        {
            Run(step < 31 ? "EventSelector CycleRight" : "EventSelector CycleLeft");
            index = (index + (step < 31 ? 1 : 30)) % 31;
            int venue = (index - 1) / 5;

            if (index == 0)
            {
                continue;
            }

            bool locked = venue > open;
            Assert.True(locked == Shown("LockPanel"), selector.objects[index].name);
            Assert.Equal(!locked, Shown("BeginButton"));
            Assert.Equal(!locked, selector.beginText.enabled);

            if (locked)
            {
                Assert.Equal("EARN A MEDAL IN EACH EVENT AT " + venueNames[venue - 1], selector.lockText.text);
            }
        }
    }
}
