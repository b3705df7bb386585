/*
 * Serializable records of a finished run and of the persisted statistics. RunEndUpdateStatistics
 * copies the player's state at run end into a RunStatistics and appends it to the saved
 * StatisticsData. Save callbacks pass down from StatisticsData to each RunStatistics and then to
 * each WeaponInfo, which turns its Flag into a savable ID before saving and back into a reference
 * after loading.
 */
using System;
using System.Collections.Generic;
using Magic.Audio;
using Magic.Gameplay;
using Magic.Gameplay.Extensions;
using Magic.MiniGames;
using UnityEngine;


[Serializable]
public class RunStatistics : ISaveCallbackReceiver 
{
    
    public enum RunStatus
    {
        INPROGRESS,
        FAILED,
        PARTIALSUCCEED,
        SUCCEED,
    }

    public RunStatus runStatus = RunStatus.INPROGRESS;
    public int difficultyIndex = 0;
    public bool easyMode;
    public float runTime = 0;
    public int runNumber = 0;
    public float runScore = 0;

    public float life = 0;
    public float mana = 0;
    public float soulary = 0;
    public float prismium = 0;

    public List<ChunkInfo> chunksInfo = new List<ChunkInfo>();
    
    /// <summary>
    /// The 3 sets only capacity: the list starts empty, and RunEndUpdateStatistics adds exactly
    /// three entries when the melee component is present.
    /// </summary>
    public List<WeaponInfo> weaponsInfo = new List<WeaponInfo>(3);

    public List<string> cursesList = new List<string>();


    [Serializable]
    public class WeaponInfo : ISaveCallbackReceiver
    {
        /// <summary>
        /// The Flag reference itself is not serialized; save_weaponFlag carries its savable ID
        /// across saves.
        /// </summary>
        [NonSerialized]public Flag weaponFlag;
        public int level;
        
        [SerializeField] string save_weaponFlag;
        
        
        public void OnAfterLoad()
        {
            // An empty ID restores null, which matches OnBeforeSave writing an empty string when
            // there is no weapon.
            if(!string.IsNullOrEmpty(save_weaponFlag))
                weaponFlag = (Flag)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(Flag), save_weaponFlag);
            else weaponFlag = null;
        }

