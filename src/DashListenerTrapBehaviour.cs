/*
 * A trap that attacks with its fight component when the first player's dash starts or ends,
 * depending on its data flags, and only while it is activated. It finds the player's
 * ClassicDashHandler when the player becomes spawned and playable. Until a handler is found,
 * OnUpdate retries the lookup once per delayTimer seconds. On disable it drops both the spawn
 * subscription and the dash registration.
 */
using UnityEngine;

public class DashListenerTrapBehaviour : Activatable, IOnEnable, IOnUpdate, IOnDisable
{
    public ClassicFightComponent fight;
    public DashListenerTrapData data;

    /// <summary>
    /// Retry interval, in seconds, for finding the dash handler in OnUpdate.
    /// </summary>
    float delayTimer = 1f;
    ClassicDashHandler dashHandler;
    /// <summary>
    /// Starts at 0, so the first retry happens about one second after updates begin.
    /// </summary>
    float currentDelay = 0;

    #region Life Cycle
    public void OnEnableBehavior()
    {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;
    }

    public void OnPlayerSpawned()
    {
        // The lookup is skipped if a handler was already found. Registration still runs whenever a
        // handler exists.
        if(dashHandler == null)
        {
            var player = PlayerSpawner.GetFirstPlayer();
            if (player)
            {
                player.controller.TryGetSpecificBehavior<ClassicDashHandler>(ref dashHandler);
            }
        }       

        if (dashHandler)
        {
            dashHandler.RegisterOnDashEvent(OnDashEvent, true);
        }
        else
        {
            Magic.Helpers.MagicDebug.DebugLogError("Could not find ClassicDashHandler", null);
        }
    }

    #endregion

    #region Event call
    public void OnDashEvent(bool begin)
    {
        // Dash events are ignored while the trap is deactivated.
        if(!IsActivated())
        {
            return;
        }

        //if begin and has activate at begin
        if(begin && data.activateAtDashStart)
        {
            // The return stops a second attack here, since begin and end are separate calls
            // anyway.
            Activate();
            return;
        }
        //end
        if (!begin && data.activateAtDashEnd)
        {
            Activate();
        }
    }

    public void Activate()
    {
        fight.ChooseAndPerformAttack(false);
    }
    #endregion

    public void OnUpdate()
    {
        // Once a handler is cached, OnUpdate does nothing else.
        if(dashHandler)
        {
            return;
        }

        if (currentDelay >= delayTimer)
        {
            var player = PlayerSpawner.GetFirstPlayer();
            if (player)
            {
                player.controller.TryGetSpecificBehavior<ClassicDashHandler>(ref dashHandler);
            }
            //try get again
            if (dashHandler)
            {
                dashHandler.RegisterOnDashEvent(OnDashEvent, true);
            }

            currentDelay = 0f;
        }
        currentDelay += Time.deltaTime;
    }   

    public void OnDisableBehavior()
    {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;
        if (dashHandler)
        {
            dashHandler.RegisterOnDashEvent(OnDashEvent, false);
        }
    }

    protected override void LinkAllDependencies()
    {
        if (fight == null)
        {
            controller.TryGetSpecificBehavior<ClassicFightComponent>(ref fight);
        }
    }
}
