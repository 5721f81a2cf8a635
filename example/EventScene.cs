/*
 * Builds every piece of an event scene in one fixed pass. First come the event system and canvas,
 * then the box colliders for track, ground, barriers and finish trigger, the two-point driving
 * line and the trail pool, and then the touch controls. After that it builds the EventManager and
 * assigns everything it reads: the cameras, the start position, one prefab per car, the scoring
 * targets, medal thresholds, colours and coins, the sounds, and the end-of-event UI. Box, Stars,
 * Drivable and Effects are helpers used only by Create. Drivable expects each car from Cars.Car to
 * have its body anchor at child 1 and its wheel containers at children 2 to 5.
 */
using Dreamteck.Splines;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One builder for all thirty event scenes: a straight track wide enough to drift along, with
/// off-track ground beside it, barriers along the sides, the driving line from the start to the
/// finish trigger, the player's car prefabs and the event's UI.
/// </summary>
public static class EventScene
{
    /// <summary>
    /// The finish trigger and the spline's last point both use this value, so the driving line ends
    /// on the finish. The track boxes run from z -20 to 580 (centre 280, length 600), so z 500 lies
    /// on the track.
    /// </summary>
    const float finishZ = 500;

    public static void Create()
    {
        // The EventSystem is what lets the canvas's touch controls receive input.
        Build.Object("EventSystem", null, typeof(EventSystem));
        Transform canvas = Build.Ui("Canvas", null).transform;

        // Track (layer 12), off-track ground just below it (13), barriers (14) and the finish.
        Box("Track", new Vector3(0, -0.5f, 280), new Vector3(60, 1, 600), 12);
        // The ground is twice the track's width (x -60 to 60 against -30 to 30). Its top sits at y
        // -0.05, just under the track top at y 0, so beside the track a car rests on layer 13
        // instead of 12.
        Box("Ground", new Vector3(0, -0.55f, 280), new Vector3(120, 1, 600), 13);
        // At x ±47 with width 4, the barriers' inner faces stand at ±45. That leaves 15 units of
        // ground past each track edge, and the barriers still stand inside the ground's ±60.
        Box("BarrierLeft", new Vector3(-47, 1, 280), new Vector3(4, 3, 600), 14);
        Box("BarrierRight", new Vector3(47, 1, 280), new Vector3(4, 3, 600), 14);
        // At 90 wide the finish spans x -45 to 45, exactly between the barriers' inner faces.
        // Layer 0 keeps it out of the 12 and 13 mask that Drivable gives the controller.
        GameObject finish = Box("FinishLine", new Vector3(0, 1, finishZ), new Vector3(90, 6, 4), 0);
        // As a trigger, the box reports the car passing through it instead of stopping it.
        finish.GetComponent<BoxCollider>().isTrigger = true;
        finish.AddComponent<EndTrigger>();

        // The two points draw a straight line down the track's centre, from the origin where
        // StartPos also sits to the finish at z 500.
        Build.Object("DrivingLine", null, typeof(SplineComputer)).GetComponent<SplineComputer>().points = new[]
        {
            new Vector3(0, 0, 0), new Vector3(0, 0, finishZ)
        };
        // The TireTrail below is given this same pool name, "TireTrails", so keep the two strings
        // equal.
        Build.Object("TireTrails", null, typeof(SpawnPool)).GetComponent<SpawnPool>().poolName = "TireTrails";

        Text status = Build.Text("StatusText", canvas);
        status.gameObject.AddComponent<EMOpenCloseMotion>();
        // x 2200 and x 400 put the brake and the wheel on opposite sides of the screen at the same
        // height of 300 pixels.
        Image brake = Build.Image("BrakeBTN", canvas, new Vector3(2200, 300, 0));
        // Both controls start hidden; EventManager receives them below as brakeImage and
        // wheelImage.
        brake.enabled = false;
        var brakeButton = brake.gameObject.AddComponent<VirtualButton>();
        brakeButton.myImage = brake;
        // The chained assignment makes the image show the default sprite from the start, and the
        // button holds that same Sprite object.
        brakeButton.defaultSprite = brake.sprite = Build.Sprite("Brake");
        brakeButton.heldSprite = Build.Sprite("BrakeHeld");
        Image wheel = Build.Image("SteeringWheel", canvas, new Vector3(400, 300, 0));
        wheel.enabled = false;
        wheel.gameObject.AddComponent<VirtualWheel>();

        var eventManager = Build.Manager<EventManager>();
        // This overview camera sits 120 units up over z 250, halfway between the start at 0 and
        // the finish at 500.
        eventManager.trackCamera = Build.Object("TrackCamera", null, new Vector3(0, 120, 250), typeof(Camera)).GetComponent<Camera>();
        // The rig starts at (0, 12, -10), which uses the same 12 and 10 given to height and offset
        // below.
        GameObject rig = Build.Object("CameraRig", null, new Vector3(0, 12, -10), typeof(FollowCam));
        eventManager.followCam = rig.GetComponent<FollowCam>();
        eventManager.followCam.height = 12;
        eventManager.followCam.speed = 5;
        eventManager.followCam.offset = 10;
        // As a child of the rig, the game camera moves with the rig. It starts disabled, so only
        // the track camera is on when the scene opens.
        eventManager.gameCamera = Build.Object("GameCamera", rig.transform, typeof(Camera), typeof(CameraShake)).GetComponent<Camera>();
        eventManager.gameCamera.enabled = false;

        // This places the start 0.8 above the track top at y 0.
        eventManager.startPos = Build.Object("StartPos", null, new Vector3(0, 0.8f, 0)).transform;
        eventManager.lineManager = Build.Object("LineNode", null, typeof(LineManager)).GetComponent<LineManager>();
        // The array is sized to Cars.Count and filled by the loop below, so carPrefabs[i] always
        // comes from Cars.Car(i).
        eventManager.carPrefabs = new GameObject[Cars.Count];
        // One CarParts value is shared by every car built in this scene.
        CarParts parts = Cars.Parts();
        GameObject trail = Build.Object("TireTrail", null, typeof(TireTrail));
        trail.GetComponent<TireTrail>().particlesPoolName = "TireTrails";
        Build.Object("Trail", trail.transform, typeof(TrailRenderer));
        // The trail is finished and passed to Engine.Prefab before any car is built, and every
        // car's controller gets this same trail object as tireTrail.
        Engine.Prefab(trail);

        for (int i = 0; i < Cars.Count; i++)
        {
            eventManager.carPrefabs[i] = Engine.Prefab(Drivable(Cars.Car(i, parts), trail));
        }

        // Scoring: averages per category against three targets each, stars to medals and coins.
        eventManager.angleTarget1 = 3;
        // The order of the targets differs by category: angle rises 3, 5, 7, while line, speed and
        // style fall. Keep each set in its own order when tuning.
        eventManager.angleTarget2 = 5;
        eventManager.angleTarget3 = 7;
        eventManager.lineTarget1 = 12;
        eventManager.lineTarget2 = 8;
        eventManager.lineTarget3 = 4;
        eventManager.speedTarget1 = 40;
        eventManager.speedTarget2 = 30;
        eventManager.speedTarget3 = 24;
        eventManager.styleTarget1 = 12;
        eventManager.styleTarget2 = 8;
        eventManager.styleTarget3 = 4;
        // Thresholds fall from platinum 11 to bronze 2. Four categories of three stars each (see
        // Stars) give at most 12.
        eventManager.platinum = 11;
        eventManager.gold = 8;
        eventManager.silver = 5;
        eventManager.bronze = 2;
        eventManager.incompleteColor = new Color(0.5f, 0.5f, 0.5f);
        eventManager.bronzeColor = new Color(0.8f, 0.5f, 0.2f);
        eventManager.silverColor = new Color(0.75f, 0.75f, 0.75f);
        eventManager.goldColor = new Color(1, 0.84f, 0);
        eventManager.platinumColor = new Color(0.9f, 0.95f, 1);
        // Each medal step adds 250 coins, up to 1000 for platinum.
        eventManager.bronzeCoins = 250;
        eventManager.silverCoins = 500;
        eventManager.goldCoins = 750;
        eventManager.platinumCoins = 1000;

        eventManager.masterMixer = Build.Mixer();
        eventManager.confirm = Build.Clip("Confirm");
        eventManager.menuForward = Build.Clip("MenuForward");
        eventManager.menuBack = Build.Clip("MenuBack");

        // Only the start panel begins active. The pause and end panels, and the end panel's two
        // buttons, start inactive.
        eventManager.startPanel = Build.Ui("StartPanel", canvas);
        eventManager.pausePanel = Build.Inactive(Build.Ui("PausePanel", canvas));
        eventManager.endPanel = Build.Inactive(Build.Ui("EndPanel", canvas));
        // Everything that shows results is parented to the end panel, so it stays hidden while
        // that panel is inactive.
        Transform end = eventManager.endPanel.transform;
        eventManager.nextButton = Build.Inactive(Build.Ui("NextButton", end));
        eventManager.doubleCoinsButton = Build.Inactive(Build.Ui("DoubleCoinsButton", end));
        eventManager.eventText = Build.Text("EventText", canvas);
        eventManager.coinsEarnedText = Build.Text("CoinsEarnedText", end);
        eventManager.coinBalanceText = Build.Text("CoinBalanceText", end);
        eventManager.medalText = Build.Text("MedalText", end);
        eventManager.medalImage = Build.Image("MedalImage", end, Vector3.zero);
        eventManager.wheelImage = wheel;
        eventManager.brakeImage = brake;
        // The pause button sits at the top right of the screen at (2400, 1070) and starts hidden,
        // like the wheel and brake.
        eventManager.pauseImage = Build.Image("PauseButton", canvas, new Vector3(2400, 1070, 0));
        eventManager.pauseImage.enabled = false;
        // Each category gets its own three black stars, named for example AngleStar1 to
        // AngleStar3.
        eventManager.angleStars = Stars("AngleStar", end);
        eventManager.lineStars = Stars("LineStar", end);
        eventManager.speedStars = Stars("SpeedStar", end);
        eventManager.styleStars = Stars("StyleStar", end);
    }

