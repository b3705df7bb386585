/*
 * Once player data exists, this shows the available-book container, hides the disabled one and
 * removes disableBookFlag, only one time per component instance. It calls
 * DeathApPlayerData.Instance.GetDeathApPlayerData during that setup and again each time the
 * missing-book dialog ends.
 */
using UnityEngine;
using Magic.Data;
using Magic.MagicGenerator;
using GimActions;
using Magic.Packages.MagicSpawnableEntities.Runtime.Controller;
using Magic.Packages.MagicSpawnableEntities.Runtime.Controller.Attack;
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class BookAvailabilityManager : MagicBehavior
{
    public GameObject bookAvailableContainer;
    public GameObject bookDisableContainer;

    public GameObject missingBookDialog;
    public NPCDialogBehaviour missingDialogBhv;

    public Flag disableBookFlag;



    /// <summary>
    /// Cleared after the first Update that finds PlayerData.instance set, so the setup block never
    /// repeats, even across disable and enable.
    /// </summary>
    bool needInit = true;

    public void OnEnable()
    {
        // The null check lets the component run without a dialog, and OnDisable unsubscribes under
        // the same check.
        if(missingDialogBhv)
            missingDialogBhv.DialogEndEvent += MissingBookDialogDone;
    }

    public void OnDisable()
    {
        if(missingDialogBhv)
            missingDialogBhv.DialogEndEvent -= MissingBookDialogDone;
    }


    public void Update()
    {
        if(needInit && PlayerData.instance != null)
        {
            DeathApPlayerData.Instance.GetDeathApPlayerData();
            bookAvailableContainer.SetActive(true);
            bookDisableContainer.SetActive(false);

            GlobalFlagsHandler.singleton.RemoveFlag(disableBookFlag);
            needInit = false;
        }
    }

    public void MissingBookDialogDone()
    {
        DeathApPlayerData.Instance.GetDeathApPlayerData();
    }

    protected override void LinkAllDependencies()
    {
    }

}
