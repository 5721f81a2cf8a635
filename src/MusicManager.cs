/*
 * Plays a randomly chosen music loop that survives scene loads, fading it in over about one second
 * and offering a matching fade-out. The same object stays across scenes, and a scene change
 * restarts the music with a new fade-in only if nothing is playing. On quit it resets two saved
 * session counters to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    private AudioSource myAudio;
    public AudioClip[] loops;

    void Awake()
    {
        // Subscribes to scene changes and is unsubscribed in OnDestroy, so the handler never runs
        // on a destroyed manager.
        SceneManager.activeSceneChanged += SceneChange;
        DontDestroyOnLoad(transform.gameObject);
    }

    void OnDestroy()
    {
        SceneManager.activeSceneChanged -= SceneChange;
    }

    void Start()
    {
        myAudio = GetComponent<AudioSource>();
        StartCoroutine(DoFadeOn());
    }

    void SceneChange(Scene previousScene, Scene newScene)
    {
        // Music stopped by FadeOff starts again, with a new random loop, after the next scene
        // change.
        if (!myAudio.isPlaying)
        {
            FadeOn();
        }
    }

    public void FadeOn()
    {
        StartCoroutine(DoFadeOn());
    }

    IEnumerator DoFadeOn()
    {
        myAudio.clip = loops[Random.Range(0, loops.Length)];

        myAudio.volume = 0f;
        myAudio.Play();
        myAudio.loop = true;

        float t = 0f;
        // Volume rises by the frame time each frame, so at 60 fps it grows about 0.0167 per frame
        // and reaches 1 after about one second.
        while (t < 1f)
        {
            t += Time.deltaTime;
            myAudio.volume = t;
            yield return new WaitForSeconds(0f);
        }
    }

    public void FadeOff()
    {
        StartCoroutine(DoFadeOff());
    }

    IEnumerator DoFadeOff()
    {
        // Mirror of the fade-in, counting down from full volume; after it ends the volume is set
        // to exactly 0 and playback stops.
        float t = 1;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            myAudio.volume = t;
            yield return new WaitForSeconds(0f);
        }

        myAudio.volume = 0f;
        myAudio.Stop();
        myAudio.loop = false;
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("sessions", 0);
        PlayerPrefs.SetInt("interstitialCount", 0);
    }
}
