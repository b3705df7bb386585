/*
 * Volume tab with four sliders: general, music, SFX and voice. InitPanel loads each slider from
 * GameOption. After that, every Update in which AsValueChange reports a change pushes all four
 * slider values to GameOption, so volume follows the sliders live. Showing the panel starts the
 * music action group. The SFX and voice groups are started and stopped through the public Enable
 * and Disable methods, and hiding the panel stops all three groups.
 */
using UnityEngine;
using Rewired;

public class OptionsSubMenuPanelSound : OptionsSubMenuPanel
{
    public OptionsEntryUI generalVolume;
    public OptionsEntryUI musicVolume;
    public OptionsEntryUI sfxVolume;
    public OptionsEntryUI voiceVolume;

    public UpdatableGameActionGroup sfxSliderUpdatable;
    public UpdatableGameActionGroup musicSliderUpdatable;
    public UpdatableGameActionGroup voiceSliderUpdatable;

    #region UnityPart
    protected override void InitPanel()
    {
        generalVolume.SetValue(GetGeneralVolume(),true);
        musicVolume.SetValue(GetMusicVolume(),true);
        sfxVolume.SetValue(GetSFXVolume(),true);
        voiceVolume.SetValue(GetVoiceVolume(),true);
    }

    public override void Update()
    {
        base.Update();
        // When no change is reported, nothing is written, so untouched sliders leave the stored
        // volumes as they are.
        if (!AsValueChange()) { return; }
        SetGeneralVolume(generalVolume.GetFloatValue());
        SetMusicVolume(musicVolume.GetFloatValue());
        SetSFXVolume(sfxVolume.GetFloatValue());
        SetVoiceVolume(voiceVolume.GetFloatValue());
    }

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        musicSliderUpdatable.StartAll(this);
    }
    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
        sfxSliderUpdatable.StopAll(this);
        musicSliderUpdatable.StopAll(this);
        voiceSliderUpdatable.StopAll(this);
    }
    #endregion

    #region Getter
    protected float GetGeneralVolume()
    {
        return GameOption.GetGeneralVolume();
    }
    protected float GetMusicVolume()
    {
        return GameOption.GetMusicVolume();
    }
    protected float GetSFXVolume()
    {
        return GameOption.GetSFXVolume();
    }
    protected float GetVoiceVolume()
    {
        return GameOption.GetVoiceVolume();
    }
    #endregion

    #region Setter
    protected override bool AsValueChange()
    {
        return generalVolume.AsValueChange()|| musicVolume.AsValueChange() || sfxVolume.AsValueChange() || voiceVolume.AsValueChange();
    }
    /// <summary>
    /// This only marks the panel applied, because Update has already written the values.
    /// </summary>
    public override void ApplyOptions()
    {
        base.ApplyOptions();        
    }
    protected void SetGeneralVolume(float entryValue)
    {
        GameOption.SetNewGeneralVolume(entryValue);
    }
    protected void SetMusicVolume(float entryValue)
    {
        GameOption.SetNewMusicVolume(entryValue);
    }
    protected void SetSFXVolume(float entryValue)
    {
        GameOption.SetNewSFXVolume(entryValue);
    }
    protected void SetVoiceVolume(float entryValue)
    {
        GameOption.SetNewVoiceVolume(entryValue);
    }
    #endregion

    public void EnableSFXSound()
    {
        sfxSliderUpdatable.StartAll(this);
    }
    public void DisableSFXSound()
    {
        sfxSliderUpdatable.StopAll(this);
    }
    public void EnableVoiceSound()
    {
        voiceSliderUpdatable.StartAll(this);
    }
    public void DisableVoiceSound()
    {
        voiceSliderUpdatable.StopAll(this);
    }

}
