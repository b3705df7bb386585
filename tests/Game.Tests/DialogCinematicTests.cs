/*
 * Checks dialogs and cinematics during play: the boss fight's versus and last-words lines, the
 * contractor's chatter bubbles, the keeper's one-time talk and gift, and the first room's tutorial
 * bubbles. Box is the DialogManagerUI singleton, read for the current line and for whether a
 * dialog is running. Bubbles gathers the text of every displayed bubble dialog. Each test moves
 * with input lines and waits, then asserts what the dialog and the UI show.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Magic.UI;
using UnityEngine;
using Xunit;

public class DialogCinematicTests : RunPlay
{
    private static DialogManagerUI Box => DialogManagerUI.singleton;

    private static IEnumerable<string> Bubbles()
    {
        // Only displayed bubbles are kept, and each one's text is read from the TMP_Text on its
        // dialogText object.
        return Object.FindObjectsOfType<BubbleDialogUI>().Where(b => b.IsDisplay).Select(b => b.dialogText.GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void ALaterBossFightHasItsVersusDialogTheBarHidesAtThePlayersDeathAndTheOutroTellsTheBossLastWordsWithThePlayerHidden()
    {
        StartRun();
        // Loads the boss world, waits, and walks right into the versus dialog.
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60");
        Assert.Equal("Boss/Versus1", Box.CurrentLine.line);
        // The boss speaks: its side, the left, is lit.
        Animator versus = Object.FindObjectOfType<BossVersusScreenUI>().versusTalkAnimator;
        Assert.True(versus.GetBool("Left"));
        Assert.False(versus.GetBool("Right"));
        Type("Validate", "wait 30", "Validate", "wait 60");
        // The intro's last signal placed the player for the fight.
        Assert.Equal(7f, Player.transform.position.x, 1);
        Type("Horizontal 50");
        // The player stands still through up to 20 waits of 60 until it dies.
        for (int i = 0; i < 20 && !Player.GetComponent<ClassicHealthManager>().IsDead; i++)
        {
            Type("wait 60");
        }
        Type("wait 120");
        Assert.True(UIModuleManager.singleton.GetModule(DeathAndBoss.DeathScreenKey).IsDisplay);
        Assert.False(BossUIBehaviour.lifeBarModule.IsDisplay);

        // These lines leave the death screen and reach the lobby before the elevator starts
        // another run.
        Type("Cancel", "Validate", "wait 300", "Validate", "wait 180");
        LobbyTests.TakeElevator();
        Type("cheat LoadWorldBoss", "wait 700", "Horizontal 40", "wait 60");
        // On the second meeting, the boss opens with a different line.
        Assert.Equal("Boss/Again1", Box.CurrentLine.line);
        Type("Validate", "wait 30", "Validate", "wait 60", "Horizontal 50");
        // Ten attack rounds are expected to beat the boss and bring on its last words.
        for (int i = 0; i < 10; i++)
        {
            Type("Attack", "wait 20");
        }
        Type("wait 60");
        Assert.Equal("Boss/LastWords", Box.CurrentLine.line);
        GameObject renderer = Player.anim.GetCurrentRendererObject();
        // The player's renderer is hidden while the last words play and is shown again once the
        // dialog ends.
        Assert.False(renderer.activeSelf);
        Type("Validate", "wait 120");
        Assert.False(Box.IsDialogActive());
        Assert.True(renderer.activeSelf);
        Assert.Equal(BossFightBehaviour.BossFightState.None, Object.FindObjectOfType<BossFightBehaviour>().CurrentState);
        // The time boss is beaten: the pause menu shows the artefacts.
        Assert.True(PersistentGameData.instance.allData.hasBeattenTimeBoss);
        Type("Pause");
        Assert.True(((GameMenu)UIModuleManager.singleton.GetModule("GameMenu")).artifactInfoHolder.activeSelf);
    }

    [Fact]
    public void TheKeeperReadOnceIsSilentInTheNextLobbyWhereItsGiftLiesAndTheContractorDrawsItsChatter()
    {
        LobbyTests.InLobby();
        // Before the keeper is read (after it, the contractor's checked quest dialog comes first).
        LobbyTests.Walk(Lobby.ContractorX);
        Type("Interact", "UICancel", "wait 30");
        string chatter = Assert.Single(Bubbles());
        // Either chatter line may come, so both are accepted.
        Assert.Contains(chatter, new[] { "Come again", "Good luck" });

        LobbyTests.Walk(Lobby.KeeperX);
        Type("Interact", "wait 60", "Validate", "wait 60", "Validate");
        // No gold yet: reading the keeper does not give its gift.
        Assert.Equal(0, EconomyTests.Gold);
        Type("cheat LoadWorld Lobby", "wait 360");
        LobbyTests.Walk(Lobby.KeeperX);
        Type("Interact");
        Assert.False(Box.IsDialogActive());
        // In the next lobby the keeper stays silent, and one soul bag's value of gold has been
        // collected.
        Assert.Equal(EconomyScene.SoulBagValue, EconomyTests.Gold);
    }

    [Fact]
    public void TheFirstRoomsTutorialGreetsThenAnswersAJumpADashAndAWaitAndLeavesAtTheExit()
    {
        StartRun();
        // Each bubble answers the action just done, and the long wait with no input brings the
        // idle line.
        Type("-Horizontal 50", "wait 10");
        Assert.Contains("Hello! Try a jump and a dash.", Bubbles());
        Type("wait 150", "Jump", "wait 60");
        Assert.Contains("Nice jump!", Bubbles());
        Type("wait 150", "-Horizontal 5", "Skill", "wait 60");
        Assert.Contains("Nice dash!", Bubbles());
        Type("wait 420");
        Assert.Contains("Take your time.", Bubbles());
        ProofOfConceptDialogBehavior tutorial = Object.FindObjectOfType<ProofOfConceptDialogBehavior>();
        // Walking right past the exit disables the tutorial object.
        Type("Horizontal 160", "wait 60");
        Assert.False(tutorial.gameObject.activeSelf);
    }
}
