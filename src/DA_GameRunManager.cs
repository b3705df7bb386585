using Magic;
using Magic.Gameplay;
using Magic.Gameplay.GameRun;
using Magic.Gameplay.GameRun.Challenges;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Magic.LinqNonAlloc;
using Magic.UI;
using SerializeDataHelpers;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> 
/// Controls the GameRun loop to succeed. 
/// Inherits from GameRunManager 
/// </summary> 
public class DA_GameRunManager : GameRunManager
{
    /// <summary>
    /// Live challenge instances of the current run; StartRun clears this list and refills it.
    /// </summary>
    public List<BreakroomChallenge> breakroomChallenges = new List<BreakroomChallenge>();

    public List<UnlockLevelQuest> unlockLevelQuests = new List<UnlockLevelQuest>();

    public ERunSucceedType RunSucceedType { get; set; } = ERunSucceedType.TimeSucceed;
    public enum ERunSucceedType
    {
        WarSucceed,
        TimeSucceed,
        LifeSucceed,
        NormalEnd,
        SpecialEnd
    }

    /// <summary>
    /// Null when the registered GameRunManager is not a DA_GameRunManager.
    /// </summary>
    public static DA_GameRunManager singleton => SingletonNoEdit<GameRunManager>.singleton as DA_GameRunManager;
    public DA_GameRunManagerData Data => endOfRunData as DA_GameRunManagerData;

    /// <summary> 
    /// Overrides the display of the dirty-only UI of the RunTimer in the HUD during the start/end of a run. 
    /// </summary> 
    public bool ForceDisplayRunTimer { get; set; } = false;
    /// <summary>
    /// Set from outside; nothing in this class reads it.
    /// </summary>
    public bool IsRestartingOrQuiting { get; set; } = false;

    public List<UnlockLevelQuest> UnlockLevelQuests => unlockLevelQuests;

    /// <summary>
    /// Invokes OnPlayerSpawnedAndPlayable
    /// ! NOT BEHAVIOR EVENT BASED !
    /// </summary>
    public void OnPlayerSpawned()
    {
        OnPlayerSpawnedAndPlayable?.Invoke();
    }

    protected override void Start()
    {
        base.Start();
    }
    public bool isInBreakRoom = false;
    /// <summary>
    /// Each breakroom challenge is checked and reset on every breakroom entry, before the flag that
    /// pauses status updates is set.
    /// </summary>
    public void OnEnterBreakroom()
    {
        foreach (var challenge in breakroomChallenges)
        {
            challenge.CheckAndReset();
        }
        isInBreakRoom = true;
    }
    public void OnLeaveBreakroom()
    {
        isInBreakRoom = false;
    }

    /// <summary> 
    /// Starts the run and creates the breakroom challenges and the unlock level quests 
    /// </summary> 
    public override void StartRun()
    {
        base.StartRun();
        breakroomChallenges.Clear();
        foreach (var challengeData in Data.breakroomChallenges)
        {
            var challenge = challengeData.CreateInstance();
            breakroomChallenges.Add(challenge);
            challenge.Start();
        }

        // Quests are rebuilt from level data on every run start, one per unlock quest entry of
        // every level, each tagged with its level name.
        unlockLevelQuests.Clear();
        foreach (var level in DALevelManager.Instance.data.levelList)
        {
            for (int i = 0; i < level.unlockQuest.unlockQuests.Count; i++)
            {
                var quest = level.unlockQuest.unlockQuests[i].CreateInstance();
                quest.AssociatedLevelName = level.levelName;
                unlockLevelQuests.Add(quest);
                quest.Start();
            }
        }

    }


    /// <summary>
    /// Order matters: breakroom, cinematic, dialog and level transition block updates even in the
    /// lobby, while the shop or forge, bubble dialog and CanExecuteActions checks apply only
    /// outside it.
    /// </summary>
    public override bool ShouldUpdateStatus()
    {
        // If the player is in the breakroom don't update   
        if (isInBreakRoom)
        {
            return false;
        }

        // If the player is in a cinematic don't update   
        if (CinematicManager.isInCinematic)
        {
            return false;
        }


        // If the player is in a dialog don't update  
        if (SingletonNoEdit<DialogManagerUI>.singleton.IsDialogActive())
        {
            return false;
        }

        // If the level is transitioning don't update   
        if (DALevelManager.Instance.IsInLevelTransition)
        {
            return false;
        }

        // Always update if we are in the lobby (will be blocked by the CanExecuteActions)   
        if (DeathApPlayerData.Instance.GetCurrentLevel(0) == "Lobby")
        {
            return true;
        }

        // If the current chunk is a shop or a forge don't update
        if (DALevelManager.singleton.IsChunkShopOrForge())
        {
            return false;
        }

        // If the player is in a bubble dialog don't update  
        if (SingletonNoEdit<DialogManagerUI>.singleton.IsInBubbleDialog)
        {
            return false;
        }

        if (!CanExecuteActions)
        {
            return false;
        }

        return base.ShouldUpdateStatus();
    }


