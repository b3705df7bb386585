/*
 * Applies a global data modifier once for each distinct weapon category among the first player's
 * two additional weapons. At start, it caches the player's melee fight component. Each update, it
 * counts the distinct categories (0, 1 or 2), and when the count changes it removes the copies
 * added earlier and adds one copy per category. At end, it removes as many copies as the last
 * recorded count.
 */
using Magic;
using UnityEngine;
using MDS.MagicVariable;
using UnityEngine.Events;

public class AddModifierDependingWeaponTypesStatusData : GenericStatusData
{
	public GlobalDataModifier modifier;

	public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
	{
		return new AddModifierDependingWeaponTypesStatusBehaviour(this, caller, manager, specificStartTime);
	}
}

public class AddModifierDependingWeaponTypesStatusBehaviour : GenericStatusBehavior
{
	private PlayerMeleeFightComponent playerFight;
	/// <summary>
	/// Number of modifier copies currently added; -1 until the first update, so ending before any
	/// update removes nothing.
	/// </summary>
	private int currentTypesAmount = -1;

	public AddModifierDependingWeaponTypesStatusData MyStatuData
    {
        get { return base.MyStatuData as AddModifierDependingWeaponTypesStatusData; }
        set { base.MyStatuData = value; }
    }

	public AddModifierDependingWeaponTypesStatusBehaviour(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
		: base(data, controller, manager, specificStartTime)
	{
	}

    public override void OnStatuStart()
    {
        base.OnStatuStart();

		if(!playerFight)
		{
			var player = PlayerSpawner.GetFirstPlayer();

			if(player)
			{
				playerFight = player.controller.GetComponentInChildren<PlayerMeleeFightComponent>();
			}
		}
    }

	public override void OnStatuUpdate()
	{
		base.OnStatuUpdate();

		int newTypesAmount = GetDifferentWeaponTypesAmount();

		// Rebuilds the copies instead of applying only the difference. For example, moving from 2
		// categories to 1 removes 2 copies and adds 1.
		if(currentTypesAmount != newTypesAmount)
		{
			if(currentTypesAmount > 0)
			{
				for(int i = 0; i < currentTypesAmount; i++)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(MyStatuData.modifier);
				}
			}

			if(newTypesAmount > 0)
			{
				for(int i = 0; i < newTypesAmount; i++)
				{
					SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(MyStatuData.modifier);
				}
			}
		}

		currentTypesAmount = newTypesAmount;
	}

	public override void OnStatuEnd()
	{
		base.OnStatuEnd();

		for(int i = 0; i < currentTypesAmount; i++)
		{
			SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(MyStatuData.modifier);
		}
	}

	/// <summary>
	/// Counts each occupied slot and then collapses the count to 1 when both slots hold weapons of
	/// the same category. A sword and an axe of different categories give 2, two weapons of one
	/// category give 1, and empty slots give 0.
	/// </summary>
	private int GetDifferentWeaponTypesAmount()
	{
		int total = 0;

		var first = playerFight.CurrentAdditional1WeaponFlag;
		var second = playerFight.CurrentAdditional2WeaponFlag;

		if(first)
		{
			total++;
		}

		if(second)
		{
			total++;
		}

		if(first && second && first.GetCategory == second.GetCategory)
		{
			total = 1;

		}

		return total;
	}
}
