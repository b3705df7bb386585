/*
 * Scores a run by how many of the first player's four weapon slots are at max level in the forge's
 * current upgrade list. Nothing is scored unless checkWeaponUpgrade is set. The chosen ECheck then
 * decides whether givenPoints is awarded, once at most: ALL needs every slot maxed, AT_LEAST_ONE
 * needs any one slot, and SPECIFIC_NUMBER compares specificNumberLimit with the count of maxed
 * slots. CreateInstance wraps data in a WeaponUpgradeCheckEndOfGameRunChallenge.
 */
using Magic.Gameplay.GameRun.Challenges;

public class WeaponUpgradeCheckEndOfGameRunChallengeData : EndCheckEndOfGameRunChallengeData
{
    public enum ECheck
    {
        AT_LEAST_ONE,
        SPECIFIC_NUMBER,
        ALL,
    }

    public bool checkWeaponUpgrade = false;
    public ECheck checkBehavior = ECheck.ALL;
    public int specificNumberLimit = 0;

    public int givenPoints = 0;

    public override EndOfGameRunChallenge CreateInstance( EndOfGameRunChallengeData data )
    {
        return new WeaponUpgradeCheckEndOfGameRunChallenge( data );
    }

    public override int GetPoints()
    {
        int points = 0;
        if ( checkWeaponUpgrade )
        {
            // Needs a spawned player whose controller has a PlayerMeleeFightComponent; only the
            // first player is examined.
            var playerSpawned = PlayerSpawner.GetFirstPlayer();
            PlayerMeleeFightComponent fightComponent = null;
            playerSpawned.controller.TryGetSpecificBehavior( out fightComponent );

            switch ( checkBehavior )
            {
                case ECheck.ALL:
                    // The && chain stops at the first slot that is not at max level, so later
                    // slots are not queried.
                    if ( SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAnimaWeapon ) &&
                        SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAdditionalWeapon1 ) &&
                        SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentNormalWeapon ) &&
                        SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAdditionalWeapon2 ) )
                    {
                        points += givenPoints;
                    }
                    break;
                case ECheck.AT_LEAST_ONE:
                    // The || chain stops at the first slot found at max level.
                    if ( SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAnimaWeapon ) ||
                        SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAdditionalWeapon1 ) ||
                        SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentNormalWeapon ) ||
                        SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAdditionalWeapon2 ) )
                    {
                        points += givenPoints;
                    }
                    break;
                case ECheck.SPECIFIC_NUMBER:
                    // Each maxed slot adds 1, so the count ranges from 0 to 4.
                    int totalCount = 0;
                    totalCount += SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAnimaWeapon ) ? 1 : 0;
                    totalCount += SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAdditionalWeapon1 ) ? 1 : 0;
                    totalCount += SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentNormalWeapon ) ? 1 : 0;
                    totalCount += SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.IsWeaponMaxLevel( fightComponent.CurrentAdditionalWeapon2 ) ? 1 : 0;
                    // Points are paid when the limit is at least the count. A limit of 2 pays for
                    // 0, 1 or 2 maxed slots but not for 3 or 4, and a limit of 4 always pays.
                    if ( specificNumberLimit >= totalCount )
                    {
                        points += givenPoints;
                    }
                    break;
            }
        }
        return points;
    }
}
