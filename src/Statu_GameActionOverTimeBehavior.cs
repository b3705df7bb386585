/*
 * Runs one action list of its data for each status event: start, tick, end, dealt hit, received
 * hit and death, always with the StatusBehavior manager as the caller. The duringStatusActions
 * list is started at the start and stopped at the end, so it runs for the whole status. Ticks come
 * from tickTimer, which adds up scaled frame time.
 */
using UnityEngine;

/// <summary>
/// Runs the game actions of a Statu_GameActionOverTimeData, with the status manager as caller.
/// </summary>
public class Statu_GameActionOverTimeBehavior : GenericStatusBehavior
{
    /// <summary>
    /// The cast gives null when the status data is of another type.
    /// </summary>
    public Statu_GameActionOverTimeData MyStatuData
    {
        get { return base.MyStatuData as Statu_GameActionOverTimeData; }
        set { base.MyStatuData = value; }
    }

    private float tickTimer;

    public Statu_GameActionOverTimeBehavior(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
        : base(data, controller, manager, specificStartTime)
    {
    }

    public override void OnStatuStart()
    {
        base.OnStatuStart();
        MyStatuData.onStartActions.Execute(Manager);
        MyStatuData.duringStatusActions?.StartAll(Manager);
    }

    public override void OnStatuUpdate()
    {
        base.OnStatuUpdate();
        // A zero or negative interval turns ticking off completely.
        if (MyStatuData.tickInterval <= 0)
            return;
        tickTimer += Time.deltaTime;
        // The loop catches up: with an interval of 0.1, a 0.25 s frame fires twice and keeps 0.05
        // for the next frame.
        while (tickTimer >= MyStatuData.tickInterval)
        {
            tickTimer -= MyStatuData.tickInterval;
            MyStatuData.onTickActions.Execute(Manager);
        }
    }

    public override void OnStatuEnd()
    {
        base.OnStatuEnd();
        // The running actions are stopped before onEndActions run.
        MyStatuData.duringStatusActions?.StopAll(Manager);
        MyStatuData.onEndActions.Execute(Manager);
    }

    public override void OnStatuHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, FightCollider fightCollider = null)
    {
        base.OnStatuHit(fightComp, receiver, contact, fightCollider);
        MyStatuData.onHitActions.Execute(Manager);
    }

    public override void OnStatuReceiveHit(FightComponent fightComp, DamageReceiver receiver, ContactPoint2D contact, ref float finalDamage)
    {
        base.OnStatuReceiveHit(fightComp, receiver, contact, ref finalDamage);
        // finalDamage is passed on to the base but not read by the actions.
        MyStatuData.onReceiveHitActions.Execute(Manager);
    }

    public override void OnDeathActions(StatusBehavior bhv)
    {
        base.OnDeathActions(bhv);
        MyStatuData.onDeathActions.Execute(Manager);
    }
}