    /// <summary>
    /// Makes a root object with a BoxCollider of the given world size, centred on position and set
    /// on the given layer. Its scale stays at 1, so size is the box's real extent.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 size, int layer)
    {
        GameObject box = Build.Object(name, null, position, typeof(BoxCollider));
        box.GetComponent<BoxCollider>().size = size;
        box.layer = layer;
        return box;
    }

    /// <summary>
    /// Returns three images named name1 to name3. Each is placed at the world origin and starts
    /// black.
    /// </summary>
    static Image[] Stars(string name, Transform parent)
    {
        var stars = new Image[3];

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = Build.Image(name + (i + 1), parent, Vector3.zero);
            stars[i].color = Color.black;
        }

        return stars;
    }

    /// <summary>
    /// Adds the driving parts to a car: body, collider on layer 8, tag Player, CarController (left
    /// disabled for EventManager to enable) with its tuning, engine sound, line projector, effects
    /// and sounds.
    /// </summary>
    static GameObject Drivable(GameObject car, GameObject trail)
    {
        Transform root = car.transform;
        // Layer 8 is outside myLayerMask below (layers 12 and 13), so the car's own collider is
        // not on a layer that the mask selects.
        car.layer = 8;
        car.tag = "Player";
        car.AddComponent<Rigidbody>().drag = 0.3f;
        var box = car.AddComponent<BoxCollider>();
        // A centre of y 0.5 with height 1 puts the collider's bottom at the car's origin. Its
        // footprint is 1.8 wide and 4.2 long.
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(1.8f, 1, 4.2f);
        car.AddComponent<RealisticEngineSound_mobile>();
        car.AddComponent<SplineProjector>();

        var controller = car.AddComponent<CarController>();
        controller.enabled = false;
        controller.wheelContainers = new Transform[4];

        for (int i = 0; i < 4; i++)
        {
            // Children 2 to 5 must be the wheel containers, so the car needs at least six children
            // or GetChild throws.
            controller.wheelContainers[i] = root.GetChild(2 + i);
        }

        // 1 << 12 | 1 << 13 is 4096 | 8192 = 12288: the track and the ground, with the barriers'
        // layer 14 left out.
        controller.myLayerMask = 1 << 12 | 1 << 13;
        controller.gravity = 5;
        controller.rideHeight = 1.2f;
        controller.springForce = 12;
        controller.damping = 3;
        controller.shiftForce = 1;
        // Child 1 is taken as the body anchor; child 0 is not used here.
        controller.bodyAnchor = root.GetChild(1);
        controller.bodyRoll = 6;
        controller.acceleration = 10;
        controller.maxSpeed = 28;
        controller.brakeForce = 10;
        controller.driftThreshold = 4;
        controller.driftAssist = 2;
        // Each effect comes as a left and right pair, for example SmokeLeft and SmokeRight,
        // parented to the car.
        controller.smokeParticles = Effects("Smoke", root);
        controller.dirtParticles = Effects("Dirt", root);
        controller.tireParticles = Effects("Tire", root);
        controller.flameParticles = Effects("Flame", root);
        controller.tireTrail = trail;
        // These give Impact1, Impact2, Backfire1 and Backfire2.
        controller.impacts = Build.Clips("Impact", 2);
        controller.backfires = Build.Clips("Backfire", 2);
        // The impact and backfire sources start with no clip, while their sounds sit in the
        // impacts and backfires arrays above.
        controller.impactSource = Build.Audio("ImpactAudio", root, null);
        controller.tireSource = Build.Audio("TireAudio", root, Build.Clip("TireSqueal"));
        // The tire squeal loops from the start at volume 0.
        controller.tireSource.volume = 0;
        controller.tireSource.loop = true;
        controller.backfireSource = Build.Audio("BackfireAudio", root, null);
        controller.bovSource = Build.Audio("BlowOffAudio", root, Build.Clip("BlowOff"));
        return car;
    }

    static ParticleSystem[] Effects(string name, Transform car)
    {
        // Left always comes first at index 0 and right at index 1.
        return new[] { Build.Particles(name + "Left", car), Build.Particles(name + "Right", car) };
    }
}
