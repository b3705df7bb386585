/*
 * Player option toggles saved with the game data; damage display is forced on before
 * deserializing, so data lacking that field keeps it on.
 */
using Sirenix.Serialization;
using System;
using System.Runtime.Serialization;

[Serializable]
public class DAInGameOptions
{
    [OnDeserializing]
    private void SetDisplayDamagesDefault(StreamingContext sc) { displayDamages = true; }

    public bool displayTimer;

    public bool autoFlipEnabled = true;
    public bool dashHelperEnabled = true;
    public bool displayDamages = true;
}
