/*
 * Trigger volume that restores the player's default loadout when a collider tagged Player enters
 * or exits, as set by gpeBehaviour. It acts only when the first player is a
 * PlayerDeathApprenticeControllableController. It removes extra weapons, equips weaponFlag, zeroes
 * the resting ratio and unregisters statuses. It also drops non-permanent max-life modifiers and
 * heals permanent damage.
 */
using UnityEngine;

public class ResetWeaponsTrigger : MagicBehavior
{
	public Flag weaponFlag;
	public EBehaviour gpeBehaviour;
	public GameAction[] actionsWhenResetting;
	
	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (this.gpeBehaviour == EBehaviour.ENTER)
		{
			if (!collision.CompareTag("Player"))
			{
				return;
			}
			this.ResetAll();
		}
	}

	public void OnTriggerExit2D(Collider2D collision)
	{
		if (this.gpeBehaviour == EBehaviour.EXIT)
		{
			if (!collision.CompareTag("Player"))
			{
				return;
			}

			this.ResetAll();
		}
	}

	public void ResetAll()
	{
		if (PlayerSpawner.GetFirstPlayer())
		{
			var playerDeathAp = PlayerSpawner.GetFirstPlayer() as PlayerDeathApprenticeControllableController;
			if (playerDeathAp is not null)
			{
				// actionsWhenResetting run before the reset, and only if the loadout differs: an
				// additional weapon is held or the normal weapon flag is not weaponFlag.
				if (playerDeathAp.playerFight.CurrentAdditionalWeapon1 != null || playerDeathAp.playerFight.CurrentAdditionalWeapon2 != null || playerDeathAp.playerFight.CurrentNormalWeaponFlag != this.weaponFlag)
				{
					foreach (var gameAction in this.actionsWhenResetting)
					{
						gameAction.Action(playerDeathAp);
					}
				}
				this.ResetWeapons(playerDeathAp);
				this.ResetRest(playerDeathAp);
				this.ResetStatuses(playerDeathAp);
				this.ResetHealth(playerDeathAp);
			}
		}
	}

	public void ResetStatuses(PlayerDeathApprenticeControllableController daPlayer)
	{
		if (daPlayer)
		{
			StatusBehavior s = null;
			daPlayer.controller.TryGetSpecificBehavior(ref s);
			if (s != null)
			{
				s.UnregisterAll();
			}
		}
	}

	private void ResetWeapons(PlayerDeathApprenticeControllableController daPlayer)
	{
		// A running attack is stopped before weapons are removed and replaced.
		if (daPlayer.playerFight.IsInAtk)
		{
			daPlayer.playerFight.StopAllAttacks();
		}

		daPlayer.playerFight.RemoveWeapon(1);
		daPlayer.playerFight.RemoveWeapon(2);

		daPlayer.playerFight.ChangeWeapon(this.weaponFlag, 0, 0, applyUpgrade: true);

		daPlayer.controller.AddFlag(this.weaponFlag);
	}

	private void ResetRest(PlayerDeathApprenticeControllableController daPlayer)
	{
		var rest = daPlayer.controller.GetComponentInChildren<RestingWeaponBehavior>();
		if (rest)
		{
			rest.ForceSetRatio(0);
		}
	}

	private void ResetHealth(PlayerDeathApprenticeControllableController daPlayer)
	{
		// Iterates over a copy so RemoveModifier can change the manager's list while the loop
		// runs; only non-permanent modifiers touching max life are removed.
		var modifiersToRemove = new System.Collections.Generic.List<GlobalDataModifier>(SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers);
		foreach (var modifiers in modifiersToRemove)
		{
			if (modifiers.permanentModifier == false)
			{
				foreach (var toRestore in modifiers.modifiers)
				{
					if (toRestore.touchedVariable == "GenericHealthManagerData/Max Life")
					{
						SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(modifiers);
					}
				}
			}
		}
		var player = PlayerSpawner.GetFirstPlayer();
		if (player)
		{
			ClassicHealthManager healthManager = null;
			player.controller.TryGetSpecificBehavior(ref healthManager);
			if (healthManager)
			{
				// Heals by the current max life, read after the modifiers above are gone.
				healthManager.HealPermanentDamage(healthManager.CurrentMaxLife);
			}
		}
	}

	protected override void LinkAllDependencies()
	{
	}
	public enum EBehaviour
	{
		ENTER,
		EXIT
	}
}
