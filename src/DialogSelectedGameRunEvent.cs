using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player has selected a dialog</para>
/// </summary>  
public class DialogSelectedGameRunEvent : GameRunEvent
{
    public DialogData dialogSelected;
    /// <summary>
    /// Holds only the dialog that was selected.
    /// </summary>
    public DialogSelectedGameRunEvent(int value, DialogData dialog) : base(value)
    {
        dialogSelected = dialog;
    }
}
