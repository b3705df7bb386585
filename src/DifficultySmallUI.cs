/*
 * Shows the saved difficulty's localized title when opened, or the easy mode title when easy mode
 * is enabled in persistent data.
 */
using I2.Loc;

using Magic;

public class DifficultySmallUI : Magic.UI.UIModule
{
    public Localize tile;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        DifficultySystemData.Difficulty diff = DifficultySystemManager.singleton.data.GetDifficulty(PersistentGameData.instance.allData.currentDifficultyIndex);
        tile.Term = PersistentGameData.instance.allData.easyModeEnabled?DifficultySystemManager.singleton.data.easyModeData.title : diff.difficultyTitleTerm;
    }
}
