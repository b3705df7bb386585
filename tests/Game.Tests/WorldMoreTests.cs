/*
 * Plays parts of a run room by room. In the traps room it uses a lever, a zip line and a timed
 * platform. The forge's secret room keeps its prop unbreakable until the player enters. In the
 * mini boss room it checks where the camera aims and how its clip planes are set.
 */
using Host;
using Magic.RoomEditor;
using UnityEngine;
using Xunit;

public class WorldMoreTests : RunPlay
{
    [Fact]
    public void InTheTrapRoomALeverOpensItsDoorAZipLineCarriesThePlayerUpAndATimedPlatformHoldsItThenDropsIt()
    {
        StartRun();
        PlayerDeathApprenticeControllableController player = ToFloor("Traps");
        KeyDoorBehaviour door = Object.FindObjectOfType<KeyDoorBehaviour>();
        Type("Horizontal 30", "Interact", "Horizontal 30", "Interact");
        Assert.True(door.col.enabled);

        Type("-Horizontal 110");
        Assert.True(RideZipLine() > 8.5f);

        Type("-Horizontal 120", "Jump 20", "wait 20");
        TimedPlatformBehaviour platform = Object.FindObjectOfType<TimedPlatformBehaviour>();
        Assert.True(platform.platformCollider.enabled);
        Assert.True(player.groundCheck.IsGrounded);
        Assert.Equal(platform.platformCollider.bounds.max.y, player.transform.position.y, 2);
        // Waits one step at a time, up to 240, and stops as soon as the platform's collider is
        // switched off, rather than waiting a fixed time.
        for (int i = 0; i < 240 && platform.platformCollider.enabled; i++)
        {
            Type("wait 1");
        }
        Type("wait 60");
        // With the platform gone, the player ends on the ground at y 0.
        Assert.Equal(0f, player.transform.position.y, 1);
    }

    [Fact]
    public void TheForgeRoomsDoorLeadsToItsSecretRoomWhosePropBreaksOnlyOnceThePlayerIsIn()
    {
        StartRun();
        Type("cheat GoToLevelForge", "wait 300");
        ClassicHealthManager prop = Object.FindObjectOfType<SecretRoomGPESecurity>().healthManager;
        // Before the player enters the secret room, the prop can't take damage.
        Assert.False(prop.CanLooseLife);

        Type("-Horizontal 50", "Interact", "wait 120");
        Assert.Equal(RunRooms.SecretRoomY, Player.transform.position.y, 1);
        Assert.True(prop.CanLooseLife);
        Type("-Horizontal 30", "Attack", "wait 18", "Attack", "wait 30", "Attack", "wait 30");
        Assert.True(prop.IsDead);
    }

    [Fact]
    public void OnceTheMiniBossRoomsCameraZoneIsClearTheCameraIsDrawnTowardTheBoss()
    {
        PlayerDeathApprenticeControllableController player = StartRun();
        Type("cheat GoToLevelMiniBoss", "wait 300");
        Assert.Equal(RunData.MiniBossRoom, Object.FindObjectOfType<RoomData>().gameObject.scene.name);
        // The target is the midpoint between the player and the boss: a player at x 2 and a boss
        // at x 12 give 7.
        Assert.Equal((player.transform.position.x + RunRooms.MiniBossX) / 2f, ClassicPlayerCamera.singleton.GetCamTarget().x, 2);
        // The main camera's planes are kept at their world depths, from the foreground on.
        Camera main = Camera.main;
        // Example: with the foreground at 0 and the camera at z -10, the near plane is max(0.1,
        // 10) - 0.02 = 9.98 and the far plane is 110.
        Assert.Equal(Mathf.Max(0.1f, CameraWorldClipPlanes.singleton.foreground - main.transform.position.z) - 0.02f, main.nearClipPlane, 3);
        Assert.Equal(100f - main.transform.position.z, main.farClipPlane, 3);
    }
}
