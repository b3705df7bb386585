using System.Collections.Generic;
using Host;
using Magic.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    private static GameObject BootInRoom()
    {
        GameHost.Boot(StartTests.NewDataPath());
        // The title screen is left behind, as once a game is started.
        FirstScene.Splash.gameObject.SetActive(false);
        TestRoom.Build();
        WorldElements.EnsureManagers();
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        GameHost.Frames(5);
        return player;
    }

    [Fact]
    public void LeverPressedWithInteractUnlocksItsKeyDoor()
    {
        GameObject player = BootInRoom();
        LeverBehaviour lever = WorldElements.Lever(new Vector3(0f, 1f, 0f), 2);
        KeyDoorBehaviour door = WorldElements.KeyDoor(new Vector3(8f, 1f, 0f), 2);
        GameHost.Frames(2);

        player.transform.position = new Vector3(8f, 0f, 0f);
        GameHost.Frames(2);
        GameHost.Press("Interact");
        Assert.False(door.col.enabled);

        player.transform.position = new Vector3(0f, 0f, 0f);
        GameHost.Frames(2);
        GameHost.Press("Interact");
        player.transform.position = new Vector3(8f, 0f, 0f);
        GameHost.Frames(2);
        GameHost.Press("Interact");
        Assert.True(door.col.enabled);
    }

    [Fact]
    public void CameraFollowsThePlayerAndIsDrawnTowardTheBossWhileItsInfluenceIsOn()
    {
        BootInRoom();
        ClassicPlayerCamera camera = ClassicPlayerCamera.singleton;
        BossInfluenceCamOnTrigger boss = WorldCamera.BossInfluence(new Vector3(10f, 0f, 0f), 1f);
        Screen.SetResolution(1440, 1080, false);
        GameHost.Frames(120);
        Assert.InRange(camera.transform.position.x, -1.01f, 1.01f);

        boss.ReceiveEvent(WorldCamera.Activation());
        GameHost.Frames(180);
        Assert.Equal(5f, camera.GetCamTarget().x, 3);
        Assert.InRange(camera.transform.position.x, 3.9f, 5f);
        Assert.Equal(-5.5f, camera.GetCineLocalPosition().z, 3);

        Screen.SetResolution(1920, 1080, false);
        GameHost.Frame();
        Assert.Equal(0f, camera.GetCineLocalPosition().z, 3);

        boss.ReceiveEvent(WorldCamera.Activation());
        GameHost.Frames(180);
        Assert.Equal(0f, camera.GetCamTarget().x, 3);
    }

    [Fact]
    public void LinkButtonSubmittedOpensItsUrl()
    {
        GameHost.Boot(StartTests.NewDataPath());
        Button link = WorldLinks.Link("Discord", "https://example.org/community", Object.FindObjectOfType<Canvas>().transform);
        EventSystem.current.SetSelectedGameObject(link.gameObject);

        GameHost.Press("UIValidate");

        Assert.Equal("https://example.org/community", Application.LastOpenedURL);
    }

    [Fact]
    public void NpcTalksWhenInteractedWithAndItsLinesAdvanceOnEachPress()
    {
        GameObject player = BootInRoom();
        CharacterDialogData keeper = WorldDialogs.Speaker("Keeper");
        SelectableDialogData talk = WorldDialogs.Dialog<SelectableDialogData>("KeeperTalk", keeper, "Hello", "Goodbye");
        DialogManagerUI box = WorldDialogs.EnsureDialogUI(talk);
        NPCDialogManagerBehaviour npc = WorldDialogs.Npc("Keeper", new Vector3(1f, 1f, 0f), talk);
        UserControllableSimple user = player.GetComponent<UserControllableSimple>();
        GameHost.Frames(2);

        GameHost.Press("Interact");
        Assert.True(npc.DialogInProgress);
        Assert.True(user.Statemachine.IsStateActive("Wait"));
        Assert.Equal("Hello", box.CurrentLine.line);

        GameHost.Frames(60);
        GameHost.Press("Validate");
        Assert.Equal("Goodbye", box.CurrentLine.line);
        GameHost.Frames(60);
        GameHost.Press("Validate");

        Assert.False(npc.DialogInProgress);
        Assert.True(DialogManager.singleton.IsDialogRead(talk));
        Assert.True(user.Statemachine.IsStateActive("NormalMovement"));
        GameHost.Press("Interact");
        Assert.False(box.IsDialogActive());
    }

    [Fact]
    public void TimedDoorAlternatesItsOpenAndClosedPhases()
    {
        GameHost.Boot(StartTests.NewDataPath());
        TimedDoorBehaviour door = WorldElements.TimedDoor(Vector3.zero, 0.5f, 1f, true);
        Collider2D collider = door.doorCollider;

        GameHost.Frames(25);
        Assert.True(collider.enabled);
        GameHost.Frames(10);
        Assert.False(collider.enabled);
        Assert.False(door.doorSprite.enabled);
        GameHost.Frames(50);
        Assert.False(collider.enabled);
        GameHost.Frames(15);
        Assert.True(collider.enabled);
    }
}
