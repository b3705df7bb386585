using System.Linq;
using Host;
using Magic.RoomEditor;
using UnityEngine;
using Xunit;

/// <summary>The title, the saves, the options, the pause menu, the credits and the report form, from the start.</summary>
public class TitleAndSavesTests : RunPlay
{
    [Fact]
    public void ASaveMadeOnTheFightFloorReloadsOnThatFloor()
    {
        StartRun();
        ToFloor("Fight");
        string room = Object.FindObjectOfType<RoomData>().gameObject.scene.name;
        Assert.Contains(room, RunData.FightRooms);
        Type("Pause", "wait 2", "UIVertical", "UIValidate", "UIValidate", "wait 180", "Jump", "UIValidate", "wait 30", "UIValidate", "wait 600");
        Assert.Equal(room, Object.FindObjectOfType<RoomData>().gameObject.scene.name);
    }
}
