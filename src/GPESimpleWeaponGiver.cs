/*
 * Spawns a weapon pickup for an arena. InitWeaponInfo fills the shared weaponInfo with a flag, a
 * level and zero spent currency. InstantiateCollectibleObject then hands that info to a pooled
 * collectible placed at this object. SpawnWeaponCollectible calls them in that order, so the
 * collectible gets the weapon just chosen, and afterwards removes the temporary odds for that
 * flag.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class GPESimpleWeaponGiver : MagicBehavior
{
    public MagicAsset weaponCollectiblePrefab;

    public RandomFlagBehaviour randomFlag;

    private PlayerMeleeFightComponent.WeaponInfo weaponInfo = new PlayerMeleeFightComponent.WeaponInfo(); //Weapon info to give to player

    public GameObject SpawnWeaponCollectible(int arenaIndex)
    {
        InitWeaponInfo(arenaIndex);
        var go = InstantiateCollectibleObject();

        // Remove Temporary WeaponOdds 
        SingletonNoEdit<ContractorManager>.singleton.RemoveTemporaryWeaponOdds(weaponInfo.weaponFlag);

        return go;
    }

    protected void InitWeaponInfo(int arenaIndex)
    {
        // First we determine the weaponFlag.
        Flag forcedWeaponFromScenario = SingletonNoEdit<RunModelerManager>.singleton.GetForcedWeaponFromScenario(true);
        // A scenario-forced weapon wins. Otherwise the random flag behaviour is given the arena
        // index as its ID, rerun through Awake, and its first result is taken.
        if (forcedWeaponFromScenario == null)
        {
            randomFlag.ID = arenaIndex;
            randomFlag.Awake();
            weaponInfo.weaponFlag = randomFlag.RandomFlags[0];
        }
        else
        {
            weaponInfo.weaponFlag = forcedWeaponFromScenario;
        }

        weaponInfo.level = SingletonNoEdit<LootManager>.singleton.GetLevelOfDroppedWeapon(arenaIndex, controller);
        weaponInfo.spentCurrency = 0;

        SingletonNoEdit<RunModelerManager>.singleton.OnWeaponDropped(weaponInfo.weaponFlag);
    }

    protected GameObject InstantiateCollectibleObject()
    {
        // Item1 of the returned tuple is the spawned object; it is moved and activated only after
        // its weapon info has been set.
        var instanced = PoolManager.Instantiate(weaponCollectiblePrefab, null);

        instanced.Item1.GetComponentInChildren<WeaponCollectibleBehavior>().SetWeaponToGiveInfo(weaponInfo);
        instanced.Item1.transform.position = transform.position;

        instanced.Item1.SetActive(true);

        return instanced.Item1;
    }

    protected override void LinkAllDependencies()
    {
        if (randomFlag == null)
        {
            randomFlag = controller.GetComponentInChildren<RandomFlagBehaviour>();
        }
    }
}
