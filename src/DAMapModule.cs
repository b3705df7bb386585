using Magic.Gameplay;
using UnityEngine;

/// <summary>
/// A map menu that shows the full map, or a no-map window in RestRoom, in Lobby, or when
/// forceHideMap is set for the first player's controller. noAvalaible remembers which one was shown
/// so HideUI undoes it.
/// </summary>
public class DAMapModule : Magic.UI.UIModule
{
    public HandleBool forceHideMap = new HandleBool(false, "Force hide map", typeof(DAMapModule));

    public DAMapHandler mapHandler;
    public GameObject noAvailableWindow;

    bool noAvalaible = false;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // PlayerData.instance must be a DeathApPlayerData here, or levels is null.
        var levels = PlayerData.instance as DeathApPlayerData;
        string lastLvl = levels.GetCurrentLevel();

        if (lastLvl != "RestRoom" && lastLvl != "Lobby" && !forceHideMap.GetValue(PlayerSpawner.GetFirstPlayer().controller))
        {
            mapHandler.SetDisplayToFullMap();
            noAvailableWindow.SetActive(false);
            noAvalaible = false;
        }
        else
        {
            noAvailableWindow.SetActive(true);
            noAvalaible = true;
        }
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

        if (noAvalaible)
        {
            noAvailableWindow.SetActive(false);
        }
        else
        {
            mapHandler.SetDisplayToNoMap();
        }
    }
}
