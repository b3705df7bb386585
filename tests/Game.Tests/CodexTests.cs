using System.Linq;
using Host;
using Magic.Gameplay.GameRunEvents;
using Magic.UI;
using Rewired;
using UnityEngine;
using Xunit;

public class CodexTests
{
    [Fact]
    public void TheInsightOpensTheGuideOnItsEntryAndBrowsingSkipsTheLockedOne()
    {
        ContractsTests.Boot();
        WorkerGuideManager.singleton.ApplySavedData();
        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        GameHost.Frames(2);
        Assert.True(WorkerGuideInsightManager.singleton.insightUI.IsDisplay);

        GameHost.Press("Select");
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        WorkerGuideUI guide = Object.FindObjectOfType<WorkerGuideUI>();
        Assert.True(pause.IsPaused);
        Assert.True(guide.IsDisplay);
        Assert.Equal(ContractsData.GuideEntry.IGEntryTitle, guide.itemText.Term);
        WorkerGuideEntryItemUI[] rows = guide.itemListHolder.GetComponentsInChildren<WorkerGuideEntryItemUI>();
        Assert.Equal(CodexScene.LockedEntryTerm, rows.Single(r => r.associatedEntry == ContractsData.LockedGuideEntry).text.Term);

        ReInput.SetAxis(RewiredActions.UIVertical, -1f);
        GameHost.Frame();
        ReInput.SetAxis(RewiredActions.UIVertical, 0f);
        GameHost.Frames(10);
        Assert.Equal(ContractsData.OpenGuideEntry.IGEntryTitle, guide.itemText.Term);
    }

    [Fact]
    public void TheEncyclopediaNPCOpensTheCurseCardsWithLockedOnesShownLockedAndClosesBackToThePlayer()
    {
        ContractsTests.Boot();
        EncyclopediaNPC npc = CodexScene.EncyclopediaKeeper(Vector3.zero);
        CursesList.CursesSubGroup branch = CursesSettings.Instance.currentCursesList.branchesCurses[0];
        UnlockedItemManager.singleton.AddUnlockedCurse(branch.bonusCurses[0].CurseDescriptorIndex);
        Assert.False(UnlockedItemManager.singleton.IsCurseUnlocked(branch.bonusCurses[1].CurseDescriptorIndex));
        GameHost.Frames(2);
        GameHost.Press("Interact");
        EncyclopediaModuleUI encyclopedia = (EncyclopediaModuleUI)UIModuleManager.singleton.GetModule("Encyclopedia");
        Assert.True(encyclopedia.IsDisplay);
        Assert.False(npc.inputListener.enabled);
        CurseCardUI[] cards = encyclopedia.curseFolder.GetComponentsInChildren<CurseCardUI>().Where(c => c.gameObject.activeSelf).ToArray();
        Assert.Equal(8, cards.Length);
        Assert.False(cards[0].lockVisual.activeSelf);
        Assert.Equal(branch.bonusCurses[0].inGameName, cards[0].curseTitle.Term);
        Assert.True(cards[1].lockVisual.activeSelf);

        GameHost.Press("UICancel");
        Assert.False(encyclopedia.IsDisplay);
        Assert.True(npc.inputListener.enabled);
        Assert.False(((PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu")).DisableInput);
    }
}
