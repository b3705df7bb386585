/*
 * Game tab with no entries: it reports no value change, so ApplyOptions returns before marking the
 * panel applied.
 */
using UnityEngine;
using Magic.Cameras;

public class OptionsSubMenuPanelGame : OptionsSubMenuPanel
{
    protected override void InitPanel()
    {
    }

    protected override bool AsValueChange() { return false; }
    public override void ApplyOptions()
    {
        if (!AsValueChange()) { return; }
        base.ApplyOptions();
    }
}
