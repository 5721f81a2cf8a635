using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The build settings, in this order: MainMenu, Tutorial, then the five events of each venue
/// (EventManager saves build index - 1 as the event menu's index).
/// </summary>
public static class Scenes
{
    public static readonly string[] Venues = { "TheOval", "Monument", "TheKey", "Creature", "Serpent", "Capital" };

    /// <summary>
    /// The scenes of build index 1 to 31: Tutorial and the thirty events.
    /// </summary>
    public static List<string> Events()
    {
        var names = new List<string> { "Tutorial" };

        foreach (string venue in Venues)
        {
            for (int i = 1; i <= 5; i++)
            {
                names.Add(venue + "_Event_" + i);
            }
        }

        return names;
    }

    public static void Register()
    {
        Engine.AddScene("MainMenu", MainMenuScene.Create);
        Engine.AddScene("Tutorial", TutorialScene.Create);

        foreach (string name in Events().GetRange(1, 30))
        {
            Engine.AddScene(name, EventScene.Create);
        }
    }
}
