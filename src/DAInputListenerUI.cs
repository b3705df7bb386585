using Magic.Helpers;
using Magic.UI;
using CYVATRA.MagicDebug;
using Rewired;
using UnityEngine;

/// <summary>
/// A UI module that ignores display and hide requests while InputVisual exists with display type
/// None. It restores its stored rect when released.
/// </summary>
public class DAInputListenerUI : UIModule
{
    public override void DisplayUI(bool instant = true)
    {
        // Without an InputVisual singleton, this behaves like the base.
        if (SingletonMagic<InputVisual>.singleton && SingletonMagic<InputVisual>.singleton.DisplayType == InputVisual.InputVisualDisplay.None)
            return;

        base.DisplayUI(instant);
    }

    public override void HideUI(bool instant = true)
    {
        if (SingletonMagic<InputVisual>.singleton && SingletonMagic<InputVisual>.singleton.DisplayType == InputVisual.InputVisualDisplay.None)
            return;

        base.HideUI(instant);
    }

    public override void OnRelease()
    {
        base.OnRelease();

        // Reset rect on release, otherwise it keeps the layout position and scale
        Transform parent = transform.parent;

        // Detaching lets SetRectFromInfo apply initInfo free of the parent, and the element then
        // returns to the same parent.
        transform.SetParent(null);
        SetRectFromInfo(initInfo);
        transform.SetParent(parent);
    }
}
