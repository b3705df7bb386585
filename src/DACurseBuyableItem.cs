/*
 * Extends the discountable item so that a successful purchase opens the pause menu's curse screen.
 * The outcome is reported through OnCurseTook: (false, false) right away when the purchase fails,
 * and (true, true) once the curse menu closes. The index passed to the menu is the sum of the
 * level seed, the player's current room index, the stored level index and the shop level, so the
 * same values always give the same index.
 */
using System;
using DefaultNamespace.General;
using Magic.UI;
using UnityEngine;

public class DACurseBuyableItem : DABuyableItem
{
    [HideInInspector]
    public Action<bool, bool> OnCurseTook;
    int levelIndex = 0;

    public override bool BuyItem(UserControllableSimple user, bool checkPrice = true, bool justLooted = true)
    {
        bool bought = base.BuyItem(user, checkPrice, justLooted);

        if (bought)
        {
            OpenCurseMenu();
            return bought;
        }

        OnCurseTook?.Invoke(false, false);
        return bought;
    }

    public void OpenCurseMenu()
    {
        var pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;

        // When no level manager exists, levelIndex keeps its previous value, which starts at 0.
        if (DALevelManager.singleton)
            levelIndex = DALevelManager.Instance.GetCurrentLevelIndex();

        pauseMenu.OpenCurseMenu(GetRandomIndex(), OnMenuClose);
    }

    private void OnMenuClose(bool arg1, bool arg2, CursesList.CurseRerollInfo rerollInfo)
    {
        OnCurseTook?.Invoke(true, true);
    }

    protected virtual int GetRandomIndex()
    {
        int seed = SingletonMagic<LevelManager>.singleton ? SingletonMagic<LevelManager>.singleton.GetCurrentLevelSeed() : 0;

        Magic.RoomEditor.RoomData roomData = PlayerSpawner.GetFirstPlayer().roomChange.myRoom;
        int roomIndex = roomData == null ? 0 : roomData.runtimeIndexInGraph;

        // Example: seed 1000, room 3, level index 2 and shop level 1 give 1006. The menu receives
        // this raw sum, not a value clamped to any range.
        return roomIndex + seed + levelIndex + DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel;
    }
}
