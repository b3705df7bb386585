/*
 * Records a read dialog together with the distinct speakers of its lines, collected in order of
 * first appearance.
 */
using Magic.Gameplay.GameRunEvents;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player has read a dialog</para>
/// </summary>  
public class DialogReadGameRunEvent : GameRunEvent
{
    public DialogData dialogRead;
    public List<CharacterDialogData> speakers = new List<CharacterDialogData>();
    public DialogReadGameRunEvent(int value, DialogData dialog) : base(value)
    {
        dialogRead = dialog;
        foreach (var speaker in dialog.dialogLinesData.dialogLines)
        {
            // The Contains check keeps each speaker once, so lines spoken by A, B, A yield the
            // list [A, B].
            if (!speakers.Contains(speaker.speaker.speakerData))
            {
                speakers.Add(speaker.speaker.speakerData);
            }
        }
    }
}
