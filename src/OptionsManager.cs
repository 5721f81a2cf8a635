/*
 * Options screen that steps the sound-effect and music volumes through three levels and shows the
 * active level with one of three labels each. Each level is saved in PlayerPrefs and applied to an
 * audio mixer parameter, so the setting persists between sessions. Awake restores saved levels,
 * writes a default of 2 when none is stored, caps the frame rate at 60 and shows the restore
 * button on iPhone or the macOS editor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using MoreMountains.NiceVibrations;

public class OptionsManager : MonoBehaviour
{
    public Text soundNormalText;
    public Text soundLowText;
    public Text soundOffText;
    public Text musicNormalText;
    public Text musicLowText;
    public Text musicOffText;
    public AudioMixer masterMixer;
    public GameObject restoreButton;

    private int languageIndex;
    private string activeLanguage;

    /// <summary>
    /// Levels run 2 (normal), 1 (low), 0 (off); both start at 2 until a saved value replaces them.
    /// </summary>
    private int sfxVol = 2;
    private int musicVol = 2;

    private void Awake()
    {
        Application.targetFrameRate = 60;

        //Music
        if (PlayerPrefs.HasKey("music_volume"))
        {
            musicVol = PlayerPrefs.GetInt("music_volume");
            SetMusic(musicVol);
        }
        else
        {
            // With no saved value only the default is stored; SetMusic is not called, so the
            // labels and mixer keep their scene values.
            PlayerPrefs.SetInt("music_volume", 2);
        }

        //SFX
        if (PlayerPrefs.HasKey("sfx_volume"))
        {
            sfxVol = PlayerPrefs.GetInt("sfx_volume");
            SetSfx(sfxVol);
        }
        else
        {
            PlayerPrefs.SetInt("sfx_volume", 2);
        }

        //Restore only shows in iOS and Editor
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            restoreButton.SetActive(true);
        }
    }

    public void ChangeSfx()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        // Each tap lowers the level by one and wraps from off back to normal: 2→1, 1→0, 0→-1→2.
        sfxVol--;

        if (sfxVol < 0)
        {
            sfxVol = 2;
        }

        SetSfx(sfxVol);
    }

    public void ChangeMusic()
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);

        musicVol--;

        if (musicVol < 0)
        {
            musicVol = 2;
        }

        SetMusic(musicVol);
    }

    private void MasterReset()
    {
        // Deletes every saved preference, not only the audio settings, then reloads the MainMenu
        // scene.
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Shows only the label for the chosen level, saves it and sets the mixer's "SFXVol" parameter
    /// in decibels: 0 for normal, -10 for low, -80 for off. Any level outside 0–2 changes nothing.
    /// </summary>
    void SetSfx(int vol)
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
               
        if (vol == 2)
        {
            soundNormalText.enabled = true;
            soundLowText.enabled = false;
            soundOffText.enabled = false;
            PlayerPrefs.SetInt("sfx_volume", 2);
            masterMixer.SetFloat("SFXVol", 0f);
        }
        else if (vol == 1)
        {
            soundNormalText.enabled = false;
            soundLowText.enabled = true;
            soundOffText.enabled = false;
            PlayerPrefs.SetInt("sfx_volume", 1);
            masterMixer.SetFloat("SFXVol", -10f);
        }
        else if (vol == 0)
        {
            soundNormalText.enabled = false;
            soundLowText.enabled = false;
            soundOffText.enabled = true;
            PlayerPrefs.SetInt("sfx_volume", 0);
            masterMixer.SetFloat("SFXVol", -80f);
        }
    }

    /// <summary>
    /// Same mapping as SetSfx, applied to the "MusicVol" parameter and the music labels.
    /// </summary>
    void SetMusic(int vol)
    {
        MMVibrationManager.iOSTriggerHaptics(HapticTypes.Selection);
                
        if (vol == 2)
        {
            musicNormalText.enabled = true;
            musicLowText.enabled = false;
            musicOffText.enabled = false;
            PlayerPrefs.SetInt("music_volume", 2);
            masterMixer.SetFloat("MusicVol", 0f);

        }
        else if (vol == 1)
        {
            musicNormalText.enabled = false;
            musicLowText.enabled = true;
            musicOffText.enabled = false;
            PlayerPrefs.SetInt("music_volume", 1);
            masterMixer.SetFloat("MusicVol", -10f);
        }
        else if (vol == 0)
        {
            musicNormalText.enabled = false;
            musicLowText.enabled = false;
            musicOffText.enabled = true;
            PlayerPrefs.SetInt("music_volume", 0);
            masterMixer.SetFloat("MusicVol", -80f);
        }
    }
}
