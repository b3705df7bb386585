/*
 * Keeps the game's options in the system save's option data and applies them to the screen, the
 * FMOD buses, the localization and the Rewired input maps. LoadAllOptions reads that data back and
 * applies every part in turn. Each setter applies one option and writes its new value to the same
 * data. Key bindings travel as text: SetBindingsInSave writes one line per binding of player 0,
 * and LoadBindings parses those lines back into the maps, so both must keep the same field order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FMOD.Studio;
using FMODUnity;
using I2.Loc;
using Rewired;
using UnityEngine;

/// <summary>
/// The machine's options: screen, sound, vibration, language and key bindings. Each setter
/// applies the option at once and writes it to the system save's option data; LoadAllOptions
/// applies what that save holds.
/// </summary>
public static class GameOption
{
    /// <summary>
    /// FMOD bus paths: "bus:/" alone is the master bus, the others are found by name below it.
    /// </summary>
    public static string generalBusPath = "bus:/";
    public static string musicBusPath = "bus:/Music";
    public static string sfxBusPath = "bus:/SFX";
    public static string voiceBusPath = "bus:/Voice";

    /// <summary>
    /// Read afresh on every access, so each write below goes to whatever option data the system
    /// save holds at that moment.
    /// </summary>
    private static SystemSaveData.OptionData Data => SaveManager.GetSystemSavedData().GetOptionData;

    public static void LoadAllOptions()
    {
        SystemSaveData.OptionData data = Data;
        // A size of 0 in either dimension leaves the current screen mode as it is.
        if (data.resolutionW > 0 && data.resolutionH > 0)
            Screen.SetResolution(data.resolutionW, data.resolutionH, data.fullScreen);
        // 1 waits for every vertical blank, 0 turns sync off.
        QualitySettings.vSyncCount = data.vSync ? 1 : 0;
        SetBusVolume(generalBusPath, data.generalVolume);
        SetBusVolume(musicBusPath, data.musicVolume);
        SetBusVolume(sfxBusPath, data.sfxVolume);
        SetBusVolume(voiceBusPath, data.voiceVolume);
        // A language missing from the localization sources is ignored and the current language
        // stays.
        if (!string.IsNullOrEmpty(data.textLanguage) && LocalizationManager.HasLanguage(data.textLanguage))
            LocalizationManager.CurrentLanguage = data.textLanguage;
        LoadBindings(data.keyBindings);
    }

    public static Resolution[] GetAllPosibleResolutions()
    {
        // The engine's list of full-screen modes the display supports.
        return Screen.resolutions;
    }

    public static void SetNewResolution(int width, int height, bool fullScreen)
    {
        Screen.SetResolution(width, height, fullScreen);
        Data.resolutionW = width;
        Data.resolutionH = height;
        Data.fullScreen = fullScreen;
    }

    public static void SetVSync(bool enable)
    {
        QualitySettings.vSyncCount = enable ? 1 : 0;
        Data.vSync = enable;
    }

    public static float GetGeneralVolume() => Data.generalVolume;

    public static float GetMusicVolume() => Data.musicVolume;

    public static float GetSFXVolume() => Data.sfxVolume;

    public static float GetVoiceVolume() => Data.voiceVolume;

    public static void SetNewGeneralVolume(float volume)
    {
        // The clamped volume is what gets stored, so 1.5 is saved as 1; the other three volume
        // setters work the same way.
        Data.generalVolume = SetBusVolume(generalBusPath, volume);
    }

    public static void SetNewMusicVolume(float volume)
    {
        Data.musicVolume = SetBusVolume(musicBusPath, volume);
    }

    public static void SetNewSFXVolume(float volume)
    {
        Data.sfxVolume = SetBusVolume(sfxBusPath, volume);
    }

    public static void SetNewVoiceVolume(float volume)
    {
        Data.voiceVolume = SetBusVolume(voiceBusPath, volume);
    }

    public static bool GetVibration() => Data.vibration;

    public static void SaveVibration(bool enable)
    {
        // Only stored; nothing here applies vibration.
        Data.vibration = enable;
    }

    /// <summary>
    /// Writes every binding of player 0's maps to the option data, one line each:
    /// controller type, category, action, axis side, element.
    /// </summary>
    public static void SetBindingsInSave()
    {
        var text = new StringBuilder();
        // Only keyboard and joystick maps are written, so mouse maps are neither saved nor
        // restored.
        foreach (ControllerType type in new[] { ControllerType.Keyboard, ControllerType.Joystick })
        {
            foreach (ControllerMap map in ReInput.players.GetPlayer(0).controllers.maps.GetAllMaps(type))
            {
                // Enums are written as their int values so LoadBindings can cast them straight
                // back.
                foreach (ActionElementMap binding in map.AllMaps)
                    text.AppendLine(string.Join(" ", (int)type, map.categoryId, binding.actionId, (int)binding.axisContribution, binding.elementIdentifierId));
            }
        }
        Data.keyBindings = text.ToString();
    }

    /// <summary>Replaces player 0's bindings by the saved ones; no saved bindings keeps the maps as they are.</summary>
    private static void LoadBindings(string saved)
    {
        if (string.IsNullOrEmpty(saved))
            return;
        Player.ControllerHelper.MapHelper maps = ReInput.players.GetPlayer(0).controllers.maps;
        var cleared = new HashSet<ControllerMap>();
        // AppendLine may end lines with "\r\n". Splitting on '\n' and trimming each line drops the
        // '\r', and the empty last piece fails the five-field check.
        foreach (string line in saved.Split('\n'))
        {
            string[] parts = line.Trim().Split(' ');
            if (parts.Length != 5)
                continue;
            int[] values = new int[5];
            bool valid = true;
            for (int i = 0; i < 5; i++)
                valid &= int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]);
            // Any unparsable field skips the line, and so does a type and category with no map for
            // controller 0.
            ControllerMap map = valid ? maps.GetFirstMapInCategory((ControllerType)values[0], 0, values[1]) : null;
            if (map == null)
                continue;
            // Each map is emptied only the first time one of its lines is met, so its later lines
            // add to it instead of wiping it. Maps with no saved line keep their bindings.
            if (cleared.Add(map))
                map.ClearElementMaps();
            // Fields map back in the order they were written: element values[4], action values[2],
            // axis side values[3].
            map.ReplaceOrCreateElementMap(new ElementAssignment(values[4], values[2], (Pole)values[3], -1));
        }
    }

    private static float SetBusVolume(string path, float volume)
    {
        // Clamps to 0..1, e.g. 1.4 becomes 1 and -0.2 becomes 0.
        volume = Mathf.Clamp01(volume);
        Bus bus = RuntimeManager.GetBus(path);
        // A bus not found at the path is skipped, but the clamped value is still returned and
        // stored.
        if (bus.isValid())
            bus.setVolume(volume);
        return volume;
    }
}