    /// <summary> 
    /// Stops the run and sends all challenges 
    /// </summary> 
    public override void StopRun()
    {
        base.StopRun();
        // A full or partial success both add one to the persistent success count.
        if (HasSucceedRun || HasSucceedPartialRun)
        {
            PersistentGameData.instance.allData.runSucceed++;
        }

        foreach (var challenge in breakroomChallenges)
        {
            challenge.Stop();
        }
        foreach (var quest in unlockLevelQuests)
        {
            quest.Stop();
        }

    }


    /// <summary> 
    /// Initializes the saved challenges 
    /// </summary> 
    protected override void CheckCurrentSavedChallenges()
    {
        // Saved slot-0 lists overwrite the in-memory ones when present; either way every challenge
        // and quest is started again.
        base.CheckCurrentSavedChallenges();

        var savedBreakroomChallenges = DeathApPlayerData.Instance.GetBreakRoomChallenges(0);
        if (savedBreakroomChallenges != null)
        {
            savedBreakroomChallenges.CopyToCustom(ref breakroomChallenges);
        }
        foreach (var item in breakroomChallenges)
        {
            item.Start();
        }

        var savedUnlockLevelQuests = DeathApPlayerData.Instance.GetUnlockLevelQuests(0);
        if (savedUnlockLevelQuests != null)
        {
            savedUnlockLevelQuests.CopyToCustom(ref unlockLevelQuests);
        }
        foreach (var item in unlockLevelQuests)
        {
            item.Start();
        }
    }

    /// <summary> 
    /// Stop the run timer if it is a breakroom or the boss room 
    /// </summary> 
    protected override bool NeedToUpdateRunTimer()
    {
        // If is in a level (not in the breakroom)  
        return base.NeedToUpdateRunTimer() && !isInBreakRoom && !DALevelManager.Instance.IsInLobby() && CanExecuteActions && !DALevelManager.singleton.IsChunkShopOrForge();
    }

    public override string GetCurrentFormatedRunTimer()
    {
        return GetFormatedRunTimer(CurrentRunTimer);
    }

    /// <summary> 
    /// Formats a time in seconds as hh:mm:ss, hours shown only when needed 
    /// </summary> 
    public string GetFormatedRunTimer(float time)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(time);
        return (timeSpan.Hours > 0 ? timeSpan.Hours.ToString("D2") + ":" : "") + timeSpan.Minutes.ToString("D2") + ":" + timeSpan.Seconds.ToString("D2");
    }

    public string GetCurrentFormatedRunTimerMillisecond()
    {
        return GetFormatedRunTimerMillisecond(CurrentRunTimer);
    }

    /// <summary>
    /// Returns the hundredths of a second only, two digits as the HUD timer shows them: 1.5 seconds
    /// gives "50", 1.05 gives "05".
    /// </summary>
    public string GetFormatedRunTimerMillisecond(float time)
    {
        return $"{TimeSpan.FromSeconds(time).Milliseconds / 10:D2}";
    }

    public override void FillDataToSave()
    {
        base.FillDataToSave();
        (SaveManager.GetAllSavedData() as MultiSlotSavedData).GetCurrentSlotData<DA_GameplayDatasSave>();
        // Challenges and quests are saved into slot 0.
        DeathApPlayerData.Instance.SaveCurrentRunChallenges(endOfRunChallenges, breakroomChallenges, unlockLevelQuests, 0);
    }

    public override void ApplyLoadedData()
    {
        base.ApplyLoadedData();
        SingletonMagic<CursesManager>.singleton.ShouldDrawNewCurses = true;
        // A run counts as running when any time has elapsed or the saved level is not the lobby;
        // otherwise it has not started.
        if (CurrentRunTimer > 0f || DeathApPlayerData.Instance.GetCurrentLevel(0) != "Lobby")
        {
            CurrentState = EGameRunState.Running;
            return;
        }
        CurrentState = EGameRunState.NotStarted;
    }

    protected override List<EndOfGameRunChallenge> GetSavedChallenges()
    {
        return DeathApPlayerData.Instance.GetCurrentRunChallenges(0);
    }

}
