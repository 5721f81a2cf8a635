using UnityEngine;

/// <summary>
/// The wheel, hood and spoiler styles (prefabs) shared by the cars of a scene.
/// </summary>
public class CarParts
{
    public GameObject[] wheels;
    public GameObject[] hoods;
    public GameObject[] spoilers;
}

/// <summary>
/// Builds the game's 19 cars (16 to 18 premium) the way the scripts read them, for the garage and
/// the event scenes alike.
/// </summary>
public static class Cars
{
    public const int Count = 19;

    static readonly string[] wheelBases = { "WheelBase_FL", "WheelBase_FR", "WheelBase_RL", "WheelBase_RR" };
    static readonly Vector3[] wheelPlaces =
    {
        new Vector3(-0.8f, 0, 1.3f), new Vector3(0.8f, 0, 1.3f), new Vector3(-0.8f, 0, -1.3f), new Vector3(0.8f, 0, -1.3f)
    };
    static readonly Color[] paints =
    {
        new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.8f), new Color(0.9f, 0.9f, 0.9f), new Color(0.1f, 0.1f, 0.1f)
    };

    /// <summary>
    /// Three styles of each part; call it while a scene is being built.
    /// </summary>
    public static CarParts Parts()
    {
        return new CarParts
        {
            wheels = Styles("Wheel", new Vector3(0.3f, 0.7f, 0.7f)),
            hoods = Styles("Hood", new Vector3(1.6f, 0.1f, 1.2f)),
            spoilers = Styles("Spoiler", new Vector3(1.6f, 0.1f, 0.4f))
        };
    }

    static GameObject[] Styles(string part, Vector3 size)
    {
        var styles = new GameObject[3];

        for (int i = 0; i < styles.Length; i++)
        {
            styles[i] = Engine.Prefab(Build.Object(part + "Style" + (i + 1), null, typeof(MeshRenderer)));
            styles[i].transform.localScale = size;
        }

        return styles;
    }

    /// <summary>
    /// A car root whose children are, in this order: the chassis (the camera's target), the body,
    /// WheelBase_FL, _FR, _RL and _RR (each holding a wheel anchor whose child 0 is the wheel model)
    /// and the hood and spoiler anchors. Customize spawns the parts of a regular car at Awake;
    /// a premium car carries its own.
    /// </summary>
    public static GameObject Car(int index, CarParts parts)
    {
        bool premium = index >= 16;
        var car = new GameObject("Car" + (index + 1));
        Build.Object("Chassis", car.transform);
        GameObject body = Build.Object("Body", car.transform, new Vector3(0, 0.5f, 0), typeof(MeshRenderer));
        body.transform.localScale = new Vector3(1.8f, 0.8f, 4.2f);
        var anchors = new Transform[4];

        for (int i = 0; i < anchors.Length; i++)
        {
            anchors[i] = Build.Object("WheelAnchor", Build.Object(wheelBases[i], car.transform, wheelPlaces[i]).transform).transform;
        }

        Transform hood = Build.Object("HoodAnchor", car.transform, new Vector3(0, 0.9f, 1.3f)).transform;
        Transform spoiler = Build.Object("SpoilerAnchor", car.transform, new Vector3(0, 1, -1.9f)).transform;

        if (premium)
        {
            foreach (Transform anchor in anchors)
            {
                Object.Instantiate(parts.wheels[0], anchor);
            }

            Object.Instantiate(parts.hoods[0], hood);
            Object.Instantiate(parts.spoilers[0], spoiler);
        }

        var customize = car.AddComponent<Customize>();
        customize.carIndex = index;
        customize.isPremium = premium;
        customize.bodyRenderer = body.GetComponent<MeshRenderer>();
        customize.wheelVisuals = anchors;
        customize.hoodVisual = hood;
        customize.spoilerVisual = spoiler;
        customize.wheelPrefabs = parts.wheels;
        customize.hoodPrefabs = parts.hoods;
        customize.spoilerPrefabs = parts.spoilers;
        customize.defaultColor = paints[index % paints.Length];
        return car;
    }
}
