/*
 * Drives an options menu: on enable it snapshots the volumes, locale, quality level, control
 * scheme and resolution, and sets the sliders and dropdowns to match. Each Alter method applies
 * its change at once. SaveAndExit writes the live values to PlayerPrefs, RevertAndExit restores
 * the snapshot, and both then call OnPlayerCanceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class OptionsPanel : MenuNavigator
{
    [SerializeField] private Slider bgmSlider;
    [SerializeField] private Slider sfxSlider;
    [SerializeField] private TMP_Dropdown localeDropdown;
    [SerializeField] private TMP_Dropdown qualityDropdown;
    [SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private TMP_Dropdown inputDropdown;

    private float oldBgmVolume;
    private float oldSfxVolume;
    private UnityEngine.Localization.Locale oldLocale;
    private Resolution oldResolution;
    private int oldQuality;
    private string oldControlScheme;

    /// <summary>
    /// MinValue means AlterSFXVolume is not armed yet; afterwards it holds the earliest time the
    /// confirm sound may replay.
    /// </summary>
    private DateTime nextPlaySFX = DateTime.MinValue;
    /// <summary>
    /// Splits labels like "1920 x 1080"; the spaces stay on the parts.
    /// </summary>
    private char[] separators = new char[] { 'x' };

    protected override void OnEnable()
    {
        base.OnEnable();

        List<string> resolutions = new List<string>();
        List<string> qualities = new List<string>();
        List<string> inputs = new List<string>();

        // find best resolution to display
        var fullResolutionHistory = Screen.resolutions;

        int localeIndex = GetCurrentLocaleIndex();
        int currentQuality = QualitySettings.GetQualityLevel();

        int currentResolutionIndex = 0;
        int resolutionIndex = 0;
        int inputIndex = 0;

        oldBgmVolume = GameCore.BgmVolume;
        oldSfxVolume = GameCore.SfxVolume;

        oldLocale = LocalizationSettings.SelectedLocale;
        oldQuality = QualitySettings.GetQualityLevel();
        oldControlScheme = GameCore.ActiveControlScheme;
        oldResolution = Screen.currentResolution;

        // These assignments run before nextPlaySFX is set, so on the first enable any
        // AlterSFXVolume call they raise still sees MinValue and only arms the timer.
        bgmSlider.value = oldBgmVolume;
        sfxSlider.value = oldSfxVolume;

        localeDropdown.value = localeIndex;
        nextPlaySFX = DateTime.UtcNow;

        // populate resolution options
        for (int i = fullResolutionHistory.Length - 1; i >= 0; i--)
        {
            // The array is walked from last to first, so the dropdown keeps that reversed order.
            // Sizes repeat per refresh rate: 1920x1080 at 60 Hz and at 144 Hz give one "1920 x
            // 1080" entry.
            var resolution = fullResolutionHistory[i];
            string resolutionString = $"{resolution.width} x {resolution.height}";

            // Set minimum resolution for UI visibility
            if (resolution.width < 1280 || resolution.height < 720) continue;

            // Skip duplicates
            if (resolutions.Contains(resolutionString)) continue;

            // Save to list
            resolutions.Add(resolutionString);

            // Check for most suitable old resolution
            resolutionIndex++;
            if (resolution.width == Screen.currentResolution.width &&
                resolution.height == Screen.currentResolution.height)
            {
                // If no listed entry matches the current size, oldResolution keeps the current one
                // and index 0 is selected.
                oldResolution = resolution;
                // Count - 1 is the dropdown index of the entry just added.
                currentResolutionIndex = resolutions.Count - 1;
            }
        }

        resolutionDropdown.ClearOptions();
        resolutionDropdown.AddOptions(resolutions);
        resolutionDropdown.value = currentResolutionIndex;

        // populate quality options
        qualityDropdown.ClearOptions();
        qualityDropdown.AddOptions(QualitySettings.names.ToList());
        // The options are QualitySettings.names in level order, so the level is also the dropdown
        // index.
        qualityDropdown.value = oldQuality;

        // populate input options
        for (int i = 0; i < GameCore.PlayerInput.controlSchemes.Count; i++)
        {
            InputControlScheme controlScheme = GameCore.PlayerInput.controlSchemes[i];
            inputs.Add(controlScheme.name);
            // i equals the dropdown index; without a name match the first scheme stays selected.
            if (controlScheme.name == GameCore.ActiveControlScheme) inputIndex = i;
        }

        inputDropdown.ClearOptions();
        inputDropdown.AddOptions(inputs);
        inputDropdown.value = inputIndex;
    }

    /// <summary>
    /// Returns the position of the selected locale in AvailableLocales, or 0 when it is not found.
    /// </summary>
    private int GetCurrentLocaleIndex()
    {
        int index = 0;
        for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        {   
            if (LocalizationSettings.AvailableLocales.Locales[i] == LocalizationSettings.SelectedLocale) index = i;
        }
        return index;
    }

    public void ResolutionDropdownOpen()
    {
        // Lets the list scroll to follow focus; the dropdown's list items exist only while it is
        // shown.
        resolutionDropdown.GetComponentInChildren<ScrollViewContentAutoScroll>().LoadItems();
    }

    public void AlterBGMVolume(float volume)
    {
        GameCore.BgmVolume = volume;
    }

    public void AlterSFXVolume(float volume)
    {
        // Until the timer is armed, a call only sets it and returns, so that volume is not stored
        // and no sound plays.
        if (nextPlaySFX == DateTime.MinValue)
        {
            nextPlaySFX = DateTime.UtcNow;
            return;
        }

        GameCore.SfxVolume = volume;

        // Replays the confirm sound at most once per clip length while dragging; without an
        // AudioManager the delay is 0 and nothing plays.
        if (nextPlaySFX < DateTime.UtcNow)
        {
            nextPlaySFX = DateTime.UtcNow.AddSeconds(AudioManager.Instance?.ConfirmSFX.length ?? 0);
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.ConfirmSFX, 1f);
        }
    }

    public void AlterLocale(int localeIndex)
    {
        // Uses the same index-to-AvailableLocales mapping as GetCurrentLocaleIndex.
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[localeIndex];
    }

    public void AlterQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }

    public void AlterResolution()
    {
        // Parses the selected label back to numbers: "1920 x 1080" splits into "1920 " and "
        // 1080", and int.Parse accepts the surrounding spaces. The current fullscreen setting is
        // kept.
        var currentResolution = resolutionDropdown.options[resolutionDropdown.value].text.Split(separators);
        var width = int.Parse(currentResolution[0]);
        var height = int.Parse(currentResolution[1]);

        Screen.SetResolution(width, height, Screen.fullScreen);
    }
    
    public void AlterInput()
    {
        // The index maps to controlSchemes in the order OnEnable added them.
        GameCore.ActiveControlScheme = GameCore.PlayerInput.controlSchemes[inputDropdown.value].name;
    }

    public void SaveAndExit()
    {
        // The Alter methods have already applied these values; this only persists them.
        PlayerPrefs.SetFloat("bgm-volume", GameCore.BgmVolume);
        PlayerPrefs.SetFloat("sfx-volume", GameCore.SfxVolume);
        PlayerPrefs.SetString("locale", LocalizationSettings.SelectedLocale.Identifier.Code);
        PlayerPrefs.SetInt("quality", QualitySettings.GetQualityLevel());
        PlayerPrefs.SetString("controlscheme", GameCore.ActiveControlScheme);
        PlayerPrefs.Save();

        OnPlayerCanceled();
    }

    public void RevertAndExit()
    {
        // Puts back every value captured in OnEnable.
        GameCore.BgmVolume = oldBgmVolume;
        GameCore.SfxVolume = oldSfxVolume;
        LocalizationSettings.SelectedLocale = oldLocale;
        QualitySettings.SetQualityLevel(oldQuality);
        Screen.SetResolution(oldResolution.width, oldResolution.height, Screen.fullScreen);
        GameCore.ActiveControlScheme = oldControlScheme;
        
        OnPlayerCanceled();
    }
}
