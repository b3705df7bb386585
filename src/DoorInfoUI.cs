/*
 * Info panel tied to a door: it refuses to open while the door is open, and it is checked every
 * frame so that it hides as soon as the door opens.
 */
using Magic.UI;
using UnityEngine;
using UnityEngine.UI;

public class DoorInfoUI : UIModule
{
    public Image typeInfoImage;
    public Text typeInfoNameName;

    public DestroyableDoorBehavior weaponDoor;

    public UIFollowWorldPosition uiFollower;

    public void OnEnable()
    {
        Init();
    }

    public void Init()
    {
    }

    public override void DisplayUI(bool instant = true)
    {
        if (weaponDoor.IsDoorOpen) return;

        base.DisplayUI(instant);
    }

    public void Update()
    {
        if (weaponDoor.IsDoorOpen)
            HideUI(false);
    }
}
