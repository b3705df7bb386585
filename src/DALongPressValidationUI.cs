using Magic.Gameplay;
using CYVATRA.Text;
using Rewired;
using UnityEngine;

/// <summary>
/// Reports not pressed until a player spawns, then reads the configured gameplay input from the
/// first player.
/// </summary>
public class DALongPressValidationUI : LongPressValidationUI
{
    [GameplayInputName]
    public int input;

    public override bool IsButtonPressed()
    {
        if (!PlayerSpawner.AtLeastOneSpawnedPlayer()) return false;
        return PlayerSpawner.GetFirstPlayer().inputHandler.GetInputValue(input);
    }
}
