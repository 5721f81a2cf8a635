using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// The commands of the start, one a line, each followed by one frame; "#" starts a comment:
/// OBJECT METHOD [value] taps a button (SendMessage); press OBJECT [x y], drag OBJECT x y and
/// release OBJECT put a finger on a UI object; key CODE and keyup CODE hold and let go of a key;
/// wait SECONDS runs the game; add SCRIPT adds an object carrying that script; show OBJECT prints
/// an object's state; quit quits.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one command line; false at "quit".
    /// </summary>
    public static bool Run(string line)
    {
        string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

        if (words.Length == 0)
        {
            return true;
        }

        if (words[0] == "quit")
        {
            return false;
        }

        try
        {
            Execute(words);
        }
        catch (Exception e)
        {
            Console.WriteLine("ERROR: " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }

        Engine.Step();
        return true;
    }

    private static void Execute(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Engine.Run(Number(words[1]));
                break;
            case "key":
            case "keyup":
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words[0] == "key");
                break;
            case "press":
            case "drag":
            case "release":
                Pointer(words);
                break;
            case "add":
                new GameObject(words[1]).AddComponent(typeof(MenuManager).Assembly.GetType(words[1], true));
                break;
            case "show":
                Show(Find(words[1], true));
                break;
            default:
                Find(words[0]).SendMessage(words[1], words.Length > 2 ? Value(string.Join(" ", words.Skip(2))) : null);
                break;
        }
    }

    /// <summary>
    /// The active object of that name, or with includeInactive an inactive one if none is active.
    /// </summary>
    private static GameObject Find(string name, bool includeInactive = false)
    {
        GameObject found = GameObject.Find(name);

        if (found == null && includeInactive)
        {
            found = Array.Find(UnityEngine.Object.FindObjectsOfType<Transform>(true), t => t.name == name)?.gameObject;
        }

        if (found == null)
        {
            throw new ArgumentException("no object named " + name);
        }

        return found;
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    private static object Value(string text)
    {
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int whole))
        {
            return whole;
        }

        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
        {
            return number;
        }

        if (bool.TryParse(text, out bool flag))
        {
            return flag;
        }

        return text;
    }

    /// <summary>
    /// A finger on a UI object, at the given screen pixels or at the object's own position.
    /// </summary>
    private static void Pointer(string[] words)
    {
        GameObject target = Find(words[1]);
        var data = new PointerEventData(EventSystem.current)
        {
            position = words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : (Vector2)target.transform.position
        };

        foreach (Component component in target.GetComponents<Component>())
        {
            if (words[0] == "press" && component is IPointerDownHandler down)
            {
                down.OnPointerDown(data);
            }
            else if (words[0] == "drag" && component is IDragHandler drag)
            {
                drag.OnDrag(data);
            }
            else if (words[0] == "release" && component is IPointerUpHandler up)
            {
                up.OnPointerUp(data);
            }
        }
    }

    /// <summary>
    /// Prints the object's active state, position, rotation and, per component, its public fields
    /// and properties that hold numbers, text, booleans, enums, vectors or colours.
    /// </summary>
    private static void Show(GameObject target)
    {
        Transform t = target.transform;
        Console.WriteLine(target.name + ": active " + target.activeSelf + " (in hierarchy " + target.activeInHierarchy
            + "), position " + t.position + ", rotation " + t.eulerAngles + ", scale " + t.localScale);

        foreach (Component component in target.GetComponents<Component>())
        {
            if (component is Transform)
            {
                continue;
            }

            Console.WriteLine("  " + component.GetType().Name);

            foreach (MemberInfo member in component.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                if (member.DeclaringType == typeof(Component) || member.DeclaringType == typeof(UnityEngine.Object))
                {
                    continue;
                }

                Type type = (member as FieldInfo)?.FieldType ?? (member as PropertyInfo)?.PropertyType;

                if (type == typeof(AudioMixer) && ((FieldInfo)member).GetValue(component) is AudioMixer mixer)
                {
                    foreach (string parameter in new[] { "MasterVol", "SFXVol", "MusicVol" })
                    {
                        mixer.GetFloat(parameter, out float level);
                        Console.WriteLine("    " + member.Name + "." + parameter + " = " + level);
                    }
                }

                if (type != null && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2)
                    || type == typeof(Vector3) || type == typeof(Color)) && !(member is PropertyInfo p && p.GetIndexParameters().Length > 0))
                {
                    object value = member is FieldInfo f ? f.GetValue(component) : ((PropertyInfo)member).GetValue(component);
                    Console.WriteLine("    " + member.Name + " = " + Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
