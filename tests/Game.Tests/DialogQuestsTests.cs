/*
 * Follows the lobby's quest dialogs. The keeper's talk is read once and then stays silent. The
 * spot NPC's CurrentDialog switches from its chatter to an all-heard dialog once both chatters are
 * read and the lobby reloads. A bubble talker starts when the player enters its zone. The
 * contractor tells its quest lines and then its chatter after visits to its menu at 10 gold.
 */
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
        // DialogManager now records the keeper's talk as read, which the spot's quest dialog
        // depends on.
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
        // Reloading the lobby makes the spot choose its dialog again, now with both chatters read.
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

        // At 10 gold the contractor tells a line after each visit to its menu: its two quest dialogs, either first, then its chatter.
        LobbyTests.Walk(Lobby.ContractorX);
        foreach (string line in new[] { "cheat SpawnPickable " + EconomyScene.SoulBagKey, "wait 240" })
        {
            GameHost.Input(line);
        }
        Assert.Equal(10, EconomyTests.Gold);
        // One slot per menu visit: two quest lines, then the chatter.
        string[] told = new string[3];
        for (int i = 0; i < told.Length; i++)
        {
            GameHost.Input("Interact");
            GameHost.Input("UICancel");
            // Polls up to 15 times for either a line in the box or the first displayed bubble's
            // term, whichever shows. told[i] stays null if nothing appears.
            for (int wait = 0; wait < 15 && told[i] == null; wait++)
            {
                GameHost.Input("wait 10");
                told[i] = box.IsDialogActive() ? box.CurrentLine.line : Object.FindObjectsOfType<BubbleDialogUI>().Where(b => b.IsDisplay).Select(b => b.dialogText.Term).FirstOrDefault();
            }
            foreach (string line in new[] { "wait 60", "Validate", "wait 120" })
            {
                GameHost.Input(line);
            }
        }
        // Sorted so the two quest lines match whichever came first.
        Assert.Equal(new[] { "Back again", "Rich now" }, told.Take(2).OrderBy(t => t));
        Assert.Contains(told[2], new[] { "Come again", "Good luck" });
    }
}
