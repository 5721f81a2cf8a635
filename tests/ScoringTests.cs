/*
 * Plays a scored event up to its scoreboard and checks the stars, medal, coins, stored best finish
 * and the Next and double-coins buttons. Finish loads the event, starts it, writes the run
 * averages straight into the car controller, the line manager and the event's private timer, then
 * calls EventFinished and waits. The runs table holds one run per medal, so other tests pick a
 * medal by name. Prefs are set before Finish because the scoreboard reads and updates them as it
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scoring a finished event: the run's averages are set on the scripts that gather them,
/// then the finish is called and the scoreboard shown.
/// </summary>
public class ScoringTests : Game
{
    // angle, line distance, run time, drift time, initiations: a run scoring each medal
    private static readonly Dictionary<string, float[]> runs = new Dictionary<string, float[]>
    {
        { "platinum", new float[] { 7, 4, 24, 20, 4 } },
        { "gold", new float[] { 5, 8, 30, 25, 8 } },
        { "silver", new float[] { 5, 8, 40, 32, 9 } },
        { "bronze", new float[] { 3, 13, 41, 33, 9 } },
        { "incomplete", new float[] { 7, 4, 24, 5, 4 } }
    };

    [Fact]
    public void MedalPaysCoinsKeepsTheFinishShowsNextAndAWatchedAdDoublesTheCoins()
    {
        PlayerPrefs.SetInt("coinBalance", 500);
        // The platinum run pays 1000 coins on a 500 balance, giving 1500.
        EventManager manager = Finish("TheOval_Event_1", runs["platinum"]);
        Assert.True(manager.endPanel.activeSelf);
        Assert.Equal("PLATINUM", manager.medalText.text);
        Assert.Equal("1000", manager.coinsEarnedText.text);
        Assert.Equal("1500", manager.coinBalanceText.text);
        Assert.Equal(1500, PlayerPrefs.GetInt("coinBalance"));
        // The medal is stored under the scene name as its best finish.
        Assert.Equal("platinum", PlayerPrefs.GetString("TheOval_Event_1"));
        Assert.True(manager.nextButton.activeSelf);

        // A skipped ad pays nothing and leaves the button for another try.
        Advertisement.result = ShowResult.Skipped;
        Run("EventManager DoubleCoins");
        Assert.Equal(1500, PlayerPrefs.GetInt("coinBalance"));
        Assert.True(manager.doubleCoinsButton.activeSelf);
        Advertisement.result = ShowResult.Finished;
        Run("EventManager DoubleCoins");
        // A finished ad pays the 1000 again: 1500 becomes 2500, earned shows 2000 and the button
        // hides.
        Assert.Equal(2500, PlayerPrefs.GetInt("coinBalance"));
        Assert.Equal("2500", manager.coinBalanceText.text);
        Assert.Equal("2000", manager.coinsEarnedText.text);
        Assert.False(manager.doubleCoinsButton.activeSelf);
    }

    /// <summary>
    /// Each row gives the five averages, the lit stars and the medal with its coins of 1000, 750,
    /// 500, 250 or 0; the two rows differing only in initiations, 9 and 13, differ only in the
    /// style digit.
    /// </summary>
    [Theory]
    [InlineData(6.6f, 4.4f, 24.4f, 17.2f, 4, "3333", "PLATINUM", 1000)]
    [InlineData(7, 4, 24, 16.5f, 4, "3332", "PLATINUM", 1000)]
    [InlineData(7, 4, 30, 21.5f, 5, "3322", "GOLD", 750)]
    [InlineData(5, 8, 30, 16.6f, 8, "2222", "GOLD", 750)]
    [InlineData(5, 8, 40, 28.4f, 8, "2212", "SILVER", 500)]
    [InlineData(4.4f, 8.6f, 30, 16.4f, 8, "1121", "SILVER", 500)]
    [InlineData(3, 12, 40, 18.1f, 9, "1111", "BRONZE", 250)]
    [InlineData(3, 13, 41, 20, 9, "1001", "BRONZE", 250)]
    [InlineData(3, 12, 40, 18.1f, 13, "1110", "BRONZE", 250)]
    [InlineData(2.4f, 12.6f, 40.4f, 30, 0, "0010", "INCOMPLETE", 0)]
    [InlineData(7, 4, 24, 10.7f, 4, "0000", "INCOMPLETE", 0)]
    public void StarsPerCategoryAtTheTargetsGiveTheMedalAndItsCoins(float angle, float line, float time, float drift, int initiations, string stars, string medal, int coins)
    {
        PlayerPrefs.SetInt("coinBalance", 100);
        EventManager manager = Finish("TheOval_Event_2", new[] { angle, line, time, drift, initiations });
        // Builds one digit per category, angle, line, speed and style, counting the stars coloured
        // yellow; "3332" means three angle, line and speed stars and two for style.
        string lit = string.Concat(new[] { manager.angleStars, manager.lineStars, manager.speedStars, manager.styleStars }.Select(s => s.Count(i => i.color.Equals(Color.yellow))));
        Assert.Equal(stars, lit);
        Assert.Equal(medal, manager.medalText.text);
        Assert.Equal(100 + coins, PlayerPrefs.GetInt("coinBalance"));
        Assert.Equal((100 + coins).ToString(), manager.coinBalanceText.text);
    }

    /// <summary>
    /// Crosses every stored best, including none, with every run: six by five gives thirty cases.
    /// </summary>
    public static IEnumerable<object[]> Finishes()
    {
        foreach (string stored in new[] { null, "incomplete", "bronze", "silver", "gold", "platinum" })
        {
            foreach (string run in runs.Keys)
            {
                yield return new object[] { stored, run };
            }
        }
    }

    [Theory]
    [MemberData(nameof(Finishes))]
    public void BestFinishIsOnlyEverImproved(string stored, string run)
    {
        string[] order = { "incomplete", "bronze", "silver", "gold", "platinum" };

        // A null stored value leaves the key unset.
        if (stored != null)
        {
            PlayerPrefs.SetString("Monument_Event_2", stored);
        }

        Finish("Monument_Event_2", runs[run]);
        // IndexOf gives -1 for a null stored value, so any medal beats no record, while an
        // incomplete run never replaces anything.
        bool better = run != "incomplete" && Array.IndexOf(order, run) > Array.IndexOf(order, stored);
        // The run is expected when better, otherwise the earlier value; with nothing stored the
        // key must still read empty.
        Assert.Equal(better ? run : stored ?? "", PlayerPrefs.GetString("Monument_Event_2"));
    }

    [Theory]
    [InlineData("TheOval_Event_5", "bronze,silver,gold,platinum", "bronze", true)]
    [InlineData("TheOval_Event_5", "bronze,incomplete,gold,platinum", "gold", false)]
    [InlineData("TheOval_Event_5", "bronze,,gold,platinum", "gold", false)]
    [InlineData("TheOval_Event_5", "bronze,silver,gold,platinum", "incomplete", false)]
    [InlineData("Capital_Event_5", "gold,gold,gold,gold", "silver", true)]
    [InlineData("Capital_Event_5", "", "silver", false)]
    [InlineData("Monument_Event_3", "", "bronze", true)]
    [InlineData("Monument_Event_3", "", "incomplete", false)]
    public void NextShowsAfterAMedalAndOnAFifthEventOnlyWithAllFiveOfTheVenueCounted(string scene, string earlier, string run, bool next)
    {
        // earlier lists the medals of events 1 to 4 at the same venue; an empty entry saves
        // nothing.
        string[] medals = earlier.Split(',');
        // Drops the last character, so TheOval_Event_5 gives TheOval_Event_, and entry i is saved
        // under that prefix plus i + 1.
        string venue = scene.Substring(0, scene.Length - 1);

        for (int i = 0; i < medals.Length; i++)
        {
            if (medals[i] != "")
            {
                PlayerPrefs.SetString(venue + (i + 1), medals[i]);
            }
        }

        EventManager manager = Finish(scene, runs[run]);
        // On a fifth event Next needs all four earlier medals: a gap or an incomplete hides it
        // even after gold, while on other events any medal shows it.
        Assert.Equal(next, manager.nextButton.activeSelf);
        // Double coins is offered for any medal and never for an incomplete run.
        Assert.Equal(run != "incomplete", manager.doubleCoinsButton.activeSelf);
    }

    /// <summary>
    /// Starts the event, sets the run's averages (angle, line distance, time, drift time,
    /// initiations) where the scripts gather them, finishes it and waits for the scoreboard.
    /// </summary>
    private static EventManager Finish(string scene, float[] run)
    {
        Load(scene);
        // Waits 1.5 s after Begin so the event is running before its values are replaced.
        Run("EventManager Begin\nwait 1.5");
        var manager = Find<EventManager>("EventManager");
        var car = GameObject.FindGameObjectWithTag("Player").GetComponent<CarController>();
        // Clears the gathered records and adds one, so the average is exactly the given value.
        car.records.Clear();
        car.records.Add(run[0]);
        manager.lineManager.records.Clear();
        manager.lineManager.records.Add(run[1]);
        // timer is private, so it is set through reflection; if GetField finds no such field it
        // returns null and this line throws.
        typeof(EventManager).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, run[2]);
        car.driftTime = run[3];
        // Initiations travel in the float array and are truncated back to int.
        car.initiations = (int)run[4];
        manager.EventFinished();
        // Runs the engine 1.5 s so the scoreboard is up before the caller reads it.
        Engine.Run(1.5f);
        return manager;
    }
}
