/*
 * Runs an NPC spot that picks a dialog and spawns what that dialog names. After the base start
 * decides whether the spot may spawn, ChooseDialog fills CurrentDialog. It first tries the
 * highest-priority authorized dialogs that are possible, and otherwise draws from a weighted
 * random list. CurrentObjectToSpawn reads its asset from that dialog. Once spawned, the object is
 * positioned and handed the dialog, its spawn actions start, and OnDisable stops the updatable
 * ones.
 */
using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class NPCSpotBehavior : ObjectSpotBehavior<NPCSpotData>
{
    public override MagicAsset CurrentObjectToSpawn
    {
        get
        {
            if (!CanSpawnObject)
                return null;

            return CurrentDialog?.toSpawnOnSlot;
        }
    }

    public SelectableDialogData CurrentDialog { get; private set; }

    private void OnDisable()
    {
        CurrentDialog?.updatableActionsOnSpawned?.StopAll(this);
    }

    protected override void OnStartAfterAFrame()
    {
        // Clearing all choice state first keeps a restart from reusing a dialog picked earlier, or
        // dialogs disabled through AddDisableDialog.
        disableDialogs.Clear();
        possibleMainDialogs.Clear();
        CurrentDialog = null;

        base.OnStartAfterAFrame();

        if (!CanSpawnObject)
            return;

        // While a level is loading, the spot only registers with the manager and returns, without
        // choosing a dialog or spawning.
        if (ObjectSpotManager.singleton.IsLoadingLevel)
        {
            ObjectSpotManager.singleton.RegisterCurrentLevelNPCSpot(this);
            return;
        }
        
        ChooseDialog();
        SpawnCurrentObject();
    }
    
    public void ChooseDialog()
    {
        CurrentDialog = null;

        CheckForceDialog();
        if (CurrentDialog != null)
            return;

        if (!CanSpawnObject)
            return;

        if (this.SpotSave == null)
        {
            MagicDebug.DebugLogError("[NPC SPOT] Cannot found associate spot to given data : " + Data.name + ".", this);
            return;
        }
        
        // Possible authorized dialogs take precedence; the random list is used only when none of
        // them qualifies.
        FillDialogsWithHighestPriority();

        if (possibleMainDialogs.Count > 0)
        {
            ChooseMainDialog();
        }
        else
        {
            ChooseRandomDialog();
        }
    }

    public void AddDisableDialog(SelectableDialogData dialogData) => disableDialogs.Add(dialogData);

    private List<SelectableDialogData> possibleMainDialogs = new List<SelectableDialogData>();
    private List<SelectableDialogData> disableDialogs = new List<SelectableDialogData>();
    /// <summary>
    /// Keeps only the dialogs that share the top priority, among those that are not null, not
    /// disabled on this spot, and possible for the dialog manager. With priorities 2, 5, 5 and 3,
    /// the list ends up holding the two 5s. Starting from int.MinValue means the first valid dialog
    /// always gets in.
    /// </summary>
    private void FillDialogsWithHighestPriority()
    {
        possibleMainDialogs.Clear();

        int highestPriority = int.MinValue;

        // Fill all dialog with highest priority 
        foreach (SelectableDialogData dial in Data.authorizedDialogs)
        {
            if (dial == null)
            {
                MagicDebug.DebugLogError("Null dialog in " + Data.name + " spot.", Data);
                continue;
            }

            if (disableDialogs.Contains(dial))
                continue;

            if (!DialogManager.singleton.IsDialogPossible(dial))
                continue;

            if (dial.priority > highestPriority)
            {
                highestPriority = dial.priority;
                possibleMainDialogs.Clear();
                possibleMainDialogs.Add(dial);
            }
            else if (dial.priority == highestPriority)
                possibleMainDialogs.Add(dial);
        }
    }
    
    private void ChooseMainDialog()
    {
        // Each top-priority dialog is equally likely, since the int overload of Random.Range
        // excludes the upper bound.
        CurrentDialog = possibleMainDialogs[Random.Range(0, possibleMainDialogs.Count)];
    }
    
    private void ChooseRandomDialog()
    {
        // Without a random list, CurrentDialog stays null and nothing spawns.
        if (Data.randomDialogs.randomL != null)
        {
            CYVATRARandom rdm = new CYVATRARandom(true, this.GetInstanceID());

            Data.randomDialogs.RefreshContainerWithCurrentModifier();

            // Draws up to 250 times until a dialog is accepted. Each draw refreshes the weights,
            // takes the candidate assets using a seed from rdm, and picks one of them uniformly. A
            // drawn dialog is rejected when this spot has disabled it or its disabling flags hold,
            // so if all 250 draws are rejected, CurrentDialog ends up null.
            for (int i = 0; (CurrentDialog == null) && (i < 250); i++)
            {
                var Assets = new List<ObjectAndWeight>();


                Data.randomDialogs.randomL.RefreshRandomListWeight();
                Data.randomDialogs.randomL.GetAssetToSpawn(randomSeeded: rdm.GetSeededRandom(), out Assets, true);
                if (Assets.Count > 0)
                {
                    int index = Random.Range(0, Assets.Count);
                    CurrentDialog = (Assets[index] as DialogDataAndWeight).item as SelectableDialogData;
                }

                if (CurrentDialog != null)
                {
                    if (disableDialogs.Contains(CurrentDialog) || (CurrentDialog.disablingDialogByFlag != null && CurrentDialog.disablingDialogByFlag.HasDisablingFlagValid()))
                    {
                        CurrentDialog = null;
                    }
                }
            }

            Data.randomDialogs.randomL.RenitTemporaryDisable();
            Data.randomDialogs.randomL.RefreshRandomList();
        }
    }
    
    #region Overrides of ObjectSpotBehavior<NPCSpotData>

    protected override void SpawnOnTargetObject()
    {
        SetDialogInfosToSpawnedDialog(targetNPC);
    }

    protected override void SpawnOnSlotPos(GameObject spawnedObj)
    {
        SetupToInGameTargetPos(spawnedObj);

        SetDialogInfosToSpawnedDialog(spawnedObj);
    }

    private void SetDialogInfosToSpawnedDialog(GameObject spawnedDialog)
    {
        // Without a MagicCustomController the method returns early, so the dialog is not marked as
        // selected and no spawn actions run.
        var customController = spawnedDialog.GetComponentInChildren<MagicCustomController>();

        if (customController == null)
        {
            MagicDebug.DebugLogError("[NPC SPOT]There is no MagicCustomController on spawned object " + spawnedDialog?.name + "!", spawnedDialog);
            return;
        }

        NPCDialogManagerBehaviour dialogBehavior = null;
        if (customController.TryGetSpecificBehavior(out dialogBehavior))
        {
            dialogBehavior.SetDialog(CurrentDialog);
        }
        else
        {
            MagicDebug.DebugLogError("[NPC SPOT]Spawned dialog " + spawnedDialog?.name + " has no NPCDialogBehavior... Try a Auto Fix dependencies on the toSpawn object", spawnedDialog);
        }
        
        // These steps still run when no NPCDialogManagerBehaviour was found; in that case the
        // actions receive a null behaviour.
        if (CurrentDialog != null)
            DialogManager.singleton.OnDialogSelected(CurrentDialog);
        CurrentDialog?.onSpawnedActions?.Execute(dialogBehavior);
        CurrentDialog?.updatableActionsOnSpawned?.StartAll(dialogBehavior);
    }

    private void SetupToInGameTargetPos(GameObject spawnedDialog)
    {
        Transform parent = this.transform;

        // CurrentDialog is non-null here, since spawning only proceeds when it supplied the asset.
        // The target lookup is limited to the detector's room when a roomDetector exists. If no
        // target is found, the object falls back to this spot's transform.
        if (CurrentDialog.hasSpecificPosition)
        {
            var inGameTarget = SingletonMagic<InGamePositionTargetManager>.singleton.GetTargetByName(CurrentDialog.inGameTargetName, roomDetector != null, roomDetector ? roomDetector.myRoom : null);

            if (inGameTarget == null)
            {
                MagicDebug.DebugLogError($"[NPC SPOT]Can't find InGame target named {CurrentDialog.inGameTargetName} for {Data.name} in {CurrentDialog.name}", CurrentDialog);
            }

            parent = inGameTarget ? inGameTarget.transform : this.transform;
        }

        spawnedDialog.transform.SetParent(parent);

        // Reparenting first and then zeroing the local position puts the object exactly on the
        // chosen parent.
        spawnedDialog.transform.localPosition = Vector3.zero;
    }

    #endregion
    #region ForceDialog

    private void CheckForceDialog()
    {
    }

    #endregion
}
