/*
 * Creates the scene objects that every scene builder shares. Object makes a GameObject from the
 * given component types and parents it, and the other object builders all go through it: Ui puts
 * RectTransform first in the list, Text, Image and Motion build on Ui, and Particles, Audio and
 * Manager build on Object. Each builder returns the component the caller wires up next. Inactive
 * hands back the object it was given, so it can wrap any builder call inline. Clip, Clips, Sprite
 * and Mixer only create named assets with no content.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// What the scene builders share: plain objects, UI objects (RectTransform, positions in screen
/// pixels) and blank placeholders for art and sound.
/// </summary>
public static class Build
{
    public static GameObject Object(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        // With worldPositionStays false the local transform stays as created, so the object sits
        // at the parent's origin, or at the world origin when parent is null.
        go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Object(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        GameObject go = Object(name, parent, components);
        // This is set after SetParent, so the position is relative to the parent; with a null
        // parent it is a world position.
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        // One slot is added for RectTransform at index 0. For example, Ui("Title", p,
        // typeof(Text)) passes {RectTransform, Text}, and with no extra types the array holds
        // RectTransform alone.
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Object(name, parent, all);
    }

    public static Text Text(string name, Transform parent, string text = "", bool enabled = true)
    {
        var label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        label.enabled = enabled;
        return label;
    }

    public static Image Image(string name, Transform parent, Vector3 position)
    {
        var image = Ui(name, parent, typeof(Image)).GetComponent<Image>();
        // This sets the world position, not localPosition, so the value does not depend on where
        // the parent sits.
        image.transform.position = position;
        return image;
    }

    public static EMOpenCloseMotion Motion(string name, Transform parent)
    {
        return Ui(name, parent, typeof(EMOpenCloseMotion)).GetComponent<EMOpenCloseMotion>();
    }

    public static ParticleSystem Particles(string name, Transform parent)
    {
        return Object(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    public static AudioSource Audio(string name, Transform parent, AudioClip clip)
    {
        var source = Object(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    public static AudioClip[] Clips(string name, int count)
    {
        // A count of 0 gives an empty array. A negative count makes the array allocation throw.
        var clips = new AudioClip[count];

        for (int i = 0; i < count; i++)
        {
            // Names count from 1, so Clips("Impact", 2) gives Impact1 and Impact2.
            clips[i] = Clip(name + (i + 1));
        }

        return clips;
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static AudioMixer Mixer()
    {
        // Every call builds a new mixer, so scenes and managers never share one.
        return new AudioMixer("MasterVol", "SFXVol", "MusicVol") { name = "MasterMixer" };
    }

    /// <summary>
    /// The object carrying a manager script is named after it and has an AudioSource for its sounds.
    /// </summary>
    public static T Manager<T>() where T : Component
    {
        // The object is made at the root with a null parent. Calling this twice for the same T
        // makes two separate manager objects.
        return Object(typeof(T).Name, null, typeof(AudioSource), typeof(T)).GetComponent<T>();
    }
}
