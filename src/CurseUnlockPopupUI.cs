/*
 * Holds two Unity components. CurseUnlockPopupUI counts a list of curse type values into four
 * slots and shows the matching items. Once displayed, it hides itself after duration seconds of
 * unscaled time and runs its open and close GameActions around that. DialogManager keeps one
 * SelectableDialogInstance per dialog UniqueID for the current run. On Start it rebuilds these
 * from saved instances, then adds new instances for selectable DialogData not yet present, and it
 * passes read, selected and run-end events on to the matching instance.
 */
using Magic;
using Magic.Helpers;
using Magic.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CurseUnlockPopupUI : UIModule
{
    /// <summary>
    /// Indexed by slot and parallel to curseTypeCounter. SetCurseToDisplay uses slots 0 to 3, so
    /// both arrays need an entry for every slot that receives a count.
    /// </summary>
    public GameObject[] curseTypeItem;
    public TextMeshProUGUI[] curseTypeCounter;

    public GameAction[] openPopUpActions;
    public GameAction[] closePopUpActions;

    /// <summary>
    /// Seconds the popup stays open. Update counts it down with unscaled time, so it still runs out
    /// while Time.timeScale is zero.
    /// </summary>
    public float duration = 2f;
    private bool open;
    private float timer;

    /// <summary>
    /// Each value is shifted up by one to find its slot, so values -1 to 2 map to slots 0 to 3. For
    /// example, [0, 0, -1] gives a count of 2 in slot 1 and 1 in slot 0, and slots 2 and 3 stay
    /// hidden. An empty list leaves every item hidden, and a value outside -1 to 2 indexes past the
    /// four-slot array and throws.
    /// </summary>
    public void SetCurseToDisplay(List<int> cursesToUnlock)
    {
        // Every item is hidden first, so a slot shown by an earlier call stays hidden unless this
        // call counts something for it.
        for(int i = 0; i < curseTypeItem.Length; i++)
        {
            curseTypeItem[i].SetActive(false);
        }

        int[] typesCount = new int[4];
        for(int i = 0; i < cursesToUnlock.Count; i++)
        {
            typesCount[cursesToUnlock[i]+ 1]++;
        }

        for(int i = 0; i < typesCount.Length; i++)
        {
            if(typesCount[i] > 0)
            {
                curseTypeItem[i].SetActive(true);
                curseTypeCounter[i].SetText(typesCount[i].ToString());
            }
        }
    }

    /// <summary>
    /// The countdown restarts on every display, so showing the popup again while it is open gives
    /// it a full duration again.
    /// </summary>
    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        open = true;
        timer = duration;

        for(int i = 0; i < openPopUpActions.Length; i++)
        {
            openPopUpActions[i].Action(this);
        }
    }
    public void Update()
    {
        if (open)
        {
            timer -= Time.unscaledDeltaTime;
            // The popup is hidden before the close actions run, and open is cleared last so this
            // branch runs once per display.
            if (timer < 0)
            {
                HideUI(false);
                for (int i = 0; i < closePopUpActions.Length; i++)
                {
                    closePopUpActions[i].Action(this);
                }
                open = false;
            }
        }
    }


}

public class DialogManager : SingletonNoEdit<DialogManager>
{
    // Liste de données de dialogues qui définit tout ce qui est disponible ce run
    public DialogDataList allDialogData;

    // toutes les données de dialogues du run en cours
    public IReadOnlyCollection<SelectableDialogInstance> CurrentDialogs
    {
        // These are the values of the dictionary keyed by UniqueID. It holds only selectable
        // dialogs, because CreateDialogsFromData creates no instance for any other DialogData.
        get { return currentDialogsInstances.Values; }
    }

    public DialogData LastDialogRead { get; private set; }
    public DialogData LastDialogSelected { get; private set; }

    public NPCDialogManagerBehaviour CurrentPlayingDialog { get; set; }

    public List<GameAction> onReadDialog = new List<GameAction>();

    void Start()
    {
        ApplySavedDialogQuests();

        Magic.Gameplay.GameRunEvents.GameRunManager.singleton.RegisterOnGameRunState(OnGameRunState, true);
    }

    private void OnDestroy()
    {
        // The null-conditional skips unregistering when the run manager singleton no longer
        // exists.
        SingletonNoEdit<Magic.Gameplay.GameRunEvents.GameRunManager>.singleton?.RegisterOnGameRunState(OnGameRunState, false);
    }

    private Dictionary<int, SelectableDialogInstance> currentDialogsInstances = new Dictionary<int, SelectableDialogInstance>();

    /// <summary>
    /// Records the dialog as LastDialogRead and notifies its instance if one exists. Then it runs
    /// the dialog's own read actions, followed by the shared onReadDialog list.
    /// </summary>
    public void OnDialogRead(DialogData dialogData)
    {
        LastDialogRead = dialogData;

        SelectableDialogInstance dialogInst = null;

        if (currentDialogsInstances.TryGetValue(dialogData.UniqueID, out dialogInst))
        {
            dialogInst.OnDialogRead();
        }

        dialogData?.onReadGameActions?.Execute(this);
        onReadDialog?.Execute(this);

        // On arrête le comportement spawné, pour éviter qu'il fasse encore quelque chose 
        if (dialogInst != null && dialogInst.Data.stopUpdateOnUnspawned == false)
            dialogInst.Data.updatableActionsOnSpawned?.StopAll(this);
    }