        public void OnBeforeSave()
        {
            if(weaponFlag != null)
                save_weaponFlag = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(Flag), weaponFlag);
            else
                save_weaponFlag = "";
        }
    }
    
    [Serializable]
    public class ChunkInfo
    {
        public string category;
        public float time;
    }


    

    public void OnAfterLoad()
    {
        for (int i = 0; i < weaponsInfo.Count; i++)
        {
            weaponsInfo[i].OnAfterLoad();
        }
    }
    
    public void OnBeforeSave()
    {
        for (int i = 0; i < weaponsInfo.Count; i++)
        {
            weaponsInfo[i].OnBeforeSave();
        }
    }



    public void AddChunkInfo(string chunkCategory, float chunkTime)
    {
        // Recreates the list in case deserialization left it null.
        if (chunksInfo == null)
            chunksInfo = new List<RunStatistics.ChunkInfo>();

        var chunk = new ChunkInfo
        {
            category = chunkCategory,
            time = chunkTime
        };
        chunksInfo.Add(chunk);
    }



    public void RunEndUpdateStatistics(MagicCustomController controller)
    {
        // A null controller returns before anything is recorded, so no entry is appended to the
        // saved runs.
        if (controller == null) return;
        // A run that is not a success is FAILED; partial success is checked before full success,
        // so a run flagged both ways is recorded as PARTIALSUCCEED.
        if (!DA_GameRunManager.singleton.HasSucceedRun)
        {
            runStatus = RunStatus.FAILED;
        }
        else if (DA_GameRunManager.singleton.HasSucceedPartialRun)
        {
            runStatus = RunStatus.PARTIALSUCCEED;
        }
        else if (DA_GameRunManager.singleton.HasSucceedRun)
        {
            runStatus = RunStatus.SUCCEED;
        }
        
        
        runNumber = PersistentGameData.instance.allData.runCount;
        
        difficultyIndex = PersistentGameData.instance.allData.currentDifficultyIndex;
        easyMode = PersistentGameData.instance.allData.easyModeEnabled;
        
        // The current timer is saved into PlayerData first, and runTime is then read back from
        // there.
        PlayerData.instance.SaveRunTimer(DA_GameRunManager.singleton.CurrentRunTimer);
        runTime = PlayerData.instance.GetCurrentRunTime();

        // If the health or mana behavior is missing, life and mana keep their previous values.
        if (controller.TryGetSpecificBehavior(out ClassicHealthManager hm))
            life = hm.CurrentMaxLifeNoTemporary;


        if (controller.TryGetSpecificBehavior(out ManaManager mm))
            mana = mm.CurrentMaxMana;
        
        
        soulary = PlayerData.instance.GetCollectibleCount(ElementID.SOULARY);
        prismium = PlayerData.instance.GetCollectibleCount(ElementID.PRISM);

        // Clearing first stops a reused instance from piling up entries. Slots are stored in
        // order: normal, additional 1, additional 2, and an empty additional slot is stored with a
        // null flag and level 0.
        weaponsInfo.Clear();
        if(controller.TryGetSpecificBehavior(out PlayerMeleeFightComponent pmf ))
        {
            var normalWeapon = pmf.CurrentNormalWeapon;
            weaponsInfo.Add(new WeaponInfo
            {
                weaponFlag = normalWeapon.weaponFlag,
                level = normalWeapon.level,
            });
            
            var additionalW1 = pmf.CurrentAdditionalWeapon1;
            weaponsInfo.Add(new WeaponInfo
            {
                weaponFlag = additionalW1?.weaponFlag,
                level = additionalW1?.level ?? 0,
            });
            var additionalW2 = pmf.CurrentAdditionalWeapon2;
            weaponsInfo.Add(new WeaponInfo
            {
                weaponFlag = additionalW2?.weaponFlag,
                level = additionalW2?.level ?? 0,
            });
            
        }
        
        
        // Bonus curses come first and danger curses after them, each stored by its descriptor
        // index.
        cursesList.Clear();
        
        foreach (var curse in SingletonMagic<CursesManager>.singleton.GetUnlockedBonus())
        {
            cursesList.Add(curse.Key.CurseDescriptorIndex);
        }
        foreach (var curse in SingletonMagic<CursesManager>.singleton.GetUnlockedDanger())
        {
            cursesList.Add(curse.Key.CurseDescriptorIndex);
        }

        if (PersistentGameData.instance.allData.statisticsData == null)
        {
            PersistentGameData.instance.allData.statisticsData = new StatisticsData();
        }
        // The instance itself is appended, so later edits to this object show in the saved list,
        // and calling this method twice adds it twice.
        PersistentGameData.instance.allData.statisticsData.allRunStatistics.Add(this);
    }

}

[Serializable]
public class StatisticsData : ISaveCallbackReceiver
{
    /// <summary>
    /// Name and value pairs read and written by SavedStatisticsManager.
    /// </summary>
    public List<EventBaseStats> eventBaseStats = new List<EventBaseStats>();
    [Serializable]
    public class EventBaseStats
    {
        public string name;
        public int value;
    }
    
    public List<RunStatistics> allRunStatistics = new List<RunStatistics>();



    public void OnAfterLoad()
    {
        // A null list is skipped, so loading data without any run records does not throw here.
        if (allRunStatistics != null)
        {
            for (int i = 0; i < allRunStatistics.Count; i++)
            {
                allRunStatistics[i].OnAfterLoad();
            }
        }
    }

    public void OnBeforeSave()
    {
        if (allRunStatistics != null)
        {
            for (int i = 0; i < allRunStatistics.Count; i++)
            {
                allRunStatistics[i].OnBeforeSave();
            }
        }
    }

}
