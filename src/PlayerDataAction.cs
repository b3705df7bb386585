using UnityEngine;

/// <summary>
/// An action on the player's data, applied for the caller's controller, or the first player's
/// when the caller belongs to none.
/// </summary>
public abstract class PlayerDataAction : GameAction
{
    public override void Action(MonoBehaviour actionCaller)
    {
        MagicCustomController controller = GetController(actionCaller);
        if (controller == null && PlayerSpawner.SpawnedPlayers.Count > 0)
        {
            controller = PlayerSpawner.GetFirstPlayer().controller;
        }
        Apply(controller);
    }

    public abstract void Apply(MagicCustomController controller);
}
