/*
 * Arena reward that, on top of the base reward, spawns a list of extra pickable rewards when it
 * opens and ejects each one from the reward position. Extra rewards are queued with
 * AddAdditionalReward before opening and cleared in OnDisableBehavior, so a pooled reward starts
 * empty on its next use. OnRewardOpen spawns each entry through PoolManager, finds its pickable
 * behaviour, ejects it with the RewardManager arena drop settings and runs the entry's actions. It
 * then stops the camera influence and plays the end animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class DA_ArenaReward : ArenaReward, IOnDisable
{
	/// <summary>
	/// Holds the entry last built by the MagicAsset overload; each such call creates a new instance
	/// for its asset.
	/// </summary>
	private DA_ArenaRewardSettings.RandomRewardInfo additionalInfo = new DA_ArenaRewardSettings.RandomRewardInfo();
	/// <summary>
	/// Queue read by OnRewardOpen; entries stay until the object is disabled.
	/// </summary>
	private List<DA_ArenaRewardSettings.RandomRewardInfo> additionalRewardInfo = new List<DA_ArenaRewardSettings.RandomRewardInfo>();

	public override void OnDisableBehavior()
	{
		base.OnDisableBehavior();
		additionalRewardInfo.Clear();
	}

	public void AddAdditionalReward(DA_ArenaRewardSettings.RandomRewardInfo rewardInfo)
	{
		additionalRewardInfo.Add(rewardInfo);
	}

	public void AddAdditionalReward(MagicAsset asset)
	{
		additionalInfo = new DA_ArenaRewardSettings.RandomRewardInfo();
		additionalInfo.assetRef = asset;
		additionalRewardInfo.Add(additionalInfo);
	}

	protected override void OnRewardOpen(DeathManager death)
	{
		try
		{
			base.OnRewardOpen(death);

			for (int i = 0; i < additionalRewardInfo.Count; i++)
			{
				// An entry with an empty GUID spawns nothing but still runs its actions, unlike
				// the failure cases below, which skip them.
				if (additionalRewardInfo[i].assetRef.Guid == "")
				{
					MagicDebug.DebugLogError($"Can't accept asset with null GUID on additionnal arena rewards! ArenaIndex: {ArenaIndex}");
					additionalRewardInfo[i].onRewardOpen?.Execute(this);
					continue;
				}

				(GameObject GO, PooledObject PObj) pools = PoolManager.InstantiateAtPos(additionalRewardInfo[i].assetRef, this.controller.transform.position, Quaternion.identity);
				if (pools.GO == null)
				{
					MagicDebug.DebugLogError("Somthing went wrong with the pooling of the reward: " + additionalRewardInfo[i].assetRef.AssetName, additionalRewardInfo[i].assetRef.Asset);
					continue;
				}

				// Scale is reset to one, whatever the pooled instance carried.
				pools.GO.transform.localScale = Vector3.one;

				MagicCustomController controller = pools.GO.GetComponentInChildren<MagicCustomController>();
				if (controller == null)
				{
					MagicDebug.DebugLogError("There is no controller on spawned reward: " + additionalRewardInfo[i].assetRef.AssetName, additionalRewardInfo[i].assetRef.Asset);
					continue;
				}
					
				PickableObjectBehavior newObj = null;

				//If we want to spawn a weapon pickable, we need to use GPESimpleWeaponGiver instead.
				if (controller.TryGetSpecificBehavior(out GPESimpleWeaponGiver weaponGiver))
				{
					// The weapon collectible is spawned with ArenaIndex, and the pickable is taken
					// from the weapon's own controller rather than from the giver.
					GameObject weapon = weaponGiver.SpawnWeaponCollectible(ArenaIndex);

					//Get the controller for give weapon.
					weapon.GetComponentInChildren<MagicCustomController>()?.TryGetSpecificBehavior(out newObj);
				}
				else
				{
					controller.TryGetSpecificBehavior(out newObj);
				}

				if (newObj == null)
				{
					MagicDebug.DebugLogError("The spawned reward is not a pickable object ! Asset: " + additionalRewardInfo[i].assetRef.AssetName, additionalRewardInfo[i].assetRef.Asset);
					continue;
				}
				
				// Every ejection uses the same arena drop settings from RewardManager.
				newObj.EjectFromArenaReward(RewardManager.singleton.data.disableGravityOnArenaDrop, RewardManager.singleton.data.animTriggerOnArenaDrop, RewardManager.singleton.data.upDistanceOnArenaDrop, RewardManager.singleton.data.timeToTravelOnArenaDrop, RewardManager.singleton.data.totalRitualTime);

				additionalRewardInfo[i].onRewardOpen?.Execute(this);
			}
		}
		catch (Exception e)
		{
			// Any exception ends the loop, so later entries are neither spawned nor run; only the
			// stack trace is logged, and the camera and animation steps below still run.
			MagicDebug.DebugLogError(e.StackTrace);
		}
			
		// The camera influence is switched off after delayCameraDisable, and only if it is
		// currently active.
		if (cameraInfluence.activeSelf)
			StartCoroutine(StopCameraInfluence());
	
		animator.Play("End");
	}

	IEnumerator StopCameraInfluence()
	{
		yield return delayCameraDisable;
		cameraInfluence.SetActive(false);
	}
}
