/*
 * Player controller setup on enable. It applies the saved player flag, routes room changes to a
 * static handler and builds the curse trees once. Outside a fresh level load it saves after one
 * fixed frame when a save slot is chosen; after a level load it clears that load flag and enables
 * contracts instead. It then runs spawn actions, which happen only in the level's first room
 * unless forced. References are filled from the controller's children for any field left null.
 */
using Magic;
using Magic.EditorS.PropertyDrawers;
using Magic.Helpers;
using Magic.Lighting;
using Magic.StateMachine;
using Magic.UI;
using Magic.RoomEditor;
using System;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class PlayerDeathApprenticeControllableController : UserControllableSimple
{
	public PlayerControllerAnimation playerAnim;
	public DAJumpHandler jump;
	public PlayerMeleeFightComponent playerFight;
	public SkillsManager skills;
	[SerializeField] public DashHandler dash;
	public WallCheckController wallCheckController;
	public GroundCheck groundCheck;
	public RoomChangeDetector roomChangeDetector;
	public GameObject playerRenderer;

	[Serializable]
	public class DACouple : FlagDataCouple<PlayerDeathApprenticeControllableControllerData>
	{
	}

	/// <summary>
	/// Each field is associated with data for a flag value. Since they are serialized, data and flags can be assigned in the editor.
	/// </summary>
	[Serializable]
	public class DACustomFlagToData : FlagToDataList<PlayerDeathApprenticeControllableControllerData, DACouple>
	{
	}

	/// <summary>
	/// Holds one data asset per flag; CurrentData selects the entry for the current flag when spawn
	/// actions run.
	/// </summary>
	public DACustomFlagToData DAallData = new DACustomFlagToData();

	public override void OnEnableBehavior()
	{
		base.OnEnableBehavior();
		DeathApPlayerData.Instance.ApplySavedPlayerFlag();
		// Paired with the removal in OnDisableBehavior, so the static handler is attached only
		// while the player is enabled.
		roomChangeDetector.OnRoomChanged += RoomChangeDetector.OnPlayerChangedRoom;

		if (!CursesManager.singleton.IsInit)
		{
			CursesManager.singleton.GenerateTrees();
		}

		if (!(SaveManager.singleton as DASaveManager).JustLoadLevel)
		{
			// A current slot of -1 means no slot is chosen, so nothing is saved.
			if ((SaveManager.GetAllSavedData() as MultiSlotSavedData).CurrentSlot != -1)
			{
				// The save is deferred by one fixed frame rather than made during enable.
				MagicUtility.RunAfterOneFixedFrame(() => { SaveManager.SaveNormalSave(); });
			}
		}
		else
		{
			(SaveManager.singleton as DASaveManager).JustLoadLevel = false;
			BeforeElevatorManager.singleton.EnableContracts();
		}

		// Runs in both branches, after the save or contract setup.
		ToDoOnSpawn();
	}

	public override void OnDisableBehavior()
	{
		base.OnDisableBehavior();
		roomChangeDetector.OnRoomChanged -= RoomChangeDetector.OnPlayerChangedRoom;
	}

	public void ToDoOnSpawn(bool force = false)
	{
		// Without force, it continues only when no level data exists or the player is in the
		// level's first room.
		if (!force && CurrentLevelSaveDataManager.singleton.data != null && !CurrentLevelSaveDataManager.singleton.data.IsInFirstLevelRoom())
		{
			return;
		}

		if (FadeTransitionManager.singleton)
		{
			FadeTransitionManager.singleton.DoFadeIn();
		}

		if (LoadingScreen.singleton)
		{
			LoadingScreen.singleton.Hide();
		}

		if (DALevelManager.Instance && DALevelManager.Instance.data)
		{
			DALevelManager.singleton.data.onFinishLoading.Execute(this);
		}

		// Only the current flag's spawn actions run; a null array is skipped.
		if (DAallData.CurrentData.toDoOnSpawn != null)
		{
			DAallData.CurrentData.toDoOnSpawn.Execute(this);
		}
	}

	protected override void LinkAllDependencies()
	{
		// Each search below covers only the controller's children, and only for fields left null.
		base.LinkAllDependencies();

		if (groundCheck == null)
		{
			groundCheck = controller.GetComponentInChildren<GroundCheck>();
		}

		if (wallCheckController == null)
		{
			wallCheckController = controller.GetComponentInChildren<WallCheckController>();
		}

		if (playerAnim == null)
		{
			playerAnim = controller.GetComponentInChildren<PlayerControllerAnimation>();
		}

		if (uturnHandler == null)
		{
			uturnHandler = controller.GetComponentInChildren<UturnHandler>();
		}

		if (jump == null)
		{
			jump = controller.GetComponentInChildren<DAJumpHandler>();
		}

		if (playerFight == null)
		{
			playerFight = controller.GetComponentInChildren<PlayerMeleeFightComponent>();
		}

		if (dash == null)
		{
			dash = controller.GetComponentInChildren<DashHandler>();
		}

		if (skills == null)
		{
			skills = controller.GetComponentInChildren<SkillsManager>();
		}

		if (roomChangeDetector == null)
		{
			roomChangeDetector = controller.GetComponentInChildren<RoomChangeDetector>();
		}
	}
}
