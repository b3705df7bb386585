/*
 * Spawns health and leveled weapon pickups into fixed slots, using the gift pack whose level
 * matches the one stored on the permanent-upgrades manager. Awake picks the level, and
 * SetCurrentGiftPack finds the pack and either spawns it at once or waits for the
 * player-spawned-and-playable event. SpawnGifts walks the pack's gifts and sends each to
 * SpawnHealth or SpawnWeapon. Every spawned pickup calls Reset when picked, which zeroes the
 * stored level and clears spawnedWeapons, the list of weapon flags already handed out that
 * SpawnWeapon uses to avoid repeats.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class ElevatorGiftPackBehaviour : MagicBehavior
{
	[Serializable]
	public class GiftPack
	{
		public int giftLevel;

		public GiftType[] gifts;
	}

	public enum GiftType
	{
		HEALTH,
		WEAPONLVL1,
		WEAPONLVL2,
		WEAPONLVL3
	}

	private List<Flag> spawnedWeapons = new List<Flag>();

	public RandomFlagBehaviour randomFlag;

	public Transform[] slots;

	public MagicAsset healthPrefab;

	public MagicAsset weaponPrefab;

	private GiftPack currentGiftPack;

	private bool isSetup;

	public bool debug;

	public int overrideLevel;

	public bool instantSpawn;

	private void Awake()
	{
		int num = SingletonMagic<PermanentUpgradesManager>.singleton.GiftPackLevel;
		bool instant = false;
		// A positive overrideLevel replaces the stored level, and instantSpawn is honoured only in
		// that case; a stored level of 0 with no override spawns nothing.
		if (overrideLevel > 0)
		{
			num = overrideLevel;
			instant = instantSpawn;
		}
		if (num > 0)
		{
			SetCurrentGiftPack(num, instant);
		}
	}

	private void OnDisable()
	{
		// isSetup is true only after a matching pack was found, so nothing is unsubscribed when no
		// pack was set.
		if (isSetup)
		{
			DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= SpawnGifts;
		}
	}

	public void SetCurrentGiftPack(int currentLevel, bool instant = false)
	{
		List<GiftPack> giftPerElevatorLevel = SingletonMagic<PermanentUpgradesManager>.singleton.upgradeList.giftPerElevatorLevel;
		// The first pack whose giftLevel matches wins. If none matches, the error is logged,
		// isSetup stays false and SpawnGifts does nothing.
		foreach (GiftPack giftPack in giftPerElevatorLevel)
		{
			if (giftPack.giftLevel == currentLevel)
			{
				currentGiftPack = giftPack;
				isSetup = true;
				if (instant)
				{
					SpawnGifts();
				}
				else
				{
					DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += SpawnGifts;
				}
				return;
			}
		}
		MagicDebug.DebugLogError("Could not find gift pack of level " + currentLevel);
	}

	public void SpawnGifts()
	{
		if (!isSetup)
		{
			return;
		}
		// The gift's index is also its slot index, so slots needs at least as many entries as the
		// pack has gifts.
		for (int i = 0; i < currentGiftPack.gifts.Length; i++)
		{
			GiftType giftType = currentGiftPack.gifts[i];
			switch (giftType)
			{
			case GiftType.HEALTH:
				SpawnHealth(i);
				break;
			case GiftType.WEAPONLVL1:
			case GiftType.WEAPONLVL2:
			case GiftType.WEAPONLVL3:
				SpawnWeapon(i, currentGiftPack.gifts[i]);
				break;
			}
		}
	}

	public void SpawnHealth(int slotNbr)
	{
		PoolManager.InstantiateAtPos(healthPrefab, slots[slotNbr].position).Item1.GetComponentInChildren<BasicPickableBehavior>().OnPicked += Reset;
	}

	public void SpawnWeapon(int slotNbr, GiftType type)
	{
		// The weapon level is 1 unless the type is WEAPONLVL2 or WEAPONLVL3.
		int num = 1;
		switch (type)
		{
		case GiftType.WEAPONLVL2:
			num = 2;
			break;
		case GiftType.WEAPONLVL3:
			num = 3;
			break;
		}
		var (gameObject, _) = PoolManager.Instantiate(weaponPrefab);
		WeaponCollectibleBehavior componentInChildren = gameObject.GetComponentInChildren<WeaponCollectibleBehavior>();
		componentInChildren.OnPicked += Reset;
		Flag flag = null;
		// With no random flags, the weapon is given a null flag and nothing is recorded in
		// spawnedWeapons.
		if (randomFlag.RandomFlags.Count > 0)
		{
			flag = randomFlag.RandomFlags[0];
			int num2 = 0;
			while (spawnedWeapons.Contains(flag) && num2 < 10)
			{
				// Each retry reseeds from this object's instance ID plus the attempt count, so
				// with ID 500 the seeds are 500, 501, and so on. The same sequence is replayed on
				// every call, with at most 10 attempts.
				List<Flag> loot = randomFlag.GetLoot(new MDSRandom(seeded: true, GetInstanceID() + num2).GetSeededRandom());
				if (loot.Count > 0)
				{
					flag = loot[0];
				}
				num2++;
			}
			if (num2 > 10)
			{
				MagicDebug.DebugLogError("Could not find a different weapon than those already spawned");
			}
			spawnedWeapons.Add(flag);
		}
		PlayerMeleeFightComponent.WeaponInfo weaponInfo = new PlayerMeleeFightComponent.WeaponInfo();
		weaponInfo.level = num;
		weaponInfo.weaponFlag = flag;
		weaponInfo.spentCurrency = 0;
		PlayerMeleeFightComponent.WeaponInfo infoWeapon = weaponInfo;
		componentInChildren.SetWeaponToGiveInfo(infoWeapon);
		// The weapon is placed before activation so it appears directly in its slot.
		gameObject.transform.position = slots[slotNbr].position;
		gameObject.SetActive(value: true);
	}

	public void Reset(PickableObjectBehavior pickable)
	{
		// Picking any gift clears the stored level, so a later Awake skips spawning unless
		// overrideLevel is set.
		SingletonMagic<PermanentUpgradesManager>.singleton.GiftPackLevel = 0;
		spawnedWeapons.Clear();
	}

	protected override void LinkAllDependencies()
	{
		if (randomFlag == null)
		{
			randomFlag = controller.GetComponentInChildren<RandomFlagBehaviour>();
		}
	}
}
