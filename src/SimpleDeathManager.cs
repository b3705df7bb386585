using System.Collections.Generic;

/// <summary>
/// On death runs its actions, unless DisableNextDeathAction was set for this death.
/// </summary>
public class SimpleDeathManager : DeathManager
{
    public List<GameAction> onDeathActions = new List<GameAction>();

    public bool DisableNextDeathAction { get; set; }

    public override void ReactToDeath()
    {
        base.ReactToDeath();
        if (DisableNextDeathAction)
        {
            DisableNextDeathAction = false;
            return;
        }
        onDeathActions.Execute(this);
    }

    public override void OnInstantiate()
    {
        base.OnInstantiate();
        DisableNextDeathAction = false;
    }
}
