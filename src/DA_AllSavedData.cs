/*
 * Root saved data for this game: three save slots of DA_GameplayDatasSave plus one shared
 * DAInGameOptions record appended after the base data. Writes and reads go through the base
 * class's sequential WriteNextSaveData and ReadNextSaveData, so the options must be written after
 * the base content and read back from that same position.
 */
using System;
using UnityEngine;

public class DA_AllSavedData : MultiSlotSavedData
{
    DAInGameOptions inGameOptions;
    public override int SlotCount => 3;
    public override Type SaveSlotDataType => typeof(DA_GameplayDatasSave);
    public DAInGameOptions InGameOptions { get => inGameOptions ?? (inGameOptions = new DAInGameOptions()); private set => inGameOptions = value; }

    public override void FillSaveDataContainer()
    {
        base.FillSaveDataContainer();

        if (InGameOptions == null) InGameOptions = new DAInGameOptions();
        WriteNextSaveData(InGameOptions);
    }

    public override void FillSystemSaveDataContainer(SystemSaveData systemDataToSave)
    {
        // CurrentSlot is held at -1 while the system data is filled, then restored to its previous
        // value.
        int rememberCurSlot = CurrentSlot;
        CurrentSlot = -1;

        base.FillSaveDataContainer();

        if (InGameOptions == null) InGameOptions = new DAInGameOptions();
        WriteNextSaveData(InGameOptions);

        CurrentSlot = rememberCurSlot;
    }
    protected override void EffectiveReadSaveData()
    {
        base.EffectiveReadSaveData();

        DAInGameOptions inGameOpt = ReadNextSaveData<DAInGameOptions>();
        // A missing options record falls back to a fresh default one.
        if (inGameOpt == null) inGameOpt = new DAInGameOptions();
        InGameOptions = inGameOpt;
    }
}
