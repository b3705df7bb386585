/*
 * A device-glyph image that reads its action id from RewiredActions and never shows the old input.
 * It forces a redraw each time InputVisual's display type changes.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Magic.UI;
using Magic.Helpers;
using Rewired;

public class DAChangeImgDependingOnDevice : Magic.UI.ChangeImgDependingOnDevice
{
    [Rewired.ActionIdProperty(typeof(RewiredActions))]
    public int daActionNeeded;

    public override int ActionNeeded { get => daActionNeeded; set => daActionNeeded = value; }

    private InputVisual.InputVisualDisplay lastDisplayType;

    protected override bool ShouldShowOldInput()
    {
        return false;
    }

    protected override bool NeedToDisplayGlyph(Rewired.Player p)
    {
        // The first call that sees a type different from the stored one stores it, sets
        // isForceUpdate and skips the base check.
        if(lastDisplayType != SingletonMagic<Magic.UI.InputVisual>.singleton.DisplayType)
        {
            lastDisplayType = SingletonMagic<Magic.UI.InputVisual>.singleton.DisplayType;
            isForceUpdate = true;
            return true;
        }
        return base.NeedToDisplayGlyph(p);
    }
}
