/*
 * Adds one global data modifier while any controller registered as "Enemy" is within a set
 * distance of the status owner, and removes it once none are. Each update queries the controller
 * registry around the caller's position. A flag makes sure the modifier is added at most once and
 * removed only if it was added. When the status ends, the modifier is removed if it is still
 * applied.
 */
using Magic;
using Magic.Helpers;
using MDS.MagicVariable;
using UnityEngine;
using UnityEngine.Events;

public class AddModifierWhenEnemyIsCloseData : GenericStatusData
{
	public float activationDistance;
	public GlobalDataModifier modifier;

	public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
	{
		return new AddModifierWhenEnemyIsCloseStatusBehaviour(this, caller, manager, specificStartTime);
	}
}

public class AddModifierWhenEnemyIsCloseStatusBehaviour : GenericStatusBehavior
{
	/// <summary>
	/// True while this behaviour's single modifier copy is present in the global manager.
	/// </summary>
	private bool addedModifier;

	public AddModifierWhenEnemyIsCloseData MyStatuData
    {
        get { return base.MyStatuData as AddModifierWhenEnemyIsCloseData; }
        set { base.MyStatuData = value; }
    }

	public AddModifierWhenEnemyIsCloseStatusBehaviour(GenericStatusData data, MagicCustomController controller, StatusBehavior manager, float specificStartTime = 0)
		: base(data, controller, manager, specificStartTime)
	{
	}

	public override void OnStatuEnd()
	{
		base.OnStatuEnd();

		if(addedModifier)
		{
			SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(MyStatuData.modifier);
		}
	}


	public override void OnStatuUpdate()
	{
		base.OnStatuUpdate();

		// Only a transition changes the manager, so staying near an enemy across frames does not
		// add extra copies.
		if(HasEnemyInRadius())
		{
			if(!addedModifier)
			{
				SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(MyStatuData.modifier);
				addedModifier = true;
			}
		}
		else
		{
			if(addedModifier)
			{
				SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(MyStatuData.modifier);
				addedModifier = false;
			}
		}
	}

	private bool HasEnemyInRadius()
	{
		// Counts registry entries of type "Enemy" within activationDistance of the caller; any
		// count above zero counts as close.
		return SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeInRadius("Enemy", MyStatuData.activationDistance, CallerController.transform.position).Count > 0;
	}
}
