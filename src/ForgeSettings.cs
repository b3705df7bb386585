/*
 * Holds forge configuration as a singleton ScriptableObject, together with the run-time scythe
 * transformation tree. BuildScytheTransformTree takes the chosen scythe plus two other scythes
 * drawn from alternativeScytheList with a sublevel-seeded random. For each one it records a path
 * of random branch indices through the weapon transformation data: two levels for the chosen
 * scythe and one for each alternative. GetTransformationLevelInfo walks those indices to find a
 * level's transform data and upgrade. AddRemoveTransformationUpgrades applies or removes that
 * upgrade, and GetCurrentTransformUpgrade returns it for the level marked current. FillDataToSave
 * and ApplyLoadedData move the bought-weapons list to and from the current save slot.
 */
using System;
using MagicGPE;
using UnityEngine;
using DefaultNamespace.General;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Cinemachine;
using System.Linq;
using Sirenix.Serialization;
using Magic.Helpers;

[CreateAssetMenu(menuName = "Magic/Gameplay/Forge/ForgeSettings")]
public class ForgeSettings : SingletonScriptableObject<ForgeSettings>, ISaved
{
    /// <summary>
    /// Supplies the weaponTransformationData that every tree method reads.
    /// </summary>
    public WeaponUpgradesList currentUpgradeList;

    public int defaultUpgradesCount = 5;

    public Flag defaultScythe;

    public RandomList alternativeScytheList;

    [Serializable]
    public class ForgeVariableToWatch : ISearchFilterable
    {
        /// <summary>
        /// Label used for display and search. The default case produces the same text as Modifier.
        /// </summary>
        public string InspectorName
        {
            get
            {
                switch (watchType) 
                {
                    case WatchType.Modifier:
                        // Falls back to variableTerm when debugName is null or empty.
                        return "Modifier : " + (string.IsNullOrEmpty(debugName) ? variableTerm : debugName);
                    case WatchType.Flag:
                        return "Flag : " + (string.IsNullOrEmpty(debugName) ? variableTerm : debugName);
                    default:
                        return "Modifier : " + (string.IsNullOrEmpty(debugName) ? variableTerm : debugName);
                }
            }
        }
        /// <summary>
        /// Will not be displayed in game
        /// </summary>
        public string debugName;
        public enum WatchType
        {
            Modifier,
            Flag,
        }
        public WatchType watchType = WatchType.Modifier;
        public bool allowNegativeValue;
        public bool displayAsPercentage = false;
        public bool keepThePlusSign = false;
        [ShowIf("watchType", WatchType.Modifier)]
        public GlobalDataModifier.VariableModifier watchedVariable;
        [ShowIf("watchType", WatchType.Flag)]
        public Flag flagToWatch;

        [I2Term]
        public string variableTerm;

        /// <summary>
        /// Case-insensitive substring match on the label. For example, "flag" matches "Flag : X".
        /// </summary>
        public bool IsMatch(string searchString)
        {
            return InspectorName.ToLower().Contains(searchString.ToLower());
        }
    }
    public ForgeVariableToWatch[] watchedVariable;

    public WeaponRecycleData weaponRecyclePrices;

    public bool IsInit { get; set; }
    /// <summary>
    /// Picks an alternative the first time it is read. It returns null if the list yields nothing.
    /// </summary>
    public Flag AlternativeScythe 
    { 
        get
        {
            if(alternativeScythe == null)
            {
                ChooseNewAlternateScythe();
            }
            return alternativeScythe;
        } 
    }
    private Flag alternativeScythe;

    /// <summary>
    /// Reused buffer that ChooseNewAlternateScythe clears before each draw.
    /// </summary>
    List<ObjectAndWeight> toLoadAssets = new List<ObjectAndWeight>();

    public List<ScytheTransformInfo> ScytheTransformTree { get; set; } = new List<ScytheTransformInfo>();
    [Serializable]
    public class ScytheTransformInfo : ISaveCallbackReceiver
    {
        /// <summary>
        /// Not serialized; save_scytheFlag carries it as a savable ID, filled and read by the
        /// callbacks below.
        /// </summary>
        [NonSerialized]
        public Flag scytheFlag = null;
        
        [Serializable]
        public class ScytheLevelInfo
        {
            /// <summary>
            /// Branch index into nextLevelTransform at this depth. Entry 0 of each path holds -1
            /// for the base weapon, and GetTransformationLevelInfo skips it.
            /// </summary>
            public int index = 0;

