using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sees the players around an enemy each fixed step: a player comes into sight within the data's
/// detectionRadius and goes out of it beyond loseTargetRadius, or when it dies or turns invisible
/// to enemies. The nearest player in sight is the target.
/// </summary>
public class PlayerDetectorBehavior : MagicBehavior, IFlagable, IOnFixedUpdate
{
    public enum State
    {
        Unaware,
        Aware
    }

    public class Data : GameData
    {
        public float detectionRadius = 6f;
        public float loseTargetRadius = 10f;
        /// <summary>
        /// Set when every target was lost during an attack: the loss is told at the attack's end
        /// (CallOnlooseAllTargetFromAttackEnd) instead of breaking the attack.
        /// </summary>
        public bool mustTransiTo;
    }

    [Serializable] public class Couple : FlagDataCouple<Data> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<Data, Couple> { }
    public CustomFlagToData allData = new CustomFlagToData();

    public FightComponent fight;

    public State CurrentState { get; private set; }
    public MagicCustomController CurrentTarget { get; private set; }
    public bool DetectionEnable { get; set; } = true;

    public event Action OnDetectNewplayerEvt;
    public event Action OnLooseAllTargetEvt;

    private readonly List<UserControllableSimple> playersInSight = new List<UserControllableSimple>();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (allData.DefaultData == null)
        {
            allData.SetDefaultData(ScriptableObject.CreateInstance<Data>());
        }
        if (fight == null)
        {
            fight = controller.GetComponentInChildren<FightComponent>();
        }
    }

    public void SetThisFlags(List<Flag> flags)
    {
        allData.RefreshCurrentDataFromFlags(flags);
    }

    public void OnFixedUpdate()
    {
        if (!DetectionEnable)
        {
            return;
        }
        bool hadTargets = playersInSight.Count > 0;
        if (CheckTargetNearby())
        {
            OnDetectNewplayerEvt?.Invoke();
        }
        RefreshTarget();
        if (hadTargets && playersInSight.Count == 0)
        {
            if (fight != null && fight.IsInAtk)
            {
                allData.CurrentData.mustTransiTo = true;
            }
            else
            {
                OnLooseAllTargetEvt?.Invoke();
            }
        }
    }

    private static bool CanBeSeen(UserControllableSimple player)
    {
        return player != null && player.isActiveAndEnabled && !player.InvisibleFromEnemies
            && (player.healthManager == null || !player.healthManager.IsDead);
    }

    private float DistanceTo(UserControllableSimple player)
    {
        return Vector2.Distance(player.controller.transform.position, controller.transform.position);
    }

    /// <summary>Updates the players in sight; true when one came into sight.</summary>
    public bool CheckTargetNearby()
    {
        playersInSight.RemoveAll(player => !CanBeSeen(player) || DistanceTo(player) > allData.CurrentData.loseTargetRadius);
        bool newPlayer = false;
        foreach (UserControllableSimple player in PlayerSpawner.SpawnedPlayers)
        {
            if (CanBeSeen(player) && !playersInSight.Contains(player) && DistanceTo(player) <= allData.CurrentData.detectionRadius)
            {
                playersInSight.Add(player);
                newPlayer = true;
            }
        }
        CurrentState = playersInSight.Count > 0 ? State.Aware : State.Unaware;
        return newPlayer;
    }

    /// <summary>Makes the nearest player in sight the target; none when no player is in sight.</summary>
    public void RefreshTarget()
    {
        UserControllableSimple nearest = null;
        foreach (UserControllableSimple player in playersInSight)
        {
            if (nearest == null || DistanceTo(player) < DistanceTo(nearest))
            {
                nearest = player;
            }
        }
        CurrentTarget = nearest != null ? nearest.controller : null;
    }

    public bool HasPlayerNearby()
    {
        return PlayerSpawner.SpawnedPlayers.Exists(player => CanBeSeen(player) && DistanceTo(player) <= allData.CurrentData.detectionRadius);
    }

    public void ClearAllPlayers()
    {
        playersInSight.Clear();
        CurrentTarget = null;
        CurrentState = State.Unaware;
    }

    public void CallOnlooseAllTargetFromAttackEnd()
    {
        OnLooseAllTargetEvt?.Invoke();
    }
}
