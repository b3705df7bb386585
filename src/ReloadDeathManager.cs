/*
 * Handles the player's death by stopping the running game systems, announcing the death and then
 * taking one of two paths. In the lobby, a fade-out resets the player data and reloads the lobby.
 * Elsewhere, run statistics are finalised and a death screen is loaded and shown after a minimum
 * delay. The deathScreenDisplayed flag makes the reaction run once per instantiation.
 */
using System.Collections;
using UnityEngine;
using Magic.StateMachine;
using Magic.UI;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;

public class ReloadDeathManager : SimpleDeathManager
{
  public MagicAsset deathScreen;
  public float displayUIWaitTime = 1.0f;
  public StateMachine stateMachine;

  private float deathTime;
  private bool deathScreenDisplayed = false;
  
  public override void ReactToDeath()
  {
    // Repeat deaths are ignored until OnInstantiate clears the flag, and nothing happens while the
    // run is restarting or quitting.
    if (deathScreenDisplayed || DA_GameRunManager.singleton.IsRestartingOrQuiting) { return; }
    deathScreenDisplayed = true;
    base.ReactToDeath();

    deathTime = Time.time;
    SingletonNoEdit<GameRunManager>.singleton.StopRun();
    SingletonNoEdit<BeforeElevatorManager>.singleton.StopRun();


    EventManager.SendMessage(controller, (int)EventNames.OnPlayerDead);

    if (DALevelManager.Instance.IsInLobby())
    {
      SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, FadeCallbackLobbyDeath);
    }
    else
    {
      DeathApPlayerData.Instance.GetRunStatistics()?.RunEndUpdateStatistics(controller);

      // The coroutine is started on the UI manager rather than on this component, so its lifetime
      // follows the UI manager.
      SingletonNoEdit<UIModuleManager>.singleton.StartCoroutine(LoadDeathScreen());
    }


    if (stateMachine)
    {
      stateMachine.TransitionTo("Dead");
    }

    UnregisterStatus();
  }

  private void UnregisterStatus()
  {
    StatusBehavior sb = null ;
    controller.TryGetSpecificBehavior(ref sb);
    if(sb!=null)
    {
      sb.UnregisterAll();
    }
  }

  public override void OnRelease()
  {
    base.OnRelease();
    UnregisterStatus();
  }

  public override void OnInstantiate()
  {
    base.OnInstantiate();
    deathScreenDisplayed = false;
  }

  private IEnumerator LoadDeathScreen()
  {
    UIModuleManager.InstantiateUIModuleHandle instantiateHandle = new UIModuleManager.InstantiateUIModuleHandle(deathScreen, null, false);
    yield return instantiateHandle;
    // The delay counts from deathTime, so load time is included. A 0.4 s load with a 1.0 s wait
    // leaves 0.6 s more.
    while(Time.time - deathTime < displayUIWaitTime)
    {
      yield return null;
    }

    PauseMenu pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;

    if (pauseMenu && pauseMenu.IsPaused)
    {
      pauseMenu.DisablePauseMenu(false);
    }

    if (instantiateHandle.InstantiatedModule is DeathScreenUI dsui)
    {
      dsui.PlayerController = controller;
    }

    if (CinematicManager.isInCinematic)
    {
      CinematicManager.StopCurrentCine();
    }
    instantiateHandle.InstantiatedModule.DisplayUI(false);
  }

  private void FadeCallbackLobbyDeath()
  {
    if(SingletonNoEdit<LoadingScreen>.singleton)
    {
      SingletonNoEdit<LoadingScreen>.singleton.Show();
    }

    ((DeathApPlayerData)PlayerData.instance).SetCurrentLevel("", 0);
    ((DeathApPlayerData)PlayerData.instance).ResetAllPlayerData(false);
    
    DA_GameRunManager.singleton.StopRun();

    // The lobby is loaded only in the callback, after every loaded scene has been unloaded.
    LoadScheduler.UnloadAll(() =>
    {
      DALevelManager.Instance.LoadLobby();
    });
    EventManager.SendMessage((int)GlobalMessageNames.OnReturnToLobby);
  }

  protected override void LinkAllDependencies()
  {
    base.LinkAllDependencies();
    if (stateMachine == null)
    {
      stateMachine = controller.GetComponentInChildren<StateMachine>();
    }
  }
}
