/*
 * Instant effect that gives the player a weapon, either a fixed flag or one drawn from a weighted
 * random list. Apply resolves the weapon once. It then either equips the weapon at once, sets its
 * flag, sends an EquipWeaponGameRunEvent and records it, or spawns a pooled collectible beside the
 * player and ejects it. GetUIText formats the translated description with the fixed weapon's
 * in-game description, or returns it unformatted for random lists.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Helpers;

public class GiveWeaponInstantEffectData : InstantEffectData
{
    [System.Serializable]
    public enum EType
    {
        STATIC,
        RANDOM_LIST
    }

    public EType type = EType.STATIC;

    public Flag weaponToGive;
	public RandomListContainer randomList = new();
    public Vector2 spawnOffset = Vector2.one;
    public MagicAsset weaponCollectiblePrefab;

    [I2Term] public string descriptionTerm;

    public Flag GetWeapon()
    {
        switch (type)
        {
            case EType.STATIC:
                return weaponToGive;
            case EType.RANDOM_LIST:
                List<ObjectAndWeight> spawnedAssets = new List<ObjectAndWeight>();
                // A new MDSRandom is built on each call, and only the first drawn entry is used,
                // cast to FlagAndWeight. An empty draw returns a null weapon.
                randomList.randomL.GetAssetToSpawn(new MDSRandom(true, 0).GetSeededRandom(), spawnedAssets, false);
                if (spawnedAssets.Count > 0)
                {
                    return (spawnedAssets[0] as FlagAndWeight).flag;
                }
                return null;
        }
        return null;
    }

    public override void Apply( MagicCustomController playerController, bool onStart )
    {
        PlayerMeleeFightComponent fightComp = null;
        playerController.TryGetSpecificBehavior( out fightComp );

        // GetWeapon runs only here, so one random draw serves whichever branch this Apply call
        // takes.
        PlayerMeleeFightComponent.WeaponInfo connectorInfo = new PlayerMeleeFightComponent.WeaponInfo
        {
            level = 0,
            spentCurrency = 0,
            weaponFlag = GetWeapon(),
        };

        if ( onStart )
        {
            fightComp.ChangeWeapon( connectorInfo );
			fightComp.controller.AddFlag(connectorInfo.weaponFlag);
			
			EquipWeaponGameRunEvent elevatorEvent = new EquipWeaponGameRunEvent(1, connectorInfo, null);
			DA_GameRunManager.singleton.SendGameRunEvent( elevatorEvent );

            DeathApPlayerData.Instance.AddEquippedWeapon(connectorInfo.weaponFlag, 0);
		}
		else
		{
			UturnHandler uTurnHandler = null;
			playerController.TryGetSpecificBehavior(out uTurnHandler);

			// The x offset is mirrored by the sprite direction. For example, spawnOffset (1, 1)
			// with direction -1 places the collectible at the player position plus (-1, 1).
			Vector2 spawnPos = (Vector2) playerController.Transform.position + new Vector2( uTurnHandler.GetSpriteDirection() * spawnOffset.x, spawnOffset.y );
			
			var boost = PoolManager.Instantiate(weaponCollectiblePrefab);
			var weaponCollectible = boost.Item1.GetComponentInChildren<WeaponCollectibleBehavior>();
			weaponCollectible.SetWeaponToGiveInfo( connectorInfo );
			boost.Item1.transform.position = spawnPos;

			boost.Item1.SetActive(true);
			weaponCollectible.EjectOnTake();
		}
	}

    public override string GetUIText()
    {
        string baseDesc = LocalizationManager.GetTermTranslation(descriptionTerm);

        switch ( type )
        {
            case EType.STATIC:
                PlayerMeleeFightComponent fightComp = null;
                PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out fightComp);
                FlagInGameDescription inGameDescription = fightComp.GetAttackSetGroup(weaponToGive).inGameDescription;
                // baseDesc acts as a format string: its {0} receives the FlagInGameDescription
                // object, rendered through its ToString.
                return string.Format(baseDesc, inGameDescription);
            case EType.RANDOM_LIST:
                return baseDesc;
        }

        return "NOT HANDLED";
    }
}