            public bool alreadyBuyed = false;

            public bool isCurrentWeapon = false;
        }
        public List<ScytheLevelInfo> levelInfo = null;


        [SerializeField]
        string save_scytheFlag;
        /// <summary>
        /// Allows a level that is not the current weapon if it is already bought, is level 0, or
        /// directly follows a bought level. For example, level 2 opens once level 1 is bought.
        /// Level must be a valid index, and level - 1 is only read when level &gt; 0.
        /// </summary>
        public bool CanTransform(int level)
        {
            if(levelInfo[level].isCurrentWeapon)
            {
                return false;
            }
            if(levelInfo[level].alreadyBuyed)
            {
                return true;
            }
            if(level == 0)
            {
                return true;
            }
            if(levelInfo[level - 1].alreadyBuyed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts the non-serialized flag to its savable ID before writing.
        /// </summary>
        public void OnBeforeSave()
        {
            save_scytheFlag = ScriptableSaveDatabase.Instance.GetSavableIDFromScriptable(typeof(Flag), scytheFlag);
        }

        /// <summary>
        /// Restores the flag reference from the ID saved by OnBeforeSave.
        /// </summary>
        public void OnAfterLoad()
        {
            scytheFlag = (Flag)ScriptableSaveDatabase.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_scytheFlag);
        }
    }

    /// <summary>
    /// Alternates white and black backgrounds for even and odd rows; EndSetColor restores white.
    /// </summary>
    void colorWatchedVariable(int index)
    {
        GUI.backgroundColor = (index % 2 == 0 ? Color.white : Color.black);
    }
    void EndSetColor()
    {
        GUI.backgroundColor = Color.white;
    }
    public List<bool> AlreadyBuyedWeapons { get; private set; }

    public void ChooseNewAlternateScythe()
    {
        toLoadAssets.Clear();
        if (alternativeScytheList)
            alternativeScytheList.GetAssetToSpawn(new System.Random(), toLoadAssets);

        if(toLoadAssets != null && toLoadAssets.Count > 0)
        {
            // Takes the first drawn entry as a FlagAndWeight. alternativeScythe stays unchanged
            // when nothing was drawn.
            alternativeScythe = (toLoadAssets[0] as FlagAndWeight).flag;
        }
    }
    public void SetAlternativeScythe(Flag flag)
    {
        alternativeScythe = flag;
    }

    /// <summary>
    /// Keeps the existing list instance when there is one.
    /// </summary>
    public void ClearTransformWeaponsInfo()
    {
        if (AlreadyBuyedWeapons != null)
        {
            AlreadyBuyedWeapons.Clear();
        }
        else
        {
            AlreadyBuyedWeapons = new List<bool>();
        }
    }

    [Serializable]
    public class ForgeWeaponTransformSave : ISaveCallbackReceiver
    {
        public int currentWeapon = 0;

        public List<bool> alreadyBuyedWeapons = new List<bool>();

        public void OnAfterLoad()
        {
            
        }

