/*
 * At the first player spawn after CheckSave, grants the achievement if neededDialog has already
 * been read. The handler then unsubscribes, so the check runs once per hook.
 */
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using MagicPlatform;
using UnityEngine;
using UnityEngine.Events;

public class FinishSpecificQuestAchievement : GameRunEventAchievement
{
    /// <summary>
    /// Its read state in DialogManager is the only condition tested.
    /// </summary>
    public DialogData neededDialog;
    public override void CheckSave()
    {
        PlayerSpawner.ToDoOnFirstPlayerSpawn += EffectiveCheckSave;
    }

    public void EffectiveCheckSave(UserControllableSimple user)
    {
        if (DialogManager.singleton.IsDialogRead(neededDialog))
        {
            this.hasPassedFilters = true;
            AchievementManager.singleton.CheckAchievement(this.myAchUniqueName);
        }

        PlayerSpawner.ToDoOnFirstPlayerSpawn -= EffectiveCheckSave;
    }
}
