/*
 * Checks the interaction prompt count at a run's start and after walking away. It then polls the
 * cinematic black bars through the lobby's cinematic until both the cinematic and the bars have
 * ended.
 */
using System.Linq;
using Magic.UI;
using UnityEngine;
using Xunit;

/// <summary>HUD classes that the canvas and the UI list hold, seen acting in play.</summary>
public class JoinedUiTests : RunPlay
{
    private static int Prompts()
    {
        // A prompt counts only if it is displayed and also active in the hierarchy, so one under
        // an inactive parent is skipped.
        return Object.FindObjectsOfType<DAInputListenerUI>().Count(p => p.IsDisplay && p.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ThePromptShowsNearAnInteractionPointAndTheBlackBarsFrameTheLobbyCinematic()
    {
        StartRun();
        Assert.Equal(1, Prompts());
        Type("-Horizontal 50", "wait 30");
        Assert.Equal(0, Prompts());

        Type("cheat LoadWorld Lobby");
        UIModule bars = UIModuleManager.singleton.GetModule(nameof(CinematicBlackBarUI));
        bool framed = false;
        // Polls every 5 frames, for at most 300 frames, until the cinematic and the bars are on
        // together.
        for (int i = 0; i < 60 && !framed; i++)
        {
            Type("wait 5");
            framed = CinematicManager.isInCinematic && bars.IsDisplay;
        }
        Assert.True(framed);
        Type("wait 200");
        Assert.False(CinematicManager.isInCinematic);
        Assert.False(bars.IsDisplay);
    }
}
