using System;
using System.Collections.Generic;
using Magic;
using Magic.Helpers;
using Magic.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Implementation of Lobby player's initialization
/// </summary>
public class LobbyPlayerSpawnerBehaviour : MagicBehavior, IOnEnable, IOnDisable
{
	public CustomTimelineCinematic customTimeline;
	public BasicObjectSpawner playerspawner;
	[ImportantField]
	[Tooltip("Keep references to Timeline actions to be able to load their dependencies")]
	[SerializeField] private TimelineGameActions[] timelineActions;

	public List<GameAction> toDoOnSpawn = new List<GameAction>();

	MagicCustomController playerController;
	UserControllableSimple userController;

	public void OnEnableBehavior()
	{
		playerspawner.ToDoOnSpawned += OnPlayerSpawn;
	}

	public void OnDisableBehavior()
	{
		playerspawner.ToDoOnSpawned -= OnPlayerSpawn;
	}

	private void OnPlayerSpawn(GameObject obj)
	{
		playerController = obj.GetComponent<MagicCustomController>();

		// Cleared first so a spawn without a UserControllableSimple does not reuse the previous
		// player's behavior.
		userController = null;
		playerController.TryGetSpecificBehavior(out userController);

		// Runs one fixed frame later and reads userController at that point, so a newer spawn in
		// between replaces the cached one.
		MagicUtility.RunAfterOneFixedFrame(() =>
		{
			// Fix character orientation by flipping his sprite rather than his body
			if (userController != null)
			{
				userController.Statemachine.TransitionTo("Wait");

				userController.uturnHandler.CanFlipCharacter = false;
				var spriteDir = userController.uturnHandler.GetSpriteDirection();
				// A negative sprite direction gets an explicit flip even though CanFlipCharacter
				// was just set to false.
				if (spriteDir < 0)
				{
					userController.uturnHandler.FlipCharacter(new bool?(true));
				}
			}
		});
		
		CinematicManager.StartCinematic(customTimeline, SerializedSingletonMagic<CinematicManager>.singleton.playerCamera.CameraComp, false, false, 1f, 1f, null, null, true);
		(PlayerData.instance as DeathApPlayerData).SetCurrentLevel("Lobby", 0);
		DALevelManager.Instance.OnPlayerSpawned(this);
		DALevelManager.Instance.UpdateUI();
		if (toDoOnSpawn != null)
		{
			for (int i = 0; i < toDoOnSpawn.Count; i++)
			{
				toDoOnSpawn[i].Action(this);
			}
		}
	}

	public void ResetPlayerRoot()
	{
		if (playerController)
		{
			playerController.transform.SetParent(null);
			try
			{
				// Any failure here is swallowed; the player then stays detached at the root of its
				// current scene.
				SceneManager.MoveGameObjectToScene(playerController.gameObject, SceneManager.GetSceneByPath(LevelDatabase.ToolScene.Path));
			}
			catch
			{
				
			}
		}

		// Pause system
		((PauseMenu)SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu")).DisableInput = false;

		// Fix character orientation by flipping his sprite rather than his body
		if (userController)
		{
			userController.uturnHandler.CanFlipCharacter = true;
		}

		SingletonNoEdit<ContractorInsightManager>.singleton.DisplayInsight();
	}

	protected override void LinkAllDependencies()
	{
		// Collects every TimelineGameActions under the controller so their dependencies stay
		// referenced.
		timelineActions = controller.GetComponentsInChildren<TimelineGameActions>();
	}
}
