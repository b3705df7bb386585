/*
 * Registers debug console commands, as static methods tagged with CommandAttribute, that change a
 * running game: global flags, weapon levels and loadouts, curse-tree nodes, quests, saved progress
 * counters, dialogs, sound presets and level or world loads. One scene component stores itself in
 * the static instance during Awake. Commands reach its serialized references (player asset, weapon
 * collectible prefab, life and mana actions, fridge item list) through that instance, so a
 * CheatManager must have awoken before those commands run. Most commands find the player through
 * PlayerSpawner.GetFirstPlayer and act on singleton managers. Level and world loads share one
 * order: fade out, unload everything, then set run state and load inside the nested callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic;
using CUDLR;
using Magic.Gameplay.GameRunEvents;
using Magic.UI;
using Magic.Generator;
using Rewired;
using Magic.Helpers;

public class CheatManager : MonoBehaviour
{
    /// <summary>
    /// Read by MovePlayerToMouse, which zeroes its z before moving the player there.
    /// </summary>
    public static Vector2 mousePositionEditor;

    /// <summary>
    /// Set in Awake. The static commands read playerReference, weaponCollectiblePrefab, the actions
    /// and allItemFridgeRL through this reference.
    /// </summary>
    public static CheatManager instance;

    public GameObject cheatConsoleServer;
    GameObject serverInstance;
    /// <summary>
    /// Its Guid identifies the player: it is compared with spawner entries after a debug scene
    /// load, and ForceSpawnPlayer loads and pools it.
    /// </summary>
    public MagicAsset playerReference;
    /// <summary>
    /// Pooled prefab used by SpawnWeapon; when it is null, SpawnWeapon logs an error and spawns
    /// nothing.
    /// </summary>
    public MagicAsset weaponCollectiblePrefab;
    /// <summary>
    /// Null when the loaded asset is not a GameObject, which MovePlayerToMouse checks before
    /// instantiating it.
    /// </summary>
    public GameObject PlayerPrefab => playerReference.Asset as GameObject;

    /// <summary>
    /// Rewired action id chosen from the RewiredActions list through ActionIdProperty.
    /// </summary>
    [ActionIdProperty(typeof(RewiredActions))]
    public int toggleInput1;
    /// <summary>
    /// Run on the first player by AddLevelPack, which picks between this and addManaAction with
    /// equal odds.
    /// </summary>
    public GameAction addLifeAction;
    public GameAction addManaAction;

    [ActionIdProperty(typeof(RewiredActions))]
    public int toggleInput2;

    /// <summary>
    /// Asset list that GiveFood searches for an item with the requested name.
    /// </summary>
    public RandomList allItemFridgeRL;

    void Awake()
    {
        // The last CheatManager to awaken replaces any earlier one as the shared instance.
        instance = this;
    }

    void Start()
    {
        // Rewired player 0; ForceSpawnPlayer fetches it again after its load finishes.
        player = ReInput.players.GetPlayer(0);
    }

    public bool instantiateCheatConsoleAtStart = true;
    /// <summary>
    /// Spawns a player after a debug scene load unless the scene already provides one. Only the
    /// first scene in the list is checked. Its name is lower-cased before the comparison, so
    /// "Splash" or "TOOL" also match the excluded names.
    /// </summary>
    void DebugCommands_OnDebugSceneLoaded(List<UnityEngine.SceneManagement.Scene> scenes, List<LevelDescriptor> levels)
    {
        if (scenes == null || scenes.Count == 0)
            return;
        else
        {
            
            UnityEngine.SceneManagement.Scene scene = scenes[0];

            string sceneName = scene.name.ToLower();

            if (sceneName == "splash" || sceneName == "tool") //We don't want to do anything on that scene.
                return;

            // A scene counts as having a player when any DAPlayerSpawner lists an asset with the
            // same Guid as playerReference; the first such match returns before ForceSpawnPlayer.
            DAPlayerSpawner[] spawners = GameObject.FindObjectsOfType<DAPlayerSpawner>();

            foreach (DAPlayerSpawner spawner in spawners)
            {
                foreach (MagicAsset spawningObject in spawner.ToSpawn)
                {
                    if (instance.playerReference.Guid == spawningObject.Guid)
                    {
                        Debug.Log("Scene already has a Player spawner.");
                        return; //we do not force spawn a player.
                    }
                        
                }
            }
            ForceSpawnPlayer();

        }
    }

    /// <summary>
    /// Loads the player asset by Guid and does the rest in the LoadSingle callback. With godMode
    /// true it pools an instance and moves its state machine to the GodMode state. With godMode
    /// false nothing is instantiated; only the cached Rewired player is fetched again.
    /// </summary>
    public static void ForceSpawnPlayer(bool godMode = true)
    {
        ResourceLoader.singleton.LoadSingle(new MagicAsset(instance.playerReference.Guid), false, () =>
        {
            if (godMode)
            {
                // Item1 of the PoolManager result is the spawned GameObject; the state machine is
                // searched in its children.
                PoolManager.Instantiate(instance.playerReference, null).Item1.GetComponentInChildren<Magic.StateMachine.StateMachine>().TransitionTo("GodMode");
            }

            instance.player = ReInput.players.GetPlayer(0);
        });

    }


    /// <summary>
    /// Creates the console server from the cheatConsoleServer prefab and marks it DontDestroyOnLoad
    /// so it is kept across scene loads.
    /// </summary>
    void InstantiateServer()
    {
        serverInstance = GameObject.Instantiate(cheatConsoleServer);
        GameObject.DontDestroyOnLoad(serverInstance);
    }

    void Update()
    {
    }

    Player player;
    /// <summary>
    /// Teleports a player to mousePositionEditor, only in play mode. With no Player-tagged object,
    /// one is instantiated from PlayerPrefab if that asset is a GameObject. The controller comes
    /// from the first object whose children hold a UserControllableSimple.
    /// </summary>
    static void MovePlayerToMouse()
    {
        if (Application.isPlaying)
        {
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Player");

            if (gameObjects.Length == 0 && instance.PlayerPrefab != null)
            {
                gameObjects = new GameObject[] { GameObject.Instantiate(instance.PlayerPrefab) };
            }


            // Objects without a UserControllableSimple are dropped by the Where, and element 0 of
            // the rest supplies the controller.
            MagicCustomController core = 
            gameObjects.Select((go) => go.transform.GetComponentInChildren<UserControllableSimple>())
            .Where((contr) => contr).ToList()

            .ToList()[0].controller;

            if (core)
            {
                Vector3 newPos = mousePositionEditor;
                // z is forced to 0, so only the x and y of the mouse position are used.
                newPos.z = 0;
                core.Transform.position = newPos;
            }
        }
    }


    /// <summary>
    /// Each argument is a Resources path. Flags that fail to load are logged and skipped, and those
    /// that load are handed to the global handler in one AddFlags call, so no arguments passes an
    /// empty list.
    /// </summary>
    [CommandAttribute("AddFlag", "Add a flag to globalflagList", true)]
    public static void AddFlag(string[] args)
    {
        List<Flag> convert = new List<Flag>();
        for (int i = 0; i < args.Length; i++)
        {
            Flag flag = Resources.Load<Flag>(args[i]);
            if (flag) { convert.Add(flag); Console.Log("flag found", true); }
            else Console.Log("Cannot load flag", true);
        }
        SingletonMagic<GlobalFlagsHandler>.singleton.AddFlags(convert);
    }
    [CommandAttribute("RemoveFlag", "Remove a flag to globalflagList", true)]
    public static void RemoveFlag(string[] args)
    {
        // Keeps the global flags whose asset name equals one of the arguments; argument names with
        // no matching flag are ignored.
        var flagsToRemove = SingletonMagic<GlobalFlagsHandler>.singleton.globalFlags.Where(f => args.Contains(f.name)).ToList();
        Console.Log("Try to remove : " + flagsToRemove, true);
        SingletonMagic<GlobalFlagsHandler>.singleton.RemoveFlags(flagsToRemove);
    }

    /// <summary>
    /// Grants a bundle: two or three random curses, one life or mana action, and one random weapon
    /// upgrade. args is not read.
    /// </summary>
    [CommandAttribute("AddLevelPack", "Add a pack of upgrade (Curse, Mana/life, weaponUpgrade)", true)]
    public static void AddLevelPack(string[] args)
    {
        AddRandomCurses(2, 3);
        // Integer Random.Range excludes its upper bound, so Range(1, 2) returns 1 and the loop
        // below runs once.
        int random = UnityEngine.Random.Range(1, 2);
        for (int i = 0; i < random; i++)
        {
            // Random.value lies in [0, 1], so mana and life each come up about half the time.
            if (UnityEngine.Random.value < 0.5f)
            {
                instance.addManaAction.Action(PlayerSpawner.GetFirstPlayer());
            }
            else
            {
                instance.addLifeAction.Action(PlayerSpawner.GetFirstPlayer());
            }
        }
        UpgradeRandomWeapon();
    }

    [CommandAttribute("UpgradeRandomWeapon", "Upgrade random weapon", true)]
    public static void UpgradeRandomWeapon()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return;

        PlayerMeleeFightComponent melee = player.fight as PlayerMeleeFightComponent;
        List<PlayerMeleeFightComponent.WeaponInfo> updatableWeapon = new List<PlayerMeleeFightComponent.WeaponInfo>();

        if (melee.CurrentNormalWeapon != null)
        {
            updatableWeapon.Add(melee.CurrentNormalWeapon);
        }
        if (melee.CurrentAdditionalWeapon1 != null)
        {
            updatableWeapon.Add(melee.CurrentAdditionalWeapon1);
        }
        if (melee.CurrentAdditionalWeapon2 != null)
        {
            updatableWeapon.Add(melee.CurrentAdditionalWeapon2);
        }

        // Example: with three slots set, one random removal leaves two and a second leaves one.
        while(updatableWeapon.Count > 1)
        {
            updatableWeapon.RemoveAt(UnityEngine.Random.Range(0, updatableWeapon.Count));
        }

        UpgradeWeapons(updatableWeapon);
    }

    /// <summary>
    /// Raises every listed weapon by one level, skipping those already at their top level, and
    /// removes the maxed ones from the caller's list in place. A weapon counts as maxed when level
    /// + 1 reaches the length of its upgrade table: with three upgrades, level 2 is removed and
    /// level 1 stays.
    /// </summary>
    public static void UpgradeWeapons(List<PlayerMeleeFightComponent.WeaponInfo> updatableWeapon)
    {
        for (int i = 0; i < updatableWeapon.Count; i++)
        {
            var info = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(updatableWeapon[i].weaponFlag);
            if (updatableWeapon[i].level + 1 >= info.upgrades.Length)
            {
                updatableWeapon.RemoveAt(i);
                // Steps back so the element that moved into index i is also checked.
                i--;
            }
        }

        for (int i = 0; i < updatableWeapon.Count; i++)
        {
            var info = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(updatableWeapon[i].weaponFlag);
            // UpgradeWeapon receives the old and new levels before the stored level is
            // incremented; each upgraded weapon also has spentCurrency reset to 0.
            info.UpgradeWeapon(updatableWeapon[i].level, updatableWeapon[i].level + 1);
            updatableWeapon[i].spentCurrency = 0;
            updatableWeapon[i].level++;
        }
    }

    [CommandAttribute("UpgradeScythe", "Upgrade scythe", true)]
    public static void UpgradeScythe()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return;

        PlayerMeleeFightComponent fight = player.fight as PlayerMeleeFightComponent;

        if (fight.CurrentNormalWeapon != null)
        {
            // A one-element list is built so this path reuses the shared max-level filter.
            UpgradeWeapons(new List<PlayerMeleeFightComponent.WeaponInfo>() { fight.CurrentNormalWeapon });
        }
    }

    [CommandAttribute("UpgradeYWeapon", "Upgrade Y Weapon", true)]
    public static void UpgradeYWeapon()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return;

        PlayerMeleeFightComponent fight = player.fight as PlayerMeleeFightComponent;
        if (fight.CurrentAdditionalWeapon1 != null)
        {
            UpgradeWeapons(new List<PlayerMeleeFightComponent.WeaponInfo>() { fight.CurrentAdditionalWeapon1 });
        }
    }

    [CommandAttribute("UpgradeBWeapon", "Upgrade B Weapon", true)]
    public static void UpgradeBWeapon()
    {
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        if (player == null)
            return;

        PlayerMeleeFightComponent fight = player.fight as PlayerMeleeFightComponent;
        if (fight.CurrentAdditionalWeapon2 != null)
        {
            UpgradeWeapons(new List<PlayerMeleeFightComponent.WeaponInfo>() { fight.CurrentAdditionalWeapon2 });
        }
    }

    [CommandAttribute("ReinitPlayer", "Reinit curses, weapons, money...", true)]
    public static void ReinitPlayer()
    {
        PlayerData.instance.ResetPlayerData(0);
    }

    /// <summary>
    /// The null-conditional call does nothing when the PauseMenu module is missing or is not a
    /// PauseMenu.
    /// </summary>
    [CommandAttribute("OpenForgeMenu", "Open Forge Menu", true)]
    public static void OpenForgeMenu()
    {
        ((SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu")) as PauseMenu)?.OpenForgeMenu(ForgeUI.PanelType.Upgrade, null, true);
    }
    #region PERSISTANT_SAVES

    /// <summary>
    /// This and the next three commands each set one boolean on PersistentGameData.instance.allData
    /// to true.
    /// </summary>
    [CommandAttribute("BeatWarBoss", "Consider that you have already beatten the war boss", true)]
    public static void BeatWarBoss()
    {
        PersistentGameData.instance.allData.hasBeattenWarBoss = true;
    }

    [CommandAttribute("BeatTimeBoss", "Consider that you have already beatten the time boss", true)]
    public static void BeatTimeBoss()
    {
        PersistentGameData.instance.allData.hasBeattenTimeBoss = true;
    }

    [CommandAttribute("SeenNormalEnding", "Consider that you have already seen the normal ending", true)]
    public static void SeenNomalEnding()
    {
        PersistentGameData.instance.allData.hasSeenNormalEnding = true;
    }

    [CommandAttribute("SeenSpecialEnding", "Consider that you have already seen the special ending", true)]
    public static void SeenSpecialEnding()
    {
        PersistentGameData.instance.allData.hasSeenSpecialEnding = true;
    }

    [CommandAttribute("ResetAchievements", "Resets achievements", true)]
    public static void ResetAchievements()
    {
        SingletonNoEdit<DA_AchievementManagerHelper>.singleton.ResetAllAchievements();
    }

    /// <summary>
    /// Marks a numbered series of dialogs as read. Each id is the prefix followed by a number from
    /// 1 to 37, with an extra zero before single digits: i = 5 gives prefix + "05", and i = 12
    /// gives prefix + "12". Each id is looked up among the DialogManager's current dialogs, and ids
    /// with no current dialog are skipped.
    /// </summary>
    [CommandAttribute("ReadAllPumpDialog", "Read all the random pumpquinn dialogs", true)]
    public static void ReadAllPumpRandomDialogs()
    {
        List<string> idDialogRandoms = new List<string>();
        string str = "SD_PumpQuinn_0";
        for (int i = 1; i < 38; i++)
        {
            if (i < 10)
            {
                idDialogRandoms.Add(str + "0" + i.ToString());
            }
            else
            {
                idDialogRandoms.Add(str + i.ToString());
            }
        }
        foreach (string id in idDialogRandoms)
        {
            foreach (SelectableDialogInstance dialog in SingletonNoEdit<DialogManager>.singleton.CurrentDialogs)
            {
                if (dialog.Data.name == id)
                {
                    // The match is marked read on the dialog instance and then reported to the
                    // manager with its data.
                    dialog.OnDialogRead();
                    SingletonNoEdit<DialogManager>.singleton.OnDialogRead(dialog.Data);
                    // Stops at the first current dialog with this id.
                    break;
                }
            }
        }
    }

    [CommandAttribute("SetSoulCounterTo", "Sets the soul counter to the value (0 to 999 999 999)", true)]
    public static void SetSoulCounter(string[] args)
    {
        if (args.Length == 0)
            return;

        int number = -1;
        if (int.TryParse(args[0], out number))
        {
            if (number >= 0 && number < 1000000000)
            {
                SingletonNoEdit<SoulCounterManager>.singleton.SetNumber(number);
            }
        }
    }
    #endregion

    #region Weapons

    /// <summary>
    /// Collects the first player's attack-set flags that are UniqueFlags in the SpecialAttack or
    /// ManaAttack category. Returns an empty list when the first player is not a
    /// PlayerDeathApprenticeControllableController.
    /// </summary>
    static List<Flag> GetAllWeapons()
    {

        List<Flag> allWeapons = new List<Flag>();
        if (PlayerSpawner.GetFirstPlayer() is PlayerDeathApprenticeControllableController deathAp)
        {
            for (int i = 0; i < deathAp.playerFight.allAttackSetGroups.allData.flagToDataCouples.Length; i++)
            {
                if (deathAp.playerFight.allAttackSetGroups.allData.flagToDataCouples[i].flag is UniqueFlag uniFlag)
                {
                    if (uniFlag.GetCategory == "SpecialAttack" || uniFlag.GetCategory == "ManaAttack")
                        allWeapons.Add(deathAp.playerFight.allAttackSetGroups.allData.flagToDataCouples[i].flag);
                }
            }
        }

        return allWeapons;
    }

    [CommandAttribute("AddWeaponToPlayer", "Add a flag to globalflagList", true)]
    public static void AddWeaponToPlayer(string[] args)
    {
        Flag flag = SingletonSerializedScriptableObject<FlagToPooledList>.Instance.GetFlag(args[0]);
        if (PlayerSpawner.GetFirstPlayer())
        {
            if (PlayerSpawner.GetFirstPlayer() is PlayerDeathApprenticeControllableController deathAp)
            {
                deathAp.playerFight.ChangeWeapon(flag, 0, 0, true, -1, false, false);
                deathAp.controller.AddFlag(flag);
                EquipWeaponGameRunEvent equipEvent = new EquipWeaponGameRunEvent(1, deathAp.playerFight.GetWeaponInfo(flag));
                DA_GameRunManager.singleton.SendGameRunEvent(equipEvent);

                return;
            }
        }
        Console.Log("Cannot find player", true);
    }

    [CommandAttribute("GiveRandomWeapons", "Give random additional wepaons", true)]
    public static void GiveRandomWeapons(string[] args)
    {
        if (PlayerSpawner.GetFirstPlayer() is PlayerDeathApprenticeControllableController deathAp)
        {
            var allWeapons = GetAllWeapons();
            if (deathAp.playerFight.CurrentAdditionalWeapon1 == null)
            {
                int selectedWeapon = UnityEngine.Random.Range(0, allWeapons.Count);
                Flag weapon = allWeapons[selectedWeapon];
                // The chosen entry is removed from the pool before the second slot is filled, so
                // the same list entry is not picked twice.
                allWeapons.RemoveAt(selectedWeapon);

                deathAp.playerFight.ChangeWeapon(weapon, 0, 0); 
                deathAp.controller.AddFlag(weapon);
                EquipWeaponGameRunEvent equipEvent = new EquipWeaponGameRunEvent(1, deathAp.playerFight.GetWeaponInfo(weapon));
                DA_GameRunManager.singleton.SendGameRunEvent(equipEvent);
            }

            if (deathAp.playerFight.CurrentAdditionalWeapon2 == null)
            {
                int selectedWeapon = UnityEngine.Random.Range(0, allWeapons.Count);
                Flag weapon = allWeapons[selectedWeapon];
                allWeapons.RemoveAt(selectedWeapon);

                deathAp.playerFight.ChangeWeapon(weapon, 0, 0);
                deathAp.controller.AddFlag(weapon);
                EquipWeaponGameRunEvent equipEvent = new EquipWeaponGameRunEvent(1, deathAp.playerFight.GetWeaponInfo(weapon));
                DA_GameRunManager.singleton.SendGameRunEvent(equipEvent);
            }
        }
    }

    [CommandAttribute("SpawnWeapon", "Spawn weapon", true)]
    public static void SpawnWeapon(string[] args)
    {
        Flag flag = SingletonSerializedScriptableObject<FlagToPooledList>.Instance.GetFlag(args[0]);
        if (PlayerSpawner.GetFirstPlayer() is PlayerDeathApprenticeControllableController deathAp)
        {
            SpawnWeapon(deathAp, flag);
            return;
        }

        Console.Log("Cannot find player", true);
    }

    [CommandAttribute("SpawnRandomWeapon", "Spawn random additional wepaon", true)]
    public static void SpawnRandomWeapon(string[] args)
    {
        if (PlayerSpawner.GetFirstPlayer())
        {
            if (PlayerSpawner.GetFirstPlayer() is PlayerDeathApprenticeControllableController deathAp)
            {
                List<Flag> allWeapons = GetAllWeapons();
                SpawnWeapon(deathAp, allWeapons[UnityEngine.Random.Range(0, allWeapons.Count)]);
            }
        }
    }

    /// <summary>
    /// Takes a pooled weapon collectible and gives it a new WeaponInfo with only the flag set, so
    /// its other fields keep their defaults. It then moves the collectible to the player and
    /// activates it last, after configuration.
    /// </summary>
    static void SpawnWeapon(PlayerDeathApprenticeControllableController daPlayer, Flag flag)
    {
        if (instance.weaponCollectiblePrefab == null)
        {
            MagicDebug.DebugLogError("No weapon collectible GPE in cheat manager.", instance);
            return;
        }

        var spawned = PoolManager.Instantiate(instance.weaponCollectiblePrefab);
        WeaponCollectibleBehavior go  = spawned.Item1.GetComponentInChildren<WeaponCollectibleBehavior>();
        PlayerMeleeFightComponent.WeaponInfo info = new PlayerMeleeFightComponent.WeaponInfo();
        info.weaponFlag = flag;
        go.SetWeaponToGiveInfo(info);
        spawned.Item1.transform.position = daPlayer.controller.transform.position;
        spawned.Item1.SetActive(true);
    }
    #endregion

    #region Curses


    [CommandAttribute("RegenerateCurseTree", "Regenerate & reset curse tree", true)]
    public static void RegenerateCurseTree()
    {
        if (SingletonMagic<CursesManager>.singleton != null)
        {
            SingletonMagic<CursesManager>.singleton.GenerateTrees();
        }
    }

    [CommandAttribute("ApplyCurseItem", "Apply one curse selected item", true)]
    public static void ApplyCurseItem(string[] args)
    {
        if (SingletonMagic<CursesManager>.singleton == null)
        {
            return;
        }

        if (!TryParseCurseArguments(args, out CursesList.CurseDescriptor curse, out int curseBranchIndex))
        {
            return;
        }
        EmulateCurseUnlock(curse, curseBranchIndex);
    }

    /// <summary>
    /// Places the curse on a tree node and unlocks it. A branch index of 0 or more fills the first
    /// unlockable node of that branch as a bonus. A negative index fills the first unlocked node
    /// that has no danger yet, as a danger. When no node fits, the effect is applied directly and
    /// only the tree menu is refreshed.
    /// </summary>
    public static void EmulateCurseUnlock(CursesList.CurseDescriptor curse, int curseBranchIndex)
    {
        CursesManager.CurseTreeNode node = AssignCurseToFirstAvailableCurseNode(curse, curseBranchIndex);
        if (node != null)
        {
            // The curse type follows the same sign test on the branch index that
            // AssignCurseToFirstAvailableCurseNode used to choose the slot.
            UnlockCurseWithNode(node, curseBranchIndex >= 0 ? CursesManager.CurseTreeNode.CurseType.Bonus : CursesManager.CurseTreeNode.CurseType.Danger);
        }
        else
        {
            UnlockCurse(curse);
            Debug.LogError("Cheat - Curse - No available Curse Node, curse won't show in Curse Tree but will still be applied.");
        }


        // The UnlockCurseGameRunEvent is sent whether or not a node was found.
        UnlockCurseGameRunEvent gameEvent = new UnlockCurseGameRunEvent(1, curse, true);
        DA_GameRunManager.singleton.SendGameRunEvent(gameEvent);
    }

    /// <summary>
    /// Writes the curse descriptor and its CurseDescriptorIndex into the node's bonus or danger
    /// slot and returns that node. Returns null with the tree unchanged when no node is free.
    /// </summary>
    static CursesManager.CurseTreeNode AssignCurseToFirstAvailableCurseNode(CursesList.CurseDescriptor curse, int curseBranchIndex)
    {
        CursesManager.CurseTreeNode usedNode;

        if (curseBranchIndex >= 0)
        {
            usedNode = GetBranchFirstAvailableCurseNode(curseBranchIndex);
            if (usedNode != null)
            {
                usedNode.bonusDescriptor = curse;
                usedNode.bonusDescriptorID = curse.CurseDescriptorIndex;
            }
        }
        else
        {
            usedNode = GetFirstAvailableMalus();
            if (usedNode != null)
            {
                usedNode.dangerDescriptor = curse;
                usedNode.dangerDescriptorID = curse.CurseDescriptorIndex;
            }
        }
        return usedNode;
    }

    /// <summary>
    /// Returns the first node from GetUnlockableCurses whose branchIndex equals the requested one,
    /// or null. This helper reads singletonNoGet, while the other curse helpers read singleton.
    /// </summary>
    static CursesManager.CurseTreeNode GetBranchFirstAvailableCurseNode(int curseBranchIndex)
    {
        CursesManager.CurseTreeNode node = null;
        List<CursesManager.CurseTreeNode> allNodes = SingletonMagic<CursesManager>.singletonNoGet.GetUnlockableCurses();

        foreach (var currNode in allNodes)
        {
            if (currNode.branchIndex == curseBranchIndex)
            {
                node = currNode;
                break;
            }
        }

        return node;
    }

    /// <summary>
    /// Scans the tree lists in order and returns the first node that is unlocked and has no danger
    /// descriptor yet, or null when there is none.
    /// </summary>
    static CursesManager.CurseTreeNode GetFirstAvailableMalus()
    {
        CursesManager.CurseTreeNode node = null;
        foreach (List<CursesManager.CurseTreeNode> curseTreeNode in SingletonMagic<CursesManager>.singleton.CurseTreeNodes)
        {
            foreach (CursesManager.CurseTreeNode currNode in curseTreeNode)
            {
                if (currNode.dangerDescriptor == null && currNode.isUnlock == true)
                {
                    return currNode;
                }
            }
        }
        return node;
    }

    /// <summary>
    /// Gives up with an error when the pause menu has no CursesTreeUI tab. Otherwise BuildTree runs
    /// before UnlockCardCurse, so the card is unlocked on a freshly built tree.
    /// </summary>
    static void UnlockCurseWithNode(CursesManager.CurseTreeNode curseNode, CursesManager.CurseTreeNode.CurseType curseType)
    {
        var curseTreeManager = GetCurseTreeMenu();
        if (curseTreeManager == null)
        {
            Debug.LogError("Cheat - Curse - Can't get CurseTreeUI Menu.");
            return;
        }

        curseTreeManager.BuildTree();
        if (curseNode != null)
            curseTreeManager.UnlockCardCurse(curseNode, curseType);
    }

    /// <summary>
    /// Fallback for curses that found no tree node: applies the effect, then refreshes the menu. If
    /// the menu cannot be found, the effect is not applied either.
    /// </summary>
    static void UnlockCurse(CursesList.CurseDescriptor curse)
    {
        var curseTreeManager = GetCurseTreeMenu();
        if (curseTreeManager == null)
        {
            Debug.LogError("Cheat - Curse - Can't get CurseTreeUI Menu.");
            return;
        }

        curse.ApplyEffect();
        curseTreeManager.UpdateCurseTreeMenu();
    }

    [CommandAttribute("UnlockAllCurses", "Unlocks all curses in the encyclopedia", true)]
    public static void UnlockAllCursesEncyclopedia()
    {
        foreach (CursesList.CurseDescriptor curse in SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetAllCurses())
        {
            SingletonNoEdit<UnlockedItemManager>.singleton.AddUnlockedCurse(curse.CurseDescriptorIndex);
        }
    }

    /// <summary>
    /// Verify argument for applying curse
    /// </summary>
    /// <param name="args"></param>
    /// <param name="curse"></param>
    /// <param name="curseBranchIndex"></param>
    /// <returns>True if everything is ok</returns>
    static bool TryParseCurseArguments(string[] args, out CursesList.CurseDescriptor curse, out int curseBranchIndex)
    {
        // The out values start at default and int.MinValue so every early return leaves them set.
        curse = default;
        curseBranchIndex = int.MinValue;

        if (args.Length != 2)
        {
            Debug.LogError("Cheat - Curse - Invalid argument, need CurseID and CurseBrancheIndex.");
            return false;
        }

        curse = SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.GetDescriptor(args[0]);

        if (curse == null)
        {
            Debug.LogError("Cheat - Curse - Coudln't find curse " + args[0]);
            return false;
        }

        if (int.TryParse(args[1], out curseBranchIndex))
        {
            // Only the upper bound is checked, so a negative index passes and selects the danger
            // path in EmulateCurseUnlock. Example: with 3 branches, 3 fails while 2 and -1 pass.
            if (curseBranchIndex >= SingletonScriptableObject<CursesSettings>.Instance.currentCursesList.branchesCurses.Count)
            {
                Debug.LogError("Cheat - Curse - Couldn't apply curse " + args[0] + " : Curse branch index out of range " + args[1] + ".");
                return false;
            }
        }
        else
        {
            Debug.LogError("Cheat - Curse - Couldn't apply curse " + args[0] + " : Invalid curse branch index " + args[1] + ".");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first pause-menu tab module that is a CursesTreeUI. The error is logged only
    /// when the pause menu itself is missing; a menu without such a tab returns null silently.
    /// </summary>
    static CursesTreeUI GetCurseTreeMenu()
    {
        if (!(SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") is PauseMenu pauseMenu))
        {
            Debug.LogError("CheatManager - Curse - Can't find PauseMenu.");
            return null;
        }

        foreach (var tab in pauseMenu.tabList)
        {
            if (tab.tabModule is CursesTreeUI curseTreeManager)
            {
                return curseTreeManager;
            }
        }

        return null;
    }


    [CommandAttribute("ObtainCurse", "Add a new Curse", true)]
    public static void ObtainCurse()
    {
        PauseMenu pauseMenu = (SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu);
        SingletonMagic<CursesManager>.singleton.ShouldDrawNewCurses = true;
        
        if (pauseMenu == null)
            return;

        pauseMenu.OpenCurseMenu(UnityEngine.Random.Range(0, int.MaxValue), null, true);

    }

    [CommandAttribute("AddCurseReroll", "Add a curse Reroll", true)]
    public static void AddCurseReroll(string[] args)
    {
        int nb = 1;
        if(args.Length != 0)
        {
            nb = int.Parse(args[0]);
        }
        PlayerData.instance?.IncrementCollectibleCount(0, 4, nb);
    }
    [CommandAttribute("AddCurseRemover", "Add a curse remover", true)]
    public static void AddCurseRemover(string[] args)
    {
        int nb = 1;
        if (args.Length != 0)
        {
            nb = int.Parse(args[0]);
        }
        PlayerData.instance?.IncrementCollectibleCount(0, 3, nb);
    }

    [CommandAttribute("AddRandomCurses", "Add a random numbers of curses to curse tree", true)]
    public static void AddRandomCurses(string[] args)
    {
        int min = 1;
        int max = min;
        if(args.Length != 0)
        {
            min = int.Parse(args[0]);
            if(args.Length >= 2)
            {
                max = int.Parse(args[1]);
            }
        }
        AddRandomCurses(min, max);
    }

    /// <summary>
    /// Unlocks nb random curse nodes, with nb drawn inclusively from min to max: min 2 and max 3
    /// call Range(2, 4) and give 2 or 3. The curse manager gets a fresh random seed first. Each
    /// round lets the manager assign curses to the unlockable nodes, unlocks one of them at random
    /// and applies its bonus. If that node has danger nodes, one random danger descriptor is copied
    /// onto it and the danger's effect is applied.
    /// </summary>
    public static void AddRandomCurses(int min, int max)
    {
        int nb = min;

        if(min != max)
        {
            nb = UnityEngine.Random.Range(min, max + 1);
        }

        SingletonMagic<CursesManager>.singleton.SetRandomSeed(UnityEngine.Random.Range(0, int.MaxValue));

        for (int i = 0; i < nb; i++)
        {
            List<CursesManager.CurseTreeNode> unlockables = SingletonMagic<CursesManager>.singleton.GetUnlockableCurses();
            // Fetched inside the loop so each round sees the tree after the previous unlock; an
            // empty list ends the loop early.
            if (unlockables.Count == 0) break;

            SingletonMagic<CursesManager>.singleton.ShouldDrawNewCurses = true;
            //Force curse
            SingletonMagic<CursesManager>.singleton.AssignCurseToNode(unlockables);
            int index = UnityEngine.Random.Range(0, unlockables.Count);
            unlockables[index].isUnlock = true;
            unlockables[index].PreloadCurseEffect(CursesManager.CurseTreeNode.CurseType.Bonus);
            unlockables[index].ApplyCurseEffect(CursesManager.CurseTreeNode.CurseType.Bonus); 
            // The unlock count is updated after the node is marked unlocked and its bonus applied.
            SingletonMagic<CursesManager>.singleton.UpdateCurseUnlockCount();

            List<CursesManager.CurseTreeNode> dangerInNode = SingletonMagic<CursesManager>.singleton.GetDangerNodesForNode(unlockables[index]);
            if (dangerInNode.Count > 0)
            {
                int choice = UnityEngine.Random.Range(0, dangerInNode.Count);
                // The chosen danger node's descriptor is copied onto the unlocked node, but the
                // effect is preloaded and applied through the danger node itself.
                unlockables[index].dangerDescriptor = dangerInNode[choice].dangerDescriptor;
                dangerInNode[choice].PreloadCurseEffect(CursesManager.CurseTreeNode.CurseType.Danger);
                dangerInNode[choice].ApplyCurseEffect(CursesManager.CurseTreeNode.CurseType.Danger);
            }
        }
    }

    #endregion

    #region Actions

    [CommandAttribute("GiveFood", "GiveFoodToPlayer", true)]
    public static void GiveFood(string[] args)
    {
        if (instance.allItemFridgeRL == null)
            return;

        string itemName = args[0];

        List<UnityEngine.ScriptableObject> allMagicAssetContainer = new List<ScriptableObject>();
        instance.allItemFridgeRL.FillAllAssetsAsGameData(ref allMagicAssetContainer);

        foreach (ScriptableObject itemContainer in allMagicAssetContainer)
        {
            if (itemContainer.name == itemName)
            {
                if (itemContainer is BuyableItem buyableItem && buyableItem.toDoOnTake != null)
                {
                    buyableItem.toDoOnTake.Execute(PlayerSpawner.GetFirstPlayer());
                }
            }
        }
    }

    [CommandAttribute("ForceScenario", "ForceScenarioForRun", true)]
    public static void ForceScenario(string[] args)
    {
        string namescenario = args[0];
        SingletonNoEdit<RunModelerManager>.singleton.ForceNextScenario(namescenario);
    }

    [CommandAttribute("UpgradeStatus", "Upgrade a status of a player (if owned)", true)]
    public static void UpgradeStatus(string[] args)
    {
        string nameStatus = args[0];
        string nameUpgrades = args[1];

        var statusBehavior = PlayerSpawner.GetFirstPlayer()?.controller.GetSpecificBehaviorOrNull<StatusBehavior>();
        if (statusBehavior == null)
        {
            MagicDebug.DebugLogError("[DEBUGMENU] No status manager on player (might be no player at all).");
            return;
        }

        foreach (var status in statusBehavior.AllEffects)
        {
            if (status.MyStatuData.name == nameStatus)
            {
                // The single parsed id goes in a one-element list; int.Parse throws on non-numeric
                // args[1].
                status.AddOrRemoveUpgrades(new List<int>() { int.Parse(nameUpgrades) }, true);
                return;
            }        
        }
        MagicDebug.DebugLogError("[DEBUGMENU] Status instance " + nameStatus + " not found on player.");
    }

    [CommandAttribute("CompleteQuest", "Complete a quest", true)]
    public static void CompleteQuest(string[] args)
    {
        if (args.Length == 0)
            return;

        QuestContract.CompleteAllQuestWithDataName(args[0]);
    }


    [CommandAttribute("UnlockAllContractor", "Unlock all contractor contracts", true)]
    public static void UnlockAllContractor()
    {
        foreach (var contract in SingletonNoEdit<ContractorManager>.singleton.Contracts)
        {
            contract.CurrentQuest.CompleteQuest();
        }
    }

    [CommandAttribute("UnlockAllDifficulties", "Unlock all difficulties", true)]
    public static void UnlockAllDifficulties()
    {
        foreach (var item in SingletonNoEdit<DifficultySystemManager>.singleton.difficultySaveDatas)
        {
            for (int i = item.unlockQuests.Count-1; i >= 0; i--)
            {
                item.unlockQuests[i].CompleteQuest();
            }
        }
    }

    [CommandAttribute("UnlockAllCodex", "Unlock all codex entries", true)]
    public static void UnlockAllCodexEntries()
    {
        List<WorkerGuideManager.WorkerGuideQuestData> pool = new List<WorkerGuideManager.WorkerGuideQuestData>();
        SingletonNoEdit<WorkerGuideManager>.singleton.Quests.CopyToCustomEnumerable<WorkerGuideManager.WorkerGuideQuestData, List<WorkerGuideManager.WorkerGuideQuestData>>(ref pool);
        while (pool.Count > 0)
        {
            foreach (var quest in pool)
            {
                quest.entryQuest.CompleteQuest();
            }

            pool.Clear();
            SingletonNoEdit<WorkerGuideManager>.singleton.Quests.CopyToCustomEnumerable<WorkerGuideManager.WorkerGuideQuestData, List<WorkerGuideManager.WorkerGuideQuestData>>(ref pool);

        }
        
    }

    [CommandAttribute("GoToLevelEnd", "Go to level End", true)]
    public static void GoToLevelEndElevator()
    {
        var levelTransitionBehaviours = GameObject.FindObjectsOfType<LevelTransitionBehaviour>();

        for (int i = 0; i < levelTransitionBehaviours.Length; i++)
        {
            if (levelTransitionBehaviours[i].transitionType != LevelTransitionBehaviour.TransitionType.Start)
            {
                if (levelTransitionBehaviours.Length == 0)
                    return;

                if (i == levelTransitionBehaviours.Length - 1)
                {
                    PlayerSpawner.GetFirstPlayer().controller.transform.position = levelTransitionBehaviours[i].transform.position;
                    levelTransitionBehaviours[i].OnInputDone(null);
                    return;
                }
            }
        }
    }


    [CommandAttribute("GoToLevelShop", "Go to level shop", true)]
    public static void GoToLevelShop()
    {
        int subLevelIndex = 0;
        LevelChunkData toLoad = GetLevelChunkWithCategory("Shop", ref subLevelIndex);
        if (toLoad != null)
            SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () =>
            {
                LoadScheduler.UnloadAll(() =>
                {
                    DeathApPlayerData.Instance.SetCurrentSubLevelIndex(subLevelIndex);
                    DALevelManager.Instance.LoadNextSubLevel(toLoad);
                });
            });
        else
            MagicDebug.DebugLogError("No shop to load in this world");
    }

    [CommandAttribute("GoToLevelForge", "Go to level forge", true)]
    public static void GoToLevelForge()
    {
        int subLevelIndex = 0;
        LevelChunkData toLoad = GetLevelChunkWithCategory("Forge", ref subLevelIndex);
        if (toLoad != null)
            SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () =>
            {
                LoadScheduler.UnloadAll(() =>
                {
                    DeathApPlayerData.Instance.SetCurrentSubLevelIndex(subLevelIndex);
                    DALevelManager.Instance.LoadNextSubLevel(toLoad);
                });
            });
        else
            MagicDebug.DebugLogError("No forge to load in this world");
    }

    [CommandAttribute("GoToLevelMiniBoss", "Go to level mini boss", true)]
    public static void GoToLevelMiniBoss()
    {
        int subLevelIndex = 0;
        LevelChunkData toLoad = GetLevelChunkWithCategory("MiniBoss", ref subLevelIndex);
        if (toLoad != null)
            SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () =>
            {
                LoadScheduler.UnloadAll(() =>
                {
                    DeathApPlayerData.Instance.SetCurrentSubLevelIndex(subLevelIndex);
                    DALevelManager.Instance.LoadNextSubLevel(toLoad);
                });
            });
        else
            MagicDebug.DebugLogError("No miniboss to load in this world");
    }

    /// <summary>
    /// Looks for a chunk of category cat in the current world, scanning sub-levels in order while
    /// subLevelIndex counts those passed; a match in the third sub-level leaves it at 2. The first
    /// container item that is not a LevelChunkData makes the whole search return null. If no
    /// sub-level matches, mandatory chunks are checked: the last matching one wins, and
    /// subLevelIndex becomes a random entry of its appearSubLevelIndex.
    /// </summary>
    static LevelChunkData GetLevelChunkWithCategory(string cat, ref int subLevelIndex)
    {
        LevelChunkData chunkToLoad = null;
        var levelInfo = DALevelManager.Instance.data.GetLevelInfo(DeathApPlayerData.Instance.GetCurrentLevel());
        foreach (var subLevel in levelInfo.subLevels)
        {

            List<UnityEngine.ScriptableObject> allMagicAssetContainer = new List<ScriptableObject>();
            subLevel.chunkList.FillAllAssetsAsGameData(ref allMagicAssetContainer);

            foreach (var item in allMagicAssetContainer)
            {
                if (!(item is LevelChunkData chunk))
                {
                    return null;
                }

                if (chunk.category == cat)
                {
                    chunkToLoad = chunk;
                    break;
                }
            }
            if (chunkToLoad != null)
                break;

            // Reached only when this sub-level had no match, so the counter then equals the index
            // of the next sub-level.
            subLevelIndex++;
        }

        if (chunkToLoad == null)
            foreach (var item in levelInfo.mandatoryChunks)
            {
                if (item.chunkData.category == cat)
                {
                    chunkToLoad = item.chunkData; 
                    // Overwrites the count left by the sub-level scan with one of the sub-levels
                    // this mandatory chunk may appear in.
                    subLevelIndex = item.appearSubLevelIndex[UnityEngine.Random.Range(0, item.appearSubLevelIndex.Length)];
                }
            }

        return chunkToLoad;
    }



    [CommandAttribute("LoadWorldBoss", "Go to current world Boss", true)]
    public static void LoadWorldBoss()
    {
        var levelInfo = DALevelManager.Instance.data.GetLevelInfo(DeathApPlayerData.Instance.GetCurrentLevel());
        var chunks = levelInfo.GetPossibleChunkForSubLevel(levelInfo.subLevels.Length - 1);
        if (chunks.Count > 0)
            SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () =>
            {
                LoadScheduler.UnloadAll(() =>
                {
                    DeathApPlayerData.Instance.SetCurrentSubLevelIndex(levelInfo.subLevels.Length - 2);
                    DALevelManager.Instance.LoadNextSubLevel(chunks[0]);
                });
            });
    }

    [CommandAttribute("LoadWorld", "Load a specific world", true)]
    public static void LoadWorld(string[] args)
    {
        if (args.Length == 0)
            return;

        string nameWorld = args[0];

        bool isIniLobby = nameWorld == "Lobby";
        bool isInRestRoom = nameWorld == "Restroom";

        var nextLevelInfo = DALevelManager.Instance.data.GetLevelInfo(nameWorld);

        if (nextLevelInfo != null || isIniLobby || isInRestRoom)
        {
            SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () =>
            {
                LoadScheduler.UnloadAll(() =>
                {
                    int seed;

                    // The generator's debug seed is used when IsDebugSeed is on, and its normal
                    // seed otherwise.
                    if (SingletonScriptableObject<Magic.Generator.LevelGenerator>.Instance.GetSettings.IsDebugSeed)
                        seed = SingletonScriptableObject<Magic.Generator.LevelGenerator>.Instance.GetSettings.DebugSeed;
                    else
                        seed = SingletonScriptableObject<Magic.Generator.LevelGenerator>.Instance.GetSettings.seed;

                    if (nextLevelInfo != null)
                    {
                        //We keep same seed for same world if in an active run.
                        if (SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton.CurrentState != Magic.Gameplay.GameRunEvents.GameRunManager.EGameRunState.InProgress)
                        {
                            // Outside a run in progress, a new run is started and the seed written
                            // to the layout and player data before GameRunManager and
                            // BeforeElevatorManager start the run.
                            DALevelManager.Instance.StartNewRun();

                            if (DALevelManager.Instance.currentLevelLayout)
                                DALevelManager.Instance.currentLevelLayout.generationSeed = seed;

                            DeathApPlayerData.Instance.SetInitialSeed(seed);

                            SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton.StartRun();
                            SingletonNoEdit<BeforeElevatorManager>.singleton.StartRun();
                        }
                        else
                        {
                            // During a run, the level manager's seed is randomized, but the
                            // generator seed is still written to the layout and player data.
                            DALevelManager.Instance.RandomizeSeed();

                            if (DALevelManager.Instance.currentLevelLayout)
                                DALevelManager.Instance.currentLevelLayout.generationSeed = seed;

                            DeathApPlayerData.Instance.SetInitialSeed(seed);

                        }
                        // Both branches force the new-run state before LoadNextWorld. The return
                        // keeps a world whose name is also "Lobby" or "Restroom" from loading
                        // those as well.
                        DALevelManager.Instance.ForceIsNewRun();
                        DALevelManager.Instance.LoadNextWorld(nextLevelInfo);
                        return;
                    }               
                    if (isIniLobby)
                    {
                        DALevelManager.Instance.LoadLobby();
                        return;
                    }
                    if (isInRestRoom)
                    {
                        DALevelManager.Instance.LoadRestRoom();
                        return;
                    }
                });
            });
        }

    }


    [CommandAttribute("IncreaseRunTime", "Increase Run Time", true)]
    public static void IncreaseRunTime(string[] args)
    {
        float timeInSec = float.Parse(args[0]);
        DA_GameRunManager.singleton.IncreaseRunTime(timeInSec);
    }

    [CommandAttribute("IncreaseRunSucceed", "Increase Run Succeed", true)]
    public static void IncreaseRunSucceed()
    {
        PersistentGameData.instance.allData.runCount++;
        PersistentGameData.instance.allData.runSucceed++;
    }

    [CommandAttribute("IncreaseRunTried", "Increase Run Tried", true)]
    public static void IncreaseRunTried()
    {
        PersistentGameData.instance.allData.runCount++;
    }

    [CommandAttribute("ReadDialog", "Read a dialog", true)]
    public static void ReadDialog(string[] args)
    {
        if (args.Length == 0)
            return;

        string id = args[0];

        foreach (SelectableDialogInstance dialog in SingletonNoEdit<DialogManager>.singleton.CurrentDialogs)
        {
            if (dialog.Data.name == id)
            {
                if (!dialog.IsDialogRead)
                {
                    dialog.OnDialogRead();
                }
            }
        }
    }

    [CommandAttribute("ForceDialog", "Force a dialog", true)]
    public static void ForceDialog(string[] args)
    {
    }

    [CommandAttribute("ResetForceDialog", "Reset Force Dialog", true)]
    public static void ResetForceDialog(string[] args)
    {
    }

    [CommandAttribute("AddGlobalFlag", "Add a global flag", true)]
    public static void AddGlobalFlag(string[] args)
    {
    }

    [CommandAttribute("RemoveGlobalFlag", "Remove a global flag", true)]
    public static void RemoveGlobalFlag(string[] args)
    {
    }


    [CommandAttribute("SpawnPickable", "Spawn a pickable object", true)]
    public static void SpawnPickable(string[] args)
    {
        if (args.Length == 0)
            return;

        string assetAddress = args[0];

        MagicAsset pickableAsset = new MagicAsset(assetAddress);

        ResourceLoader.singleton.LoadSingle(pickableAsset, false, () =>
        {
            // Vector3.up lifts the spawn point one unit above the player's controller position.
            Vector3 position = PlayerSpawner.GetFirstPlayer().controller.Transform.position + Vector3.up;

            var MagicControllerWrapper = PoolManager.Instantiate(pickableAsset, position);
            GameObject pickedUp = MagicControllerWrapper.Item1;

            MagicCustomController Controller = pickedUp?.GetComponent<MagicCustomController>();

            if (Controller == null)
            {
                MagicDebug.DebugLogError(string.Format("There is no {0} on reward prefab spawned ! {1}.", typeof(MagicCustomController), pickedUp.name), pickedUp);
                return;
            }

            PickableObjectBehavior behavior = null;

            if (!Controller.TryGetSpecificBehavior<PickableObjectBehavior>(ref behavior))
            {
                MagicDebug.DebugLogError(string.Format("There is no {0} on spawned controller {1}.", typeof(PickableObjectBehavior), Controller.name), Controller);

                return;
            }

            var controller = PlayerSpawner.GetFirstPlayer()?.controller;


            // Integer Random.Range(0, 2) returns 0 or 1, so right and left are equally likely.
            Vector3 xForceSens = UnityEngine.Random.Range(0, 2) == 0 ? Vector3.right : Vector3.left ;
            behavior.EjectFromLootManagerReward(xForceSens,
                SingletonNoEdit<RewardManager>.singleton.data.xEjectionCurve,
                SingletonNoEdit<RewardManager>.singleton.data.yEjectionCurve,
                SingletonNoEdit<RewardManager>.singleton.data.disableGravityOnWorldDrop,
                SingletonNoEdit<RewardManager>.singleton.data.animTriggerOnWorldDrop);
        });
    }

    [CommandAttribute("LoadSoundPreset", "Load a specific sound preset", true)]
    public static void LoadSoundPreset(string[] args)
    {
        if (args.Length == 0)
            return;

        string nameWorld = args[0];
        if (nameWorld == "Restroom")
        {
            DALevelManager.singleton.data.restRoomScene[0].levelSoundData.OnEnterLevel();
            DALevelManager.singleton.data.restRoomScene[0].levelSoundData.Action();
        }
        else
        {
            string namePreset = args[1];

            foreach (DALevelManagerData.DALevelInfo level in DALevelManager.singleton.data.levelList)
            {
                if (nameWorld != level.localizeLevelName)
                    continue;

                foreach (LevelSoundData.ChunkSoundData preset in level.levelSoundData.chunkPressets)
                {
                    if (namePreset != preset.name)
                        continue;

                    level.levelSoundData.OnEnterLevel();

                    // The preset's banks are loaded before Action and onEnterChunk run.
                    for (int i = 0; i < preset.specificBanks.Count; i++)
                    {
                        preset.specificBanks[i].Load();
                    }

                    level.levelSoundData.Action();
                    preset.onEnterChunk?.Execute();

                    return;
                }
            }
        }
    }

    #endregion


}
