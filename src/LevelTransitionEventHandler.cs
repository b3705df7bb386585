using System;
using UnityEngine;
using Magic;
using Magic.SceneManagement;
using Magic.Collections;
using Magic.Helpers;

/// <summary>
/// Implementation of Level Transition event handler
/// </summary>
public class LevelTransitionEventHandler : AnimationEventHandler
{
    public LevelTransitionBehaviour levelTransition;

	public void LevelTransition()
	{
		levelTransition.LoadNextLevel();
	}

	public void HideFakePlayer()
	{
		// Unlike StartLevel, fakePlayer is not null-checked here, so it must be assigned.
		levelTransition.fakePlayer.SetActive(false);
		if (levelTransition.fakeBook)
			levelTransition.fakeBook.SetActive(false); // this can be null on some level boss (they find this book during level boss and by that the fakebook has already been deleted)
	}

	/// <summary>
	/// When entering a new scene, the fake player is initialized and gets an animation to play to smoothly fade into gameplay camera
	/// </summary>
	public void StartLevel()
	{
		if (!levelTransition) return;

		try
		{
			// Only start transitions with loaded level save data show the fake player; any
			// exception is logged instead of thrown so the level still starts.
			if (levelTransition.transitionType == LevelTransitionBehaviour.TransitionType.Start && SingletonMagic<CurrentLevelSaveDataManager>.singleton.data != null)
			{
				if (SingletonMagic<CurrentLevelSaveDataManager>.singleton.data.IsInFirstLevelRoom())
				{
					if (levelTransition.fakePlayer)
						levelTransition.fakePlayer.SetActive(true);

					if (levelTransition.fakePlayerAnimCtrl)
					{
						levelTransition.fakePlayerAnimCtrl.PlayAnim(Animator.StringToHash(levelTransition.PlayerAnimToPlay));
						levelTransition.fakePlayerAnimCtrl.DisableRenderersAndLock();

						// Renderers are hidden and unlocked only on the next frame, so the first
						// pose drawn is the started animation rather than the previous one.
						MagicUtility.RunNextFrame(() => {
							levelTransition.fakePlayerAnimCtrl.EnableRendererAndUnlock();
						});
					}
				}
			}
		}
		catch (Exception e)
		{
			MagicDebug.DebugLogError("LevelTransitionEventHandler error : " + e.Message + e.StackTrace);
		}
	}
}
