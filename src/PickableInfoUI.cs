/*
 * Shows a pickable item's name and icon next to a world object, along with the device-specific
 * prompt for the action needed. Init must be called to bind the followed transform and texts.
 * Opening plays a one-shot sound event.
 */
using Magic.UI;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

public class PickableInfoUI : UIModule
{
    public Image pickableImage;
    public Text pickableName;
    public ChangeImgDependingOnDevice deviceImg;
    public UIFollowWorldPosition uiFollower;

    [EventRef] public string openSndEvt;
    [EventRef] public string closeSndEvt;

    /// <summary>
    /// Binds the follower to the given transform and copies the description's name and icon, plus
    /// the action number for the device prompt.
    /// </summary>
    public void Init(FlagInGameDescription flagDesc, Transform transform, int actionNeeded)
    {
        uiFollower.objectToFollow = transform;
        pickableName.text = flagDesc.inGameName;
        pickableImage.sprite = flagDesc.inGameIcon;
        deviceImg.actionNeeded = actionNeeded;
    }

    /// <summary>
    /// The open sound is sent after the base display call has run.
    /// </summary>
    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        MagicAudio.SendGlobalEventOneShot(openSndEvt);
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);
    }
}
