/*
 * Switches the menu between a main screen and a settings screen, with UpdateUI toggling which
 * transforms are active for the current state. The volume sliders write their 0–1 values to
 * PlayerPrefs and the mixer at once, and returning to the main screen saves the prefs.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class MenuManager : MonoBehaviour
{
    public Transform[] mainTransforms;
    public Transform settingsTransform;

    public MenuState state;

    public Slider sfxVolumeSlider;
    public Slider musicVolumeSlider;
    
    public AudioMixer mixer;

    void Start ()
    {
        state = MenuState.MAIN;

        UpdateUI();
    }

    public void UpdateUI()
    {
        switch (state)
        {
            case MenuState.MAIN:
                foreach (var t in mainTransforms)
                    t.gameObject.SetActive(true);

                settingsTransform.gameObject.SetActive(false);

                break;

            case MenuState.SETTINGS:
                foreach (var t in mainTransforms)
                    t.gameObject.SetActive(false);

                settingsTransform.gameObject.SetActive(true);

                // The sliders are reloaded from PlayerPrefs, defaulting to 0.5, each time settings
                // open, and the mixer is set to match.
                var sfxNormalVolume = PlayerPrefs.GetFloat("tiltwave_sfx_volume", 0.5f);
                var musicNormalVolume = PlayerPrefs.GetFloat("tiltwave_music_volume", 0.5f);

                sfxVolumeSlider.value = sfxNormalVolume;
                musicVolumeSlider.value = musicNormalVolume;

                mixer.SetFloat("sfxVolume", ToVolume(sfxNormalVolume));
                mixer.SetFloat("musicVolume", ToVolume(musicNormalVolume));

                break;
        }
    }

    public void ShowSettings()
    {
        state = MenuState.SETTINGS;
        UpdateUI();
    }

    public void ShowMainScreen()
    {
        PlayerPrefs.Save();
        state = MenuState.MAIN;
        UpdateUI();
    }

    public void SFXVolumeChanged()
    {
        var f = sfxVolumeSlider.value;
        
        // ShowMainScreen calls PlayerPrefs.Save to write this value out.
        PlayerPrefs.SetFloat("tiltwave_sfx_volume", f);
        mixer.SetFloat("sfxVolume", ToVolume(f));
    }

    public void MusicVolumeChanged()
    {
        var f = musicVolumeSlider.value;
        
        PlayerPrefs.SetFloat("tiltwave_music_volume", f);
        mixer.SetFloat("musicVolume", ToVolume(f));
    }

    /// <summary>
    /// Maps a 0–1 slider value linearly to decibels: 0 gives -50 dB, 0.5 gives -24 dB and 1 gives
    /// +2 dB.
    /// </summary>
    public static float ToVolume(float value)
    {
        return -50.0f + 52.0f * value;
    }

    public enum MenuState
    {
        MAIN,
        SETTINGS
    }
}
