/*
 * Instant effect that gives the player the weapon BeforeElevatorManager currently holds as gifted,
 * read when Apply runs. On start it equips that weapon at level 0, flags it on the controller,
 * sends an EquipWeaponGameRunEvent and records it as equipped. Otherwise it spawns a pooled weapon
 * collectible near the player and ejects it. The UI text comes from descriptionTerm, and the
 * sprite comes from the weapon's attack set when a player exists.
 */
using UnityEngine;
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Helpers;

public class GiveGiftWeaponInstantEffectData : InstantEffectData
{
	public MagicAsset weaponCollectiblePrefab;
	public Vector2 spawnOffset = Vector2.one;

    [I2Term] public string descriptionTerm;

    public Flag WeaponGift => SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentGiftedWeapon;

    public override void Apply( MagicCustomController playerController, bool onStart )
    {
        PlayerMeleeFightComponent fightComp = null;
        playerController.TryGetSpecificBehavior( out fightComp );

		PlayerMeleeFightComponent.WeaponInfo connectorInfo = new PlayerMeleeFightComponent.WeaponInfo
		{
			level = 0,
			spentCurrency = 0,
			weaponFlag = SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentGiftedWeapon,
		};

		if (onStart)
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

			// The x offset is multiplied by the sprite direction, so the pickup follows the
			// player's facing. For example, with offset (1, 1) and direction -1, it lands one unit
			// left of and one unit above the player.
			Vector2 spawnPos = (Vector2)playerController.Transform.position + new Vector2( uTurnHandler.GetSpriteDirection() * spawnOffset.x, spawnOffset.y );

			var boost = PoolManager.Instantiate(weaponCollectiblePrefab);
			var weaponCollectible = boost.Item1.GetComponentInChildren<WeaponCollectibleBehavior>();
			weaponCollectible.SetWeaponToGiveInfo( connectorInfo );
			// The position is set before SetActive(true), so the object first appears at its spawn
			// point.
			boost.Item1.transform.position = spawnPos;

			boost.Item1.SetActive(true);
			weaponCollectible.EjectOnTake();
		}
	}

    public override string GetUIText()
    {
        return LocalizationManager.GetTermTranslation(descriptionTerm);
    }

    public override Sprite GetUISprite()
    {
        // The icon is used only when a gifted weapon flag is set and a player has spawned;
        // otherwise the base uiSprite is returned.
        if ((bool)SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentGiftedWeapon && PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            return PlayerSpawner.GetFirstPlayer().fight.GetAttackSetGroup(SingletonNoEdit<BeforeElevatorManager>.singleton.CurrentGiftedWeapon)?.inGameDescription?.inGameIcon;
        }

        return base.GetUISprite();
    }
}
