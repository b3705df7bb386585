using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A status made of game actions: at its start and end, every tickInterval seconds while it
/// lasts, on its owner's hits, on the hits its owner takes and on its owner's death.
/// </summary>
public class Statu_GameActionOverTimeData : GenericStatusData
{
    public GameAction[] onStartActions = new GameAction[0];
    public GameAction[] onEndActions = new GameAction[0];
    public UpdatableGameActionGroup duringStatusActions = new UpdatableGameActionGroup();
    /// <summary>
    /// Zero or less: onTickActions never run.
    /// </summary>
    public float tickInterval;
    public GameAction[] onTickActions = new GameAction[0];
    public GameAction[] onHitActions = new GameAction[0];
    public GameAction[] onReceiveHitActions = new GameAction[0];
    public GameAction[] onDeathActions = new GameAction[0];

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new Statu_GameActionOverTimeBehavior(this, caller, manager, specificStartTime);
    }
}