        public void OnBeforeSave()
        {
            
        }
    }
    public void FillDataToSave()
    {
        var currentSlot = (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();

        if (currentSlot.forgeWeaponTransfomrSave == null)
        {
            currentSlot.forgeWeaponTransfomrSave = new ForgeWeaponTransformSave();
        }
        // Assigns the list reference itself, so later changes to AlreadyBuyedWeapons show in the
        // slot data.
        currentSlot.forgeWeaponTransfomrSave.alreadyBuyedWeapons = AlreadyBuyedWeapons;
    }

    public void ApplyLoadedData()
    {
        var currentSlot = (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();
        if (currentSlot.forgeWeaponTransfomrSave != null)
        {
            // Leaves AlreadyBuyedWeapons untouched when the slot has no forge save.
            AlreadyBuyedWeapons = currentSlot.forgeWeaponTransfomrSave.alreadyBuyedWeapons;
        }
    }

    internal void SetTransformWeaponsInfo(ForgeTransformWeaponUI.WeaponTransformationTree currentWeaponTree)
    {
        AlreadyBuyedWeapons = currentWeaponTree.GetAlreadyBuyedWeaponsInfo();
    }

    public void BuildScytheTransformTree(Flag choosedScythe, List<Flag> rejectedScythe = null)
    {
        // Seeded from the sublevel, so the same sublevel and inputs build the same tree.
        System.Random random = new System.Random(DALevelManager.Instance.GetCurrentSubLevelSeed());

        List<Flag> currentDepth = new List<Flag>();

        int attempt = 0;

        // Draws until two alternatives are found. A draw is rejected if it equals the chosen
        // scythe or is already in rejectedScythe. An empty draw ends the loop, and so do 999
        // rejections in a row.
        while(currentDepth.Count < 2)
        {
            List<ObjectAndWeight> scythe = null;
            alternativeScytheList.RefreshRandomListWeight();
            alternativeScytheList.GetAssetToSpawn(random, out scythe, true);
            if(scythe != null && scythe.Count > 0)
            {
                Flag scytheToAdd = null;

                var foundScythe = scythe[0] as FlagAndWeight;
                if(foundScythe != null)
                {
                    scytheToAdd = foundScythe.flag;
                }

                bool isValid = true;

                if(scytheToAdd == choosedScythe)
                {
                    isValid = false;
                }
                if (rejectedScythe != null)
                {
                    for (int i = 0; i < rejectedScythe.Count; i++)
                    {
                        if (scytheToAdd == rejectedScythe[i])
                        {
                            isValid = false;
                        }
                    }
                }
                else
                {
                    // When the caller passes null, this list is created so accepted picks can be
                    // recorded. The first draw then skips the rejected check.
                    rejectedScythe = new List<Flag>();
                }

                if (!isValid)
                {
                    attempt++;
                    if (attempt >= 999)
                        break;
                    continue;
                }

                currentDepth.Add(scytheToAdd);
                rejectedScythe.Add(scytheToAdd);
                attempt = 0;
            }
            else
            {
                break;
            }
        }
        // Fallback that fills the missing slots from the rejected list, which now includes
        // accepted picks. It stops when that list is missing or empty.
        while(currentDepth.Count < 2 && rejectedScythe != null && rejectedScythe.Count > 0)
        {
            int index = random.Next(0, rejectedScythe.Count);
            var scytheToAdd = rejectedScythe[index];
            currentDepth.Add(scytheToAdd);
            rejectedScythe.Remove(scytheToAdd);
        }

        alternativeScytheList.RenitTemporaryDisable();
        alternativeScytheList.RefreshRandomList();



        if (ScytheTransformTree != null)
        {
            ScytheTransformTree.Clear();
        }
        else
        {
            ScytheTransformTree = new List<ScytheTransformInfo>();
        }

        // Order matters: the chosen scythe becomes entry 0 with depth 2, and the alternatives
        // follow with depth 1. The lines after the loop rely on entry 0. A chosen path gets 3
        // levelInfo entries (root plus 2), and each alternative gets 2.
        AddAndComputeAlternativeScytheBranch(choosedScythe, 2, ref random);
        

        foreach(var scythe in currentDepth)
        {
            AddAndComputeAlternativeScytheBranch(scythe, 1, ref random);
        }

        // Marks the chosen scythe's base level as bought and as the current weapon.
        ScytheTransformTree[0].levelInfo[0].alreadyBuyed = true;
        ScytheTransformTree[0].levelInfo[0].isCurrentWeapon = true;
    }

    /// <summary>
    /// Takes random by ref so all branches advance one shared sequence. GetWeaponTransformInfo must
    /// return data for weaponFlag, and each visited level needs at least one next transform.
    /// </summary>
    void AddAndComputeAlternativeScytheBranch(Flag weaponFlag, int depth, ref System.Random random)
    {
        var scytheTI = new ScytheTransformInfo();
        scytheTI.scytheFlag = weaponFlag;
        scytheTI.levelInfo = new List<ScytheTransformInfo.ScytheLevelInfo>();

        scytheTI.levelInfo.Add(new ScytheTransformInfo.ScytheLevelInfo() { index = -1 });

        List<WeaponTransformationData.WeaponTransformLevelInfo> currentWeaponInfo = currentUpgradeList.weaponTransformationData.GetWeaponTransformInfo(weaponFlag).nextLevelTransform;

        for(int i = 0; i < depth; i++)
        {
            // Picks a branch at this depth; for example, Count 3 yields 0, 1 or 2. That branch's
            // nextLevelTransform becomes the choice list for the next depth.
            int currentIndex = random.Next(0, currentWeaponInfo.Count);
            scytheTI.levelInfo.Add
                (new ScytheTransformInfo.ScytheLevelInfo()
                {
                    index = currentIndex
                }
                );
            currentWeaponInfo = currentWeaponInfo[currentIndex].nextLevelTransform;
        }

        ScytheTransformTree.Add(scytheTI);
    }

    /// <summary>
    /// Applies or removes the modifiers, statuses and flags of that level's upgrade. It does
    /// nothing when there is no upgrade, as at level 0.
    /// </summary>
    public void AddRemoveTransformationUpgrades(ScytheTransformInfo info, int level, bool add)
    {
        WeaponUpgradesList.UpgradeInfo newUpgrade = GetTransformationUpgrades(info, level);

        if(newUpgrade != null)
        {
            newUpgrade.AddRemoveModifier(add);
            newUpgrade.AddOrRemoveStatus(add);
            newUpgrade.AddOrRemoveFlags(add);
        }
    }

    /// <summary>
    /// Walks levelInfo[0..level], skipping negative indices, so level 0 yields null and level 1
    /// yields the first-depth transform. With indices [-1, 2, 0] and level 2, it takes
    /// nextLevelTransform[2] and then that entry's nextLevelTransform[0]. Levels past Count are
    /// ignored, so the result stays at the deepest level reached.
    /// </summary>
    public WeaponTransformationData.WeaponTransformLevelInfo GetTransformationLevelInfo(ScytheTransformInfo info, int level)
    {
        WeaponTransformationData.WeaponTransformLevelInfo result = null;

        var weaponTransformationInfo = currentUpgradeList.weaponTransformationData.GetWeaponTransformInfo(info.scytheFlag);

        if (weaponTransformationInfo == null)
            return result;

        var sameDepthInfo = weaponTransformationInfo.nextLevelTransform;

        for (int i = 0; i <= level; i++)
        {
            if (i < info.levelInfo.Count)
            {
                int index = info.levelInfo[i].index;
                if (index >= 0)
                {
                    result = sameDepthInfo[index];
                    sameDepthInfo = result.nextLevelTransform;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Null when the weapon has no transform data or the level is the base level.
    /// </summary>
    public WeaponUpgradesList.UpgradeInfo GetTransformationUpgrades(ScytheTransformInfo info, int level)
    {
        var levelInfo = GetTransformationLevelInfo(info, level);
        if (levelInfo == null)
            return null;
        return levelInfo.upgrade;
    }

    /// <summary>
    /// Same reset that BuildScytheTransformTree performs before adding entries.
    /// </summary>
    public void CleanScytheTransformationTree()
    {
        if (ScytheTransformTree != null)
        {
            ScytheTransformTree.Clear();
        }
        else
        {
            ScytheTransformTree = new List<ScytheTransformInfo>();
        }
    }

    
    /// <summary>
    /// Scans the tree in order and reports the first level marked current. When none is marked,
    /// info stays null and level stays 0.
    /// </summary>
    public void GetCurrentTransformInfo(ref ScytheTransformInfo info, ref int level)
    {
        info = null;
        level = 0;
        if (ScytheTransformTree == null)
            return;

        for(int i = 0; i < ScytheTransformTree.Count; i++)
        {
            for(int u = 0; u < ScytheTransformTree[i].levelInfo.Count; u++)
            {
                if (ScytheTransformTree[i].levelInfo[u].isCurrentWeapon)
                {
                    info = ScytheTransformTree[i];
                    level = u;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Reads through Instance rather than this object. Returns null when the current level is a
    /// base level, since that level has no upgrade.
    /// </summary>
    public WeaponUpgradesList.UpgradeInfo GetCurrentTransformUpgrade()
    {
        ScytheTransformInfo scytheTransformInfo = null;

        int level = -1;

        Instance.GetCurrentTransformInfo(ref scytheTransformInfo, ref level);

        if (scytheTransformInfo != null)
        {
            var levelInfo = Instance.GetTransformationLevelInfo(scytheTransformInfo, level);

            if (levelInfo != null)
            {
                return levelInfo.upgrade;
            }
        }
        return null;
    }

    private void ClearScytheTransformTree()
    {
        ScytheTransformTree.Clear();
    }
}
