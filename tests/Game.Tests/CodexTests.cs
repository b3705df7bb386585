/*
 * Drives the game from the lobby with input lines sent to GameHost, and checks two menus. The
 * first is the pause menu's guide, where a locked entry is listed but skipped by vertical
 * navigation. The second is the encyclopedia opened at its keeper, whose eight active curse cards
 * all show their lock until the UnlockAllCurses cheat. Both menus are fetched by name from
 * UIModuleManager and inspected through their child components.
 */
using System.Linq;
using Host;
using Magic.UI;
using TMPro;
using UnityEngine;
using Xunit;

public class CodexTests
{
    [Fact]
    public void TheGuideSkipsItsLockedEntryAndTheEncyclopediaShowsOnlyUnlockedCursesWhenItsKeeperIsAsked()
    {
        LobbyTests.InLobby();
        GameHost.Input("Pause");
        // Two tab steps bring the guide into view, which the assertion below checks.
        GameHost.Input("UINext");
        GameHost.Input("UINext");
        PauseMenu pause = (PauseMenu)UIModuleManager.singleton.GetModule("PauseMenu");
        WorkerGuideUI guide = pause.GetComponentInChildren<WorkerGuideUI>();
        Assert.True(guide.IsDisplay);
        // The run started unlocked the first entry; five cleared runs are still wanted for the second.
        Assert.Equal(new[] { "Runs", "Locked", "Controls" }, guide.itemListHolder.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        Assert.Equal(ContractsData.GuideEntry.IGEntryTitle, guide.itemText.Term);
        // One step moves from the first entry straight to the open one; the locked entry between
        // them never takes the selection.
        GameHost.Input("-UIVertical");
        Assert.Equal(ContractsData.OpenGuideEntry.IGEntryTitle, guide.itemText.Term);
        // Pause again closes the menu so the player can walk.
        GameHost.Input("Pause");

        LobbyTests.Walk(Lobby.EncyclopediaX);
        GameHost.Input("Interact");
        EncyclopediaModuleUI encyclopedia = (EncyclopediaModuleUI)UIModuleManager.singleton.GetModule("Encyclopedia");
        Assert.True(encyclopedia.IsDisplay);
        // Only active cards count; inactive children of the folder are left out.
        CurseCardUI[] cards = encyclopedia.curseFolder.GetComponentsInChildren<CurseCardUI>().Where(c => c.gameObject.activeSelf).ToArray();
        Assert.Equal(8, cards.Length);
        Assert.All(cards, c => Assert.True(c.lockVisual.activeSelf));
        GameHost.Input("UICancel");
        Assert.False(encyclopedia.IsDisplay);

        GameHost.Input("cheat UnlockAllCurses");
        // Interact reopens the encyclopedia, and the same module instance is read again after the
        // cheat.
        GameHost.Input("Interact");
        // The first card must match the first bonus curse of the first branch of the current
        // curses list.
        CursesList.CursesSubGroup branch = CursesSettings.Instance.currentCursesList.branchesCurses[0];
        cards = encyclopedia.curseFolder.GetComponentsInChildren<CurseCardUI>().Where(c => c.gameObject.activeSelf).ToArray();
        Assert.False(cards[0].lockVisual.activeSelf);
        Assert.Equal(branch.bonusCurses[0].inGameName, cards[0].curseTitle.Term);
    }
}
