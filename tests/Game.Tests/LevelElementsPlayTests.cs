using Host;
using Xunit;

/// <summary>Level elements played from the start: a shortcut and its return point, and the forge's secret room.</summary>
public class LevelElementsPlayTests : RunPlay
{
    [Fact]
    public void AShortcutTeleportsWaitsThenItsReturnPointTakesThePlayerBack()
    {
        StartRun();
        // The forge room's statue (x 9) unlocked on the way, then called from the room's middle.
        Type("cheat GoToLevelForge", "wait 300", "Horizontal 70", "-Horizontal 80", "wait 30");
        float from = Player.transform.position.x;
        Type("OpenShortcut+Vertical 30 Validate");
        Assert.Equal(9f, Player.transform.position.x, 1);
        Assert.True(Player.Statemachine.IsStateActive("Wait"));
        Type("wait 120", "-Horizontal 20", "OpenShortcut+-Vertical 30 Validate", "wait 120");
        Assert.Equal(from, Player.transform.position.x, 1);
    }

    [Fact]
    public void InTheSecretRoomTenGoldBuysAnimaTheBrokenPropAndTheHitWallLetThePlayerByAndTheFlowerHurts()
    {
        StartRun();
        Type("cheat GoToLevelForge", "wait 300", "-Horizontal 50", "Interact", "wait 120");
        AnimaManager anima = Player.GetComponent<AnimaManager>();
        Type("cheat SpawnPickable " + EconomyScene.SoulBagKey, "cheat SpawnPickable Soul", "cheat SpawnPickable Soul", "cheat SpawnPickable Soul", "cheat SpawnPickable Soul", "wait 420", "Horizontal 25", "Interact", "wait 120");
        Assert.Equal(0, anima.AnimaCount);
        Type("cheat SpawnPickable Soul", "wait 300", "Interact", "wait 120");
        Assert.Equal(1, anima.AnimaCount);

        Type("-Horizontal 55", "Attack", "wait 18", "Attack", "wait 30", "Attack", "wait 30", "-Horizontal 20");
        Assert.True(Player.transform.position.x < RunRooms.SecretPropX - 0.5f);
        // Through the door that a dash breaks, then the flower struck from beside it.
        Type("-Horizontal 25", "-Horizontal 3", "Skill", "wait 40", "Horizontal 8", "Attack", "wait 60");
        Assert.True(Player.healthManager.CurrentLife < Player.healthManager.CurrentMaxLife);
        // Flowered again, struck again: each explosion hurts.
        for (int i = 0; i < 2; i++)
        {
            float life = Player.healthManager.CurrentLife;
            Type("wait 180", "Attack", "wait 60");
            Assert.True(Player.healthManager.CurrentLife < life);
        }
        // The door opened by Interact, then the wall, hit, falls out of the way.
        Type("-Horizontal 15", "Interact", "wait 60", "-Horizontal 20", "Attack", "wait 60", "-Horizontal 20");
        Assert.True(Player.transform.position.x < -9.5f);
    }
}