    public void OnDialogSelected(SelectableDialogData data)
    {
        LastDialogSelected = data;

        SelectableDialogInstance dialogInst = null;

        if (currentDialogsInstances.TryGetValue(data.UniqueID, out dialogInst))
        {
            dialogInst.OnDialogSelected();
        }

        data.onSelectedGameActions?.Execute(this);
    }

    /// <summary>
    /// Returns false both for a null argument and for an ID that has no instance, logging an error
    /// in each case. A false result therefore does not prove the dialog exists and is unread, and
    /// IsDialogPossible behaves the same way.
    /// </summary>
    public bool IsDialogRead(DialogData dialogData)
    {
        if (dialogData == null)
        {
            MagicDebug.DebugLogError("Can't check if null dialog is read !");
            return false;
        }

        SelectableDialogInstance dialogInst = null;

        if (currentDialogsInstances.TryGetValue(dialogData.UniqueID, out dialogInst))
        {
            return dialogInst.IsDialogRead;
        }

        MagicDebug.DebugLogError(string.Format("Can't find selectable dialog instance for dialog data ID {0}. ", dialogData.UniqueID), dialogData);
        return false;
    }

    public bool IsDialogPossible(DialogData dialogData)
    {
        if (dialogData == null)
        {
            MagicDebug.DebugLogError("Can't check if null dialog is possible !");
            return false;
        }

        SelectableDialogInstance dialogInst = null;

        if (currentDialogsInstances.TryGetValue(dialogData.UniqueID, out dialogInst))
        {
            return dialogInst.CanSelectDialog();
        }

        MagicDebug.DebugLogError(string.Format("Can't find dialog quest for dialog data ID {0}. ", dialogData.UniqueID), dialogData);
        return false;
    }

    /// <summary>
    /// Saved instances are added first and CreateDialogsFromData skips IDs already present, so
    /// saved state takes priority over a new instance with the same ID. Null entries, entries
    /// without data and repeated IDs are logged and skipped, and each instance that is kept gets
    /// started.
    /// </summary>
    public void ApplySavedDialogQuests()
    {
        ClearCurrentDialogs();

        var savedDialogInstances = PersistentGameData.instance.GetDialogQuests();

        // Si pas de sauvegarde, on créé les dialogues de zéro 
        if (savedDialogInstances == null)
        {
            currentDialogsInstances = new Dictionary<int, SelectableDialogInstance>();
        }
        // Sinon, on utilise les dialogues sauvegardés
        else
        {
            foreach (SelectableDialogInstance dialog in savedDialogInstances)
            {
                if (dialog == null || dialog.Data == null)
                {
                    MagicDebug.DebugLogError("[DIALOG]There is a dialog null, or a dialog without data in save. Skipping it.");
                    continue;
                }

                if (currentDialogsInstances.ContainsKey(dialog.Data.UniqueID))
                {
                    MagicDebug.DebugLogError("[DIALOG]There is multiples dialogs with the same ID ! Click Check All IDs button in DialogDataList !", dialog.Data);
                    continue;
                }

                currentDialogsInstances.Add(dialog.Data.UniqueID, dialog);
                dialog.Start();

            }
        }

        // dans tous les cas, on créé également les dialogues qui ont pu être ajoutés depuis, avec Unlock
        CreateDialogsFromData();
    }

    /// <summary>
    /// Arrête tous les dialogues en cours
    /// </summary>
    private void ClearCurrentDialogs()
    {
        if (currentDialogsInstances == null)
            return;

        // on arrête tous les dialogues
        foreach (var dialog in currentDialogsInstances.Values)
        {
            dialog.Stop();
        }
        currentDialogsInstances.Clear();
    }

    /// <summary>
    /// Only SelectableDialogData gets an instance. Other DialogData is skipped, so IsDialogRead and
    /// IsDialogPossible log an error and return false for it.
    /// </summary>
    private void CreateDialogsFromData()
    {
        foreach (DialogData data in allDialogData.all)
        {
            if (data == null)
                continue;

            if (currentDialogsInstances.ContainsKey(data.UniqueID))
                continue;

            // Si c'est un dialogue selectionnable, on instancie la quête dessus
            if (data is SelectableDialogData selectableData)
            {
                SelectableDialogInstance instance = selectableData.CreateInstance() as SelectableDialogInstance;
                currentDialogsInstances.Add(data.UniqueID, instance);
                instance.Start();
            }
        }
    }

    private void OnGameRunState(Magic.Gameplay.GameRunEvents.GameRunManager.EGameRunState oldState,
        Magic.Gameplay.GameRunEvents.GameRunManager.EGameRunState newState)
    {
        // Only a change to Loss or Victory calls OnRunEnd on every instance; other state changes
        // are ignored.
        if (newState == Magic.Gameplay.GameRunEvents.GameRunManager.EGameRunState.Loss ||
            newState == Magic.Gameplay.GameRunEvents.GameRunManager.EGameRunState.Victory)
        {
            var values = currentDialogsInstances.Values;
            foreach(var dialogInst in values)
            {
                dialogInst.OnRunEnd();
            }
        }
    }
}
