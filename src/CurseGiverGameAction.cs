/*
 * A game action that looks up the pause menu module by its configured name and opens the curse
 * menu. It passes that menu an index built from the current room, the level seed and the level
 * index, with a callback that does nothing on close. Action stores the menu and the level index in
 * fields before GetRandomIndex reads them, so this order matters.
 */
using DefaultNamespace;
using DefaultNamespace.General;
using UnityEngine;

public class CurseGiverGameAction : GameAction
{
    #region Public Fields

    public string pauseMenuName = "PauseMenu";

    #endregion



    #region Private Fields

    private int levelIndex;

    private PauseMenu pauseMenu;

    #endregion



    #region Public Methods

    public override void Action(MonoBehaviour actionCaller)
    {
        pauseMenu = Magic.UI.UIModuleManager.singleton.GetModule(pauseMenuName) as PauseMenu;

        // With no level manager, levelIndex keeps its value from an earlier call, which is 0 at
        // first.
        if (DALevelManager.singleton)
        {
            levelIndex = DALevelManager.Instance.GetCurrentLevelIndex();
        }

        pauseMenu.OpenCurseMenu(GetRandomIndex(), OnMenuClose);
    }

    #endregion



    #region Protected Methods

    /// <summary>
    /// Sums the room's graph index, the level seed and the stored level index. For example, room 3,
    /// seed 100 and level 2 give 105. A null room, or no LevelManager, adds 0 for that term.
    /// </summary>
    protected virtual int GetRandomIndex()
    {
        var levelSeed = LevelManager.singleton ? LevelManager.singleton.GetCurrentLevelSeed() : 0;

        var roomData = PlayerSpawner.GetFirstPlayer().roomChange.myRoom;

        return (roomData == null ? 0 : roomData.runtimeIndexInGraph) + levelSeed + levelIndex;
    }

    #endregion



    #region Private Methods

    private void OnMenuClose(bool cancel, bool hasMalus, CursesList.CurseRerollInfo rerollInfo)
    {
    }

    #endregion
}
