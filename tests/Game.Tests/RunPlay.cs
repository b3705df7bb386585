using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// A test that plays from the start by typed lines only, with its own data folder (removed at the
/// end): the title, the first slot, and the elevators to the run's floors.
/// </summary>
public abstract class RunPlay : IDisposable
{
    private readonly string data = StartTests.NewDataPath();

    public void Dispose()
    {
        Directory.Delete(data, true);
    }

    protected static void Type(params string[] lines)
    {
        foreach (string line in lines)
        {
            GameHost.Input(line);
        }
    }

    /// <summary>The achievement shown unlocked by the store.</summary>
    protected static bool Unlocked(string achievement)
    {
        return new Steamworks.Data.Achievement("ACH_" + achievement).State;
    }

    protected static PlayerDeathApprenticeControllableController Player => (PlayerDeathApprenticeControllableController)PlayerSpawner.GetFirstPlayer();

    /// <summary>Title screen, Play, the first (empty) slot: the run's first room.</summary>
    protected PlayerDeathApprenticeControllableController StartRun()
    {
        Boot();
        Type("Jump", "UIValidate", "wait 120", "UIValidate", "wait 960");
        return Player;
    }

    protected void Boot()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(data);
    }

    /// <summary>Walks from the arrival to the room's elevator and opens its floor menu.</summary>
    protected static void OpenElevator()
    {
        Type("Horizontal 105", "Interact", "wait 90");
    }

    protected static string SelectedCard()
    {
        return EventSystem.current.currentSelectedGameObject.GetComponent<ElevatorSelectionCardUI>().title.Term;
    }

    /// <summary>Takes the elevator to the card of the category, shown on the menu, and comes out on the next floor.</summary>
    protected static PlayerDeathApprenticeControllableController ToFloor(string category)
    {
        OpenElevator();
        for (int i = 0; i < 3 && SelectedCard() != category; i++)
        {
            Type("-UIVertical");
        }
        Type("UIValidate", "wait 600");
        return Player;
    }

    /// <summary>Until done, or 80 rounds: steps toward the nearest living enemy, as a player sees it, and strikes.</summary>
    protected static void FightUntil(Func<bool> done)
    {
        for (int i = 0; i < 80 && !done(); i++)
        {
            ClassicHealthManager enemy = UnityEngine.Object.FindObjectsOfType<ClassicHealthManager>().Where(h => !h.IsDead && h.GetComponent<MagicCustomController>()?.controllerType == "Enemy").OrderBy(h => Mathf.Abs(h.transform.position.x - Player.transform.position.x)).FirstOrDefault();
            float toEnemy = enemy == null ? 0f : enemy.transform.position.x - Player.transform.position.x;
            Type((toEnemy < 0f ? "-" : "") + "Horizontal " + (Mathf.Abs(toEnemy) > 1.5f ? 10 : 1), "Attack", "wait 15");
        }
    }

    /// <summary>Holds up under a zip line until it carries the player, then waits out the ride and the fall; the highest point reached.</summary>
    protected static float RideZipLine()
    {
        Type("Vertical 100");
        Assert.True(Player.Statemachine.IsStateActive("Zipline"));
        float top = 0f;
        for (int i = 0; i < 300 && !(Player.Statemachine.IsStateActive("NormalMovement") && Player.groundCheck.IsGrounded); i++)
        {
            Type("wait 1");
            top = Mathf.Max(top, Player.transform.position.y);
        }
        return top;
    }
}
