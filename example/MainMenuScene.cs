/*
 * Builds the main-menu scene from the top down. It starts with a camera, the event system, a
 * canvas, one mixer and four menu clips that several managers reuse. Next come seven panels, each
 * an open/close motion, kept in a dictionary by name so each later section can find its parent
 * panel. Each manager is made with Build.Manager and given objects under its panel. One PriceText
 * on the confirm panel goes to both CarSelector and CustomizeSelector, and the forward, beep and
 * confirm clips go to more than one manager. MenuManager is wired last because it needs every
 * panel and its motion.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The MainMenu scene: menus, garage, customizing, store, options and the event menu, with only
/// the objects and inspector values the scripts read.
/// </summary>
public static class MainMenuScene
{
    public static void Create()
    {
        Build.Object("Main Camera", null, typeof(Camera));
        Build.Object("EventSystem", null, typeof(EventSystem));
        Transform canvas = Build.Ui("Canvas", null).transform;
        AudioMixer mixer = Build.Mixer();
        AudioClip forward = Build.Clip("MenuForward");
        AudioClip back = Build.Clip("MenuBack");
        AudioClip beep = Build.Clip("CycleBeep");
        AudioClip confirm = Build.Clip("Confirm");

        // The dictionary is keyed by panel name; looking up a name that is not in the list below
        // throws KeyNotFoundException.
        var panels = new Dictionary<string, EMOpenCloseMotion>();

        // Creation order is sibling order under the canvas, and later siblings draw on top, so
        // ConfirmPanel draws over the rest.
        foreach (string name in new[] { "MainPanel", "GaragePanel", "CustomizePanel", "EventPanel", "StorePanel", "OptionsPanel", "ConfirmPanel" })
        {
            panels[name] = Build.Motion(name, canvas);
        }

        // Garage: the turntable with the 19 cars, and the buttons shown by ownership.
        Transform garage = panels["GaragePanel"].transform;
        CarParts parts = Cars.Parts();
        // The turntable is a root object; the cars become its children below.
        GameObject turntable = Build.Object("Turntable", null, typeof(RotateCar));
        turntable.GetComponent<RotateCar>().rotateSpeed = 30;
        var cars = new GameObject[Cars.Count];

        for (int i = 0; i < cars.Length; i++)
        {
            // Each car starts inactive, and carPrefabs[i] is Cars.Car(i). SetParent with false
            // keeps each car's local transform, so all of them sit at the turntable's origin.
            cars[i] = Build.Inactive(Cars.Car(i, parts));
            cars[i].transform.SetParent(turntable.transform, false);
        }

        // This one label is shared: CarSelector and CustomizeSelector both receive it below.
        Text priceText = Build.Text("PriceText", panels["ConfirmPanel"].transform);
        var carSelector = Build.Manager<CarSelector>();
        carSelector.carPrefabs = cars;
        // The table parts are empty objects that start inactive, unlike the turntable.
        carSelector.tableBase = Build.Inactive(Build.Object("TableBase", null));
        carSelector.tableTop = Build.Inactive(Build.Object("TableTop", null));
        carSelector.driveObj = Build.Inactive(Build.Ui("DriveButton", garage));
        // Only the buy button gets a Button component, which is why buyBtn can come from
        // GetComponent on buyObj. The same call on the other objects would find none.
        carSelector.buyObj = Build.Inactive(Build.Ui("BuyButton", garage, typeof(Button)));
        carSelector.premiumObj = Build.Inactive(Build.Ui("PremiumButton", garage));
        carSelector.customizeObj = Build.Inactive(Build.Ui("CustomizeButton", garage));
        carSelector.officialObj = Build.Inactive(Build.Ui("OfficialBadge", garage));
        // MainMenuButton is the only garage control that starts active.
        carSelector.mainMenuObj = Build.Ui("MainMenuButton", garage);
        carSelector.buyBtn = carSelector.buyObj.GetComponent<Button>();
        carSelector.priceText = priceText;
        carSelector.cycleBeep = beep;
        carSelector.confirm = confirm;

        // Customizing: a highlight per mode, the buy button and a handful of paints.
        Transform customize = panels["CustomizePanel"].transform;
        var customizeSelector = Build.Manager<CustomizeSelector>();
        customizeSelector.paintHighlight = Build.Inactive(Build.Ui("PaintHighlight", customize));
        customizeSelector.wheelHighlight = Build.Inactive(Build.Ui("WheelHighlight", customize));
        customizeSelector.spoilerHighlight = Build.Inactive(Build.Ui("SpoilerHighlight", customize));
        customizeSelector.hoodHighlight = Build.Inactive(Build.Ui("HoodHighlight", customize));
        customizeSelector.buyButton = Build.Inactive(Build.Ui("CustomizeBuyButton", customize));
        customizeSelector.confirmPriceText = priceText;
        // The five paints are fully opaque, because the three-argument Color sets alpha to 1.
        customizeSelector.availableColors = new[]
        {
            new Color(0.8f, 0.1f, 0.1f), new Color(1, 0.5f, 0), new Color(1, 0.85f, 0.1f), new Color(0.1f, 0.6f, 0.2f), new Color(0.1f, 0.3f, 0.8f)
        };
        customizeSelector.cycleBeep = beep;
        // ModeBeep is made here and used only by CustomizeSelector.
        customizeSelector.modeBeep = Build.Clip("ModeBeep");

        // Store, coins, free coins and the reminders.
        var purchaseManager = Build.Manager<PurchaseManager>();
        // The coin balance and the reminders sit directly on the canvas, not under a panel.
        purchaseManager.coinBalanceText = Build.Text("CoinBalanceText", canvas);
        purchaseManager.freeCoinsBTN = Build.Motion("FreeCoinsButton", canvas);
        purchaseManager.removeAdsButton = Build.Ui("RemoveAdsButton", panels["StorePanel"].transform);
        purchaseManager.customizationReminderMotion = Build.Motion("CustomizationReminder", canvas);
        purchaseManager.vehicleReminderMotion = Build.Motion("VehicleReminder", canvas);
        purchaseManager.restoreReminder = Build.Motion("RestoreReminder", canvas);

        // Options: a label per level of sound and music, the mixer and the restore button.
        Transform options = panels["OptionsPanel"].transform;
        var optionsManager = Build.Manager<OptionsManager>();
        // In each row only the NORMAL label starts enabled, so one sound label and one music label
        // show at first.
        optionsManager.soundNormalText = Build.Text("SoundNormalText", options, "SOUND: NORMAL");
        optionsManager.soundLowText = Build.Text("SoundLowText", options, "SOUND: LOW", false);
        optionsManager.soundOffText = Build.Text("SoundOffText", options, "SOUND: OFF", false);
        optionsManager.musicNormalText = Build.Text("MusicNormalText", options, "MUSIC: NORMAL");
        optionsManager.musicLowText = Build.Text("MusicLowText", options, "MUSIC: LOW", false);
        optionsManager.musicOffText = Build.Text("MusicOffText", options, "MUSIC: OFF", false);
        optionsManager.masterMixer = mixer;
        optionsManager.restoreButton = Build.Inactive(Build.Ui("RestoreButton", options));

        // Event menu: an entry per scene of build index 1 to 31 with its seven labels.
        Transform events = panels["EventPanel"].transform;
        var eventSelector = Build.Manager<EventSelector>();
        // The number of entries follows this list, so objects[i] matches names[i]; an empty list
        // gives an empty array and no entries.
        List<string> names = Scenes.Events();
        eventSelector.objects = new GameObject[names.Count];

        for (int i = 0; i < names.Count; i++)
        {
            // Each entry is inactive and named after its scene, and the entry's Title label shows
            // that same name.
            GameObject entry = Build.Inactive(Build.Ui(names[i], events));
            Build.Text("Title", entry.transform, names[i]);

            foreach (string label in new[] { "NoRecord", "Incomplete", "Bronze", "Silver", "Gold", "Platinum" })
            {
                // ToUpper turns the label name into its text, so "NoRecord" shows "NORECORD". All
                // six labels start disabled, which leaves Title as the only text shown.
                Build.Text(label, entry.transform, label.ToUpper(), false);
            }

            eventSelector.objects[i] = entry;
        }

        Image begin = Build.Image("BeginButton", events, new Vector3(1900, 200, 0));
        eventSelector.beginImage = begin;
        // The begin button's object is the image's own object, so beginImage and beginButton refer
        // to the same thing.
        eventSelector.beginButton = begin.gameObject;
        eventSelector.beginText = Build.Text("BeginText", begin.transform, "BEGIN");
        eventSelector.lockPanel = Build.Inactive(Build.Ui("LockPanel", events));
        // LockText sits inside the lock panel, so it is hidden while the lock panel is inactive.
        eventSelector.lockText = Build.Text("LockText", eventSelector.lockPanel.transform);
        eventSelector.cycleBeep = beep;
        eventSelector.menuForward = forward;

        // The menus, welcome pages, showcase and music.
        var menuManager = Build.Manager<MenuManager>();
        menuManager.mainPanel = panels["MainPanel"].gameObject;
        menuManager.garagePanel = garage.gameObject;
        menuManager.customizePanel = customize.gameObject;
        menuManager.eventPanel = events.gameObject;
        menuManager.storePanel = panels["StorePanel"].gameObject;
        menuManager.optionsPanel = options.gameObject;
        menuManager.confirmPanel = panels["ConfirmPanel"].gameObject;
        // Each motion array holds just one motion, that panel's own, so the panel objects above
        // and these motions refer to the same seven objects.
        menuManager.mainMotions = new[] { panels["MainPanel"] };
        menuManager.garageMotions = new[] { panels["GaragePanel"] };
        menuManager.customizeMotions = new[] { panels["CustomizePanel"] };
        menuManager.eventMotions = new[] { panels["EventPanel"] };
        menuManager.storeMotions = new[] { panels["StorePanel"] };
        menuManager.optionsMotions = new[] { panels["OptionsPanel"] };
        menuManager.confirmMotions = new[] { panels["ConfirmPanel"] };
        menuManager.welcomeMotion = Build.Motion("WelcomePanel", canvas);
        menuManager.welcomeMenus = new GameObject[3];

        for (int i = 0; i < menuManager.welcomeMenus.Length; i++)
        {
            // The welcome pages are children of the welcome motion, named WelcomePage1 to
            // WelcomePage3.
            menuManager.welcomeMenus[i] = Build.Ui("WelcomePage" + (i + 1), menuManager.welcomeMotion.transform);
            // Only the first page starts active.
            menuManager.welcomeMenus[i].SetActive(i == 0);
        }

        // The two buttons on the main panel start inactive.
        menuManager.gamecenterBtn = Build.Inactive(Build.Ui("GameCenterButton", panels["MainPanel"].transform));
        menuManager.googleplayBtn = Build.Inactive(Build.Ui("GooglePlayButton", panels["MainPanel"].transform));
        menuManager.showcaseTrack = Build.Inactive(Build.Object("ShowcaseTrack", null, typeof(RotateTrack)));
        menuManager.showcaseParticles = Build.Inactive(Build.Object("ShowcaseParticles", null, typeof(ParticleSystem)));
        // The showcase car position is the only showcase object that starts active, 8 units along
        // z from the origin.
        menuManager.showcaseCarPos = Build.Object("ShowcaseCarPos", null, new Vector3(0, 0, 8)).transform;
        menuManager.menuForward = forward;
        menuManager.menuBack = back;
        menuManager.menuConfirm = confirm;

        // The music object is built with Object, not Manager, but carries the same two component
        // types in the same order. Its three loops are named MusicLoop1 to MusicLoop3, and the
        // object goes through Engine.Prefab before MenuManager stores the result.
        GameObject music = Build.Object("MusicManager", null, typeof(AudioSource), typeof(MusicManager));
        music.GetComponent<MusicManager>().loops = Build.Clips("MusicLoop", 3);
        menuManager.musicManagerPrefab = Engine.Prefab(music);
    }
}
