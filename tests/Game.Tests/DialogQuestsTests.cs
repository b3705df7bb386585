using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

public class DialogQuestsTests
{
    [Fact]
    public void TheKeeperTalksTheSpotChoosesItsQuestDialogOnlyOnceBothChattersAreReadAndTheBubbleTalkerStartsInItsZone()
    {
        LobbyTests.InLobby();
        DialogManagerUI box = DialogManagerUI.singleton;
        LobbyTests.Walk(Lobby.KeeperX);
        GameHost.Input("Interact");
        Assert.Equal("Hello", box.CurrentLine.line);
        foreach (string line in new[] { "wait 60", "Validate", "wait 60", "Validate" })
        {
            GameHost.Input(line);
        }
        Assert.True(DialogManager.singleton.IsDialogRead(DialogQuests.KeeperTalk));
        GameHost.Input("Interact");
        Assert.False(box.IsDialogActive());

        // The quest dialog wants the spot's chatter read too: the spot chose its chatter.
        LobbyTests.Walk(Lobby.SpotX);
        Assert.Same(DialogQuests.SpotTalk, Object.FindObjectsOfType<NPCSpotBehavior>().Single(s => s.Data == DialogQuests.LobbySpot).CurrentDialog);
        GameHost.Input("Interact");
        Assert.Equal("Welcome back", box.CurrentLine.line);
        GameHost.Input("wait 60");
        GameHost.Input("Validate");
        foreach (string line in new[] { "cheat LoadWorld Lobby", "wait 360" })
        {
            GameHost.Input(line);
        }
        LobbyTests.Walk(Lobby.SpotX);
        Assert.Same(DialogQuests.AllHeard, Object.FindObjectsOfType<NPCSpotBehavior>().Single(s => s.Data == DialogQuests.LobbySpot).CurrentDialog);
        GameHost.Input("Interact");
        Assert.Equal("All heard", box.CurrentLine.line);
        GameHost.Input("wait 60");
        GameHost.Input("Validate");

        LobbyTests.Walk(Lobby.BubbleX);
        Assert.True(box.IsInBubbleDialog);
        Assert.Contains("One", Object.FindObjectsOfType<BubbleDialogUI>().Where(b => b.IsDisplay).Select(b => b.dialogText.Term));
    }
}
