/*
 * Key binding entry that runs its onSelect actions each time it is selected, unless NextSelSilent
 * is set; in that case it skips them once and clears the flag.
 */
using Magic.UI;
using Rewired;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DAKeyBindingElement : KeyBindingElement
{
    public GameAction[] onSelect;

    public bool NextSelSilent { get; set; } = false;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        if (NextSelSilent)
        {
            NextSelSilent = false;
            return;
        }

        onSelect?.Execute(this);
    }
}
