/*
 * Breaks off parts of a destroyable visual as its health drops, and saves whether it has been
 * emptied. Each hit picks a count from numberOfPartPerHit by damage taken and destroys that many
 * parts, continuing from alreadyDoneIndex. At zero life all colliders are turned off. The save
 * data records the emptied state, and loading it kills the object, disables colliders and shows
 * the destroyed visual.
 */
using System;
using Magic.Visual;
using UnityEngine;

public class GoodSoulsVisualBehavior : MagicBehavior, IOnEnable, IOnDisable, ILevelSaved
{
	[Serializable]
	public class GoodSoulContainerSaveData : SaveIdentifierHolder.GPESaveData
	{
		public bool goodSoulTaken;
	}

	public DamageReceiver damageReceiver;

	public ClassicHealthManager healthManager;

	public DestroyableVisual destroyableVisual;

	public GameObject allColliders;

	private GoodSoulContainerSaveData saveData;

	public int[] numberOfPartPerHit;

	private int alreadyDoneIndex;

	public void OnEnableBehavior()
	{
		if (damageReceiver)
		{
			damageReceiver.OnReceiveHit += OnDamageReceive;
		}
	}

	public void OnDisableBehavior()
	{
		if (damageReceiver)
		{
			damageReceiver.OnReceiveHit -= OnDamageReceive;
		}
	}

	public void OnDamageReceive(FightCollider collider)
	{
		// num is the index for this hit. With max life 3 and current life 2 it is 0, and with life
		// 1 it is 1. It is negative while life is still at max, and the method returns early.
		int num = (int)healthManager.CurrentMaxLife - ((int)healthManager.CurrentLife + 1);
		if (num < 0)
		{
			return;
		}
		for (int i = 0; i < numberOfPartPerHit[num]; i++)
		{
			// Part indices continue across hits. With numberOfPartPerHit {2, 3}, the first hit
			// destroys parts 0 and 1 and the second destroys parts 2, 3 and 4.
			destroyableVisual.DestroySpecificPart(collider, i + alreadyDoneIndex);
		}
		alreadyDoneIndex += numberOfPartPerHit[(int)healthManager.CurrentMaxLife - ((int)healthManager.CurrentLife + 1)];
		if (healthManager.CurrentLife <= 0f)
		{
			allColliders.SetActive(value: false);
		}
	}

	protected override void LinkAllDependencies()
	{
		if (damageReceiver == null)
		{
			damageReceiver = controller.GetComponentInChildren<DamageReceiver>();
		}
		if (destroyableVisual == null)
		{
			destroyableVisual = controller.GetComponentInChildren<DestroyableVisual>();
		}
		if (healthManager == null)
		{
			healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
		}
	}

	public SaveIdentifierHolder.GPESaveData FillSavableData()
	{
		if (saveData == null)
		{
			saveData = new GoodSoulContainerSaveData();
		}
		// The flag is only ever set to true here, so an emptied container stays saved as taken.
		if (healthManager.CurrentLife <= 0f)
		{
			saveData.goodSoulTaken = true;
		}
		return saveData;
	}

	public void ApplySavableData(SaveIdentifierHolder.GPESaveData data)
	{
		// Save data of any other type is ignored and leaves the current state unchanged.
		if (!(data is GoodSoulContainerSaveData))
		{
			return;
		}
		saveData = data as GoodSoulContainerSaveData;
		if (saveData.goodSoulTaken)
		{
			// A damage value of 1E+11 brings the health to zero so the loaded state matches an
			// emptied container.
			healthManager.ApplyDamage(1E+11f, isStickDamage: false, null);
			allColliders.SetActive(value: false);
			destroyableVisual.SetAsDestroyed();
		}
	}
}
