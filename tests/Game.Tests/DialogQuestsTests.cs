using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

public class DialogQuestsTests
{
    private static GameObject BootInRoom()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        // The title menu is left behind as once a game is started: play input, not menu input.
        FirstScene.Splash.gameObject.SetActive(false);
        DAPauseManager.singleton.EnableMenuInputRule(false);
        TestRoom.Build();
        GameObject player = EconomyPlayer.Spawn(Vector3.zero);
        GameHost.Frames(3);
        return player;
    }

    [Fact]
    public void TheContractorOpensItsMenuAndAfterItTellsItsQuestDialogOnlyOnceItsGoldCheckHolds()
    {
        BootInRoom();
        CharacterDialogData speaker = WorldDialogs.Speaker("Contractor");
        QuestDialogData rich = DialogQuests.GoldQuestDialog("Contractor_Rich", speaker, "Rich now", 5);
        DialogQuests.Contractor(Vector3.zero, rich);
        ContractorUI menu = (ContractorUI)UIModuleManager.singleton.GetModule("ContractorUI");
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        DialogManagerUI box = DialogManagerUI.singleton;
        EconomyTests.SetGold(5);
        GameHost.Frames(2);

        GameHost.Press("Interact");
        Assert.True(menu.IsDisplay);
        Assert.True(pause.DisableInput);
        GameHost.Press("UICancel");
        GameHost.Frames(2);
        Assert.False(menu.IsDisplay);
        Assert.False(pause.DisableInput);
        Assert.False(box.IsDialogActive());

        PlayerData.instance.IncrementCollectibleCount(0, CollectibleType.GOLD, 1);
        GameHost.Frames(2);
        GameHost.Press("Interact");
        Assert.True(menu.IsDisplay);
        GameHost.Press("UICancel");
        GameHost.Frames(2);
        Assert.True(box.IsDialogActive());
        Assert.Equal("Rich now", box.CurrentLine.line);
    }

    [Fact]
    public void TimedUnlockQuestsOfALevelSucceedOrFailWhenTheirRunTimeIsReachedAndKeepTheLevelLockedUntilAllSucceed()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        DALevelManagerData.DALevelInfo world = DALevelManager.Instance.data.levelList[0];
        world.unlockQuest.unlockType = DALevelManagerData.UnlockQuest.UnlockType.Quest;
        world.unlockQuest.unlockQuests.Add(DialogQuests.TimerUnlock("Unlock_Survive", 3f, true));
        world.unlockQuest.unlockQuests.Add(DialogQuests.TimerUnlock("Unlock_TimeLimit", 600f, false));
        GameHost.Press("Jump");
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 2);
        GameHost.Press("UIValidate");
        GameHost.Frames(60 * 16);

        UnlockLevelQuest[] quests = DA_GameRunManager.singleton.UnlockLevelQuests.ToArray();
        Assert.Equal(2, quests.Length);
        Assert.All(quests, q => Assert.Equal(RunData.WorldName, q.AssociatedLevelName));
        Assert.True(DA_GameRunManager.singleton.CurrentRunTimer > 3f);
        Assert.Equal(UnlockLevelQuest.EState.SUCCESS, quests[0].CurrenteState);
        Assert.Equal(UnlockLevelQuest.EState.IN_PROGRESS, quests[1].CurrenteState);
        Assert.False(world.IsLevelUnlocked());

        DA_GameRunManager.singleton.IncreaseRunTime(600f);
        Assert.Equal(UnlockLevelQuest.EState.FAILED, quests[1].CurrenteState);
        Assert.Equal(UnlockLevelQuest.EState.SUCCESS, quests[0].CurrenteState);
        Assert.False(world.IsLevelUnlocked());
    }

    [Fact]
    public void ABubbleDialogStartsInItsZoneAdvancesByItselfAndEndsOnSkip()
    {
        GameObject player = BootInRoom();
        CharacterDialogData keeper = WorldDialogs.Speaker("Keeper");
        SelectableDialogData talk = WorldDialogs.Dialog<SelectableDialogData>("Bubble_Talk", keeper, "One", "Two");
        talk.dialogFormat = DialogData.EDialogFormat.Bubble;
        WorldDialogs.EnsureDialogUI(talk);
        player.transform.position = new Vector3(20f, 0f, 0f);
        NPCDialogManagerBehaviour npc = DialogQuests.BubbleNpc(Vector3.zero, talk, 1f);
        Transform holder = npc.bubbleDialogBehaviour.bubblesHolder.transform;
        GameHost.Frames(3);
        Assert.False(npc.DialogInProgress);

        player.transform.position = new Vector3(1f, 0f, 0f);
        GameHost.Frames(3);
        Assert.True(npc.DialogInProgress);
        Assert.True(DialogManagerUI.singleton.IsInBubbleDialog);
        Assert.Equal(new[] { "One" }, Shown(holder));

        GameHost.Frames(60);
        Assert.Equal(new[] { "One", "Two" }, Shown(holder));

        GameHost.Press("Validate");
        Assert.False(npc.DialogInProgress);
        Assert.False(DialogManagerUI.singleton.IsInBubbleDialog);
        Assert.True(DialogManager.singleton.IsDialogRead(talk));
        Assert.Empty(Shown(holder));
    }

    private static string[] Shown(Transform holder)
    {
        return holder.GetComponentsInChildren<BubbleDialogUI>().Where(b => b.IsDisplay).Select(b => b.dialogText.Term).ToArray();
    }
}
