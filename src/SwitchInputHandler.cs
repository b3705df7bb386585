using Rewired;
using UnityEngine;

/// <summary>
/// Hands a character to whichever Rewired player last pressed a button: the character then
/// reads that player's input (UserControllableSimple.PlayerIdInputs).
/// </summary>
public class SwitchInputHandler : MonoBehaviour
{
    /// <summary>The character whose input is switched; its input handler sets it.</summary>
    public UserControllableSimple controller;

    private void Update()
    {
        if (controller == null)
        {
            return;
        }
        foreach (Player player in ReInput.players.Players)
        {
            if (player.id != controller.PlayerIdInputs && player.GetAnyButtonDown())
            {
                controller.PlayerIdInputs = player.id;
                return;
            }
        }
    }
}
