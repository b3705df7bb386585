/*
 * Per-slot gameplay save for this game, holding one player data entry plus curse tree, forge
 * transform and persistent game data. FillDatas asks the run, curse, persistent and forge
 * singletons to write their state. ApplyDatas asks the same four to read it back, in the same
 * order. The before-save and after-load hooks forward to whichever nested saves are not null.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay;
using Sirenix.Serialization;
using System;
using static CursesManager;
using static ForgeSettings;

[Serializable]
public class DA_GameplayDatasSave : BasicGameplaySlotData
{
    public override int DefaultPlayerDataCount => 1;
    public override Type PlayerDataDataType => typeof(DeathApPlayerData.DeathApData);

    public CurseTreeSave curseTreeSave;
    public ForgeWeaponTransformSave forgeWeaponTransfomrSave;
    public PersistentGameData.AllData persistantData = new PersistentGameData.AllData();

    public DA_GameplayDatasSave() : base()
    {
        persistantData = new PersistentGameData.AllData();
        // contracts is cleared after construction, so a new slot starts with a null contracts
        // list.
        persistantData.contracts = null;
    }

    public override void OnAfterLoad()
    {
        base.OnAfterLoad();

        if (curseTreeSave != null)
            curseTreeSave.OnAfterLoad();

        if (persistantData != null)
            persistantData.OnAfterLoad();
    }

    public override void FillDatas()
    {
        base.FillDatas();
        SingletonNoEdit<GameRunManager>.singleton.FillDataToSave();
        SingletonMagic<CursesManager>.singleton.FillDataToSave();
        PersistentGameData.instance.FillDataToSave();
        ForgeSettings.Instance.FillDataToSave();
    }

    public override void OnBeforeSave()
    {
        // Only the slot currently in use prepares its data for saving; other slots return before
        // any hook runs, including the base one.
        if (!IsCurrentSlotSave)
            return;

        base.OnBeforeSave();

        if (curseTreeSave != null)
            curseTreeSave.OnBeforeSave();

        if (persistantData != null)
            persistantData.OnBeforeSave();
    }

    public override void ApplyDatas()
    {
        base.ApplyDatas();

        SingletonNoEdit<GameRunManager>.singleton.ApplyLoadedData();
        SingletonMagic<CursesManager>.singleton.ApplyLoadedData();
        PersistentGameData.instance.ApplyLoadedData();
        ForgeSettings.Instance.ApplyLoadedData();
    }
}
