/*
 * Keeps the list of saved NPC spot states and, for each room loaded, picks which dialog every spot
 * in that room shows. The saved states come from PersistentGameData, plus a new entry for every
 * spot data asset not yet saved. During a level load, spots register themselves through
 * RegisterCurrentLevelNPCSpot. On each room loaded, the registered spots choose dialogs, conflicts
 * where two dialogs share a speaker are resolved, the spots spawn, and the registration list is
 * emptied for the next room. The room handlers are attached when a level load starts and detached
 * once all rooms are loaded.
 */
using DA_Editor;
using Magic;
using Magic.Enums;
using Magic.Helpers;
using Magic.Loading;
using Magic.RoomEditor;
using Magic.UI;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectSpotManager : SingletonNoEdit<ObjectSpotManager>
{
    public bool IsLoadingLevel { get; private set; }


    /// <summary>
    /// Saved state per spot, matched to spot data by GUID in GetSpotSave.
    /// </summary>
    private List<NPCSpotSave> npcSpots = new List<NPCSpotSave>();
    /// <summary>
    /// Spots registered while the current room loads; cleared after each room is processed.
    /// </summary>
    private List<NPCSpotBehavior> currentSpotsInRoom = new List<NPCSpotBehavior>();
    private List<ChoosedDialog> currentChoosedDialogs = new List<ChoosedDialog>();

    public IReadOnlyList<NPCSpotSave> NPCSpots { get { return npcSpots; } }


    public ObjectSpotDataList spotDataList;
    public CharacterDialogData deathCharacter;

    public void RegisterCurrentLevelNPCSpot(NPCSpotBehavior spot)
    {
        currentSpotsInRoom.Add(spot);
    }

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// ApplySavedNPCSpots already fills and enables the saves; the later CreateSpotsFromData call
    /// only adds saves that are still missing.
    /// </summary>
    void Start()
    {
        ApplySavedNPCSpots();
        CreateSpotsFromData();
        EnableSpots(true);
        DALevelManager.singleton.OnLoadLevelGenerator += OnLoadNewLevel;
    }

    void OnDestroy()
    {
        EnableSpots(false);
        DALevelManager.singleton.OnLoadLevelGenerator -= OnLoadNewLevel;
    }

    /// <summary>
    /// Adds a save only for data whose GUID has no save yet, so calling this repeatedly creates no
    /// duplicates.
    /// </summary>
    private void CreateSpotsFromData()
    {
        foreach (var spotData in spotDataList.all)
        {
            if (GetSpotSave(spotData) == null)
            {
                npcSpots.Add(spotData.CreateSpotSave());
            }
        }
    }

    /// <summary>
    /// Linear scan that skips null saves and saves without data; returns null when no GUID matches.
    /// </summary>
    public NPCSpotSave GetSpotSave(ObjectSpotData spotData)
    {
        foreach (var npcSpotSave in npcSpots)
        {
            if (npcSpotSave == null || npcSpotSave.Data == null)
                continue;

            if (npcSpotSave.Data.GetGuid() == spotData.GetGuid())
                return npcSpotSave;
        }
        return null;
    }

    /// <summary>
    /// Room handlers are attached only for the length of one level load and removed in
    /// OnAllRoomsLoaded, so they never stack across loads.
    /// </summary>
    private void OnLoadNewLevel()
    {
        IsLoadingLevel = true;
        DALevelManager.singleton.onRoomLoaded += OnRoomLoaded;
        DALevelManager.singleton.onAllRoomsLoaded += OnAllRoomsLoaded; 
    }

    /// <summary>
    /// Order matters: dialogs are chosen and deduplicated before spawning, and the registrations
    /// are cleared last so the next room starts empty.
    /// </summary>
    private void OnRoomLoaded(RoomData room)
    {
        EnsureDialogsHaveNotSameSpeakers();
        SpawnDialogs();
        currentSpotsInRoom.Clear();
    }

    private void OnAllRoomsLoaded()
    {
        IsLoadingLevel = false;
        DALevelManager.singleton.onRoomLoaded -= OnRoomLoaded;
        DALevelManager.singleton.onAllRoomsLoaded -= OnAllRoomsLoaded;
    }

    /// <summary>
    /// Repeats until no two chosen dialogs share a speaker. Each conflict swaps one dialog: its
    /// current dialog is disabled on its spot and the spot chooses again. A spot left with no
    /// dialog is dropped from the list. The scan restarts after every change because the speaker
    /// sets have changed.
    /// </summary>
    private void EnsureDialogsHaveNotSameSpeakers()
    {
        FillChoosedDialogs();
        var loopAgain = true;

        while (loopAgain)
        {
            loopAgain = false;
            for (int i = 0; i < currentChoosedDialogs.Count; i++)
            {
                var currentDialog = currentChoosedDialogs[i];
                var sameSpeakersDials = new HashSet<ChoosedDialog>();
                FillDialogsWithSameSpeakers(currentDialog, ref sameSpeakersDials);
                if (sameSpeakersDials.Count > 0)
                {
                    sameSpeakersDials.Add(currentDialog);
                    var dialogWithLowestOrRandomPriority = GetLowestPriorityOrRandomDialog(sameSpeakersDials);
                    dialogWithLowestOrRandomPriority.spot.AddDisableDialog(dialogWithLowestOrRandomPriority.spot.CurrentDialog);
                    dialogWithLowestOrRandomPriority.spot.ChooseDialog();

                    if (dialogWithLowestOrRandomPriority.spot.CurrentDialog == null)
                    {
                        currentChoosedDialogs.Remove(dialogWithLowestOrRandomPriority);
                    }
                    else
                    {
                        // The spot's dialog changed, so its speaker set must be rebuilt before the
                        // next comparison.
                        dialogWithLowestOrRandomPriority.UpdateParticipant();
                    }

                    loopAgain = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only spots that end up with a dialog get an entry, so every ChoosedDialog has a non-null
    /// CurrentDialog.
    /// </summary>
    private void FillChoosedDialogs()
    {
        currentChoosedDialogs = new List<ChoosedDialog>();
        foreach (var spot in currentSpotsInRoom)
        {
            spot.ChooseDialog();
            if (spot.CurrentDialog != null)
            {
                var choosedDialog = new ChoosedDialog(spot);
                currentChoosedDialogs.Add(choosedDialog);
            }
        }
    }

    /// <summary>
    /// The death character is filtered out of the other dialog's speakers, so sharing only that
    /// character is not a conflict. Example: {X, death} against {death} gives an empty
    /// intersection, while {X, death} against {X} conflicts.
    /// </summary>
    private void FillDialogsWithSameSpeakers(ChoosedDialog dialog, ref HashSet<ChoosedDialog> sameSpeakersDials)
    {
        foreach (var speaker in currentChoosedDialogs)
        {
            if (speaker == dialog)
                continue;

            var commonSpeakers = speaker.speakers
                    .Where(speak => speak.characterName != deathCharacter.characterName)
                    .Intersect(dialog.speakers);

            if (commonSpeakers.Count() > 0)
            {
                sameSpeakersDials.Add(speaker);
            }
        }
    }

    /// <summary>
    /// Lowest priority is tracked separately for normal dialogs and for every other type, and any
    /// non-normal group wins. Example: normal at priority 1 and a non-normal at priority 5 returns
    /// the non-normal one. Ties are broken with Random.Range, whose integer upper bound is
    /// exclusive.
    /// </summary>
    private ChoosedDialog GetLowestPriorityOrRandomDialog(HashSet<ChoosedDialog> dialogs)
    {
        int lowestPriorityNormal = int.MaxValue;
        int lowestPriorityNext = int.MaxValue;
        List<ChoosedDialog> lowestPriorityDialogsNormal = new List<ChoosedDialog>();
        List<ChoosedDialog> lowestPriorityDialogsNext = new List<ChoosedDialog>();
        foreach (var dialog in dialogs)
        {
            var currentPriority = dialog.spot.CurrentDialog.priority;
            // lowestDialogs refers to one of the two lists, so the Clear and Add below change that
            // list directly. lowestPriority is a copy, so the matching field is written back
            // explicitly.
            List<ChoosedDialog> lowestDialogs = dialog.spot.CurrentDialog.dialogType == SelectableDialogData.EDialogType.normal ? lowestPriorityDialogsNormal : lowestPriorityDialogsNext;
            int lowestPriority = dialog.spot.CurrentDialog.dialogType == SelectableDialogData.EDialogType.normal ? lowestPriorityNormal : lowestPriorityNext;

            if (lowestDialogs.Count == 0 || currentPriority < lowestPriority)
            {
                lowestDialogs.Clear();
                lowestDialogs.Add(dialog);
                if (dialog.spot.CurrentDialog.dialogType == SelectableDialogData.EDialogType.normal)
                { 
                    lowestPriorityNormal = currentPriority;
                }
                else 
                {
                    lowestPriorityNext = currentPriority;
                }
                
            }
            else if (currentPriority == lowestPriority)
            {
                lowestDialogs.Add(dialog);
            }
        }
        if (lowestPriorityDialogsNext.Count > 0)
        {
            return lowestPriorityDialogsNext[UnityEngine.Random.Range(0, lowestPriorityDialogsNext.Count)];
        }
        return lowestPriorityDialogsNormal[UnityEngine.Random.Range(0, lowestPriorityDialogsNormal.Count)];
    }

    private void SpawnDialogs()
    {
        foreach (var spot in currentSpotsInRoom)
        {
            spot.SpawnCurrentObject();
        }
    }

    private void EnableSpots(bool enable)
    {
        foreach (var spotSave in npcSpots)
        {
            if (enable)
                spotSave.OnEnable();
            else
                spotSave.OnDisable();
        }
    }

    /// <summary>
    /// Drops saves whose data asset no longer resolves and logs their save id. The i-- keeps the
    /// index on the element that moved into the removed slot.
    /// </summary>
    private void CheckIfWorkerGuideQuestAreCorrect()
    {
        for (int i = 0; i < npcSpots.Count; i++)
        {
            if (npcSpots[i] != null && npcSpots[i].Data == null)
            {
                string saveDataId = string.IsNullOrEmpty(npcSpots[i].SaveDataID) ? "<NULL>" : npcSpots[i].SaveDataID;
                MagicDebug.DebugLogError("ObjectSpotManager : Remove entry with empty data (save_data = " + saveDataId, null);
                npcSpots.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Saves are disabled before the list is cleared so the old entries get OnDisable. The list is
    /// then rebuilt from persistent data, missing spots are added, dead entries are pruned, and
    /// everything is enabled again.
    /// </summary>
    public void ApplySavedNPCSpots()
    {
        EnableSpots(false);
        npcSpots.Clear();

        var persistentNPCSpots = PersistentGameData.instance.GetNPCSpots();

        if (persistentNPCSpots != null)
            persistentNPCSpots.CopyToCustomEnumerable(ref npcSpots);
        CreateSpotsFromData();
        CheckIfWorkerGuideQuestAreCorrect();
        EnableSpots(true);
    }

    /// <summary>
    /// A spot paired with the set of participants in its current dialog. UpdateParticipant must be
    /// called whenever the spot's CurrentDialog changes, and it needs that dialog to be non-null.
    /// </summary>
    public class ChoosedDialog
    {
        public NPCSpotBehavior spot;
        public HashSet<CharacterDialogData> speakers = new HashSet<CharacterDialogData>();

        public ChoosedDialog(NPCSpotBehavior spot)
        {
            this.spot = spot;
            UpdateParticipant();
        }

        public void UpdateParticipant()
        {
            speakers.Clear();
            spot.CurrentDialog.FillParticipants(ref speakers);
        }
    }
}
