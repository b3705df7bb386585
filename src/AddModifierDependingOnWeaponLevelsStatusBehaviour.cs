/*
 * Keeps a global data modifier applied once per weapon level on the first player's two additional
 * weapons, so the effect scales with their summed level. The data class holds the modifier and
 * builds the behaviour. At start, the behaviour finds and caches the player's melee fight
 * component. Each update, it recomputes the summed level and, when that total changes, removes
 * every copy it added and then adds the new count. At end, it removes whatever count it last
 * applied.
 */
using Magic;
using UnityEngine;

public class AddModifierDependingOnWeaponLevelsStatusData : GenericStatusData
{
	public GlobalDataModifier modifier;

	public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
	{
		return new AddModifierDependingOnWeaponLevelsStatusBehaviour(this, caller, manager, specificStartTime);
	}
}

public class AddModifierDependingOnWeaponLevelsStatusBehaviour : GenericStatusBehavior
{
	private PlayerMeleeFightComponent playerFight;
	/// <summary>
	/// Number of modifier copies this behaviour currently has in the global manager; -1 means
	/// nothing has been applied yet, and it makes the first update apply the modifier even when the
	/// total is 0.
	/// </summary>
	private int currentLevelAmount = -1;

	public AddModifierDependingOnWeaponLevelsStatusData MyStatuData
    {
        get { return base.MyStatuData as AddModifierDependingOnWeaponLevelsStatusData; }
        set { base.MyStatuData = value; }
    }

	public AddModifierDependingOnWeaponLevelsStatusBehaviour(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
		: base(data, controller, manager, specificStartTime)
	{
	}

    public override void OnStatuStart()
    {
        base.OnStatuStart();

		// The fight component is looked up only once and then reused by every later update.
		if(!playerFight)
		{
			var player = PlayerSpawner.GetFirstPlayer();

			if(player)
			{
				playerFight = player.controller.GetComponentInChildren<PlayerMeleeFightComponent>();
			}
		}
    }

	public override void OnStatuEnd()
	{
		base.OnStatuEnd();

		// With the initial -1 or with 0, this loop does not run, so ending before any update
		// removes nothing.
		for(int i = 0; i < currentLevelAmount; i++)
		{
			SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(MyStatuData.modifier);
		}
	}

	public override void OnStatuUpdate()
	{
		base.OnStatuUpdate();

		int newLevelAmount = GetTotalLevel();

		// Copies are rebuilt from scratch instead of adjusted by the difference. Going from 5 to 3
		// removes 5 copies and then adds 3.
		if(currentLevelAmount != newLevelAmount)
		{
			if(currentLevelAmount > 0)
			{
				for(int i = 0; i < currentLevelAmount; i++)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(MyStatuData.modifier);
				}
			}

			if(newLevelAmount > 0)
			{
				for(int i = 0; i < newLevelAmount; i++)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(MyStatuData.modifier);
				}
			}

			currentLevelAmount = newLevelAmount;
		}
	}

	/// <summary>
	/// Adds together the levels of both additional weapon slots and counts an empty slot as 0. With
	/// levels 2 and 3 the result is 5, and with only the first slot at level 4 it is 4.
	/// </summary>
	private int GetTotalLevel()
	{
		int total = 0;

		PlayerMeleeFightComponent.WeaponInfo additionnalWeapon1 = playerFight.CurrentAdditionalWeapon1;
		PlayerMeleeFightComponent.WeaponInfo additionnalWeapon2 = playerFight.CurrentAdditionalWeapon2;

		if (additionnalWeapon1 != null)
		{
			total += additionnalWeapon1.level;
		}

		if (additionnalWeapon2 != null)
		{
			total += additionnalWeapon2.level;
		}


		return total;
	}
}
