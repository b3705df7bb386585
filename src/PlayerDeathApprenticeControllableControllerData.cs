/*
 * Per-flag player data listing the game actions executed when the player spawns.
 */
using UnityEngine;
using Magic.Audio;

using Magic.StateMachine;
using Magic.RoomEditor;
using Magic.Lighting;

using Magic.EditorS.PropertyDrawers;
using Magic;
using Rewired.Data.Mapping;
using Magic.Helpers;
using Magic.UI;

public class PlayerDeathApprenticeControllableControllerData : GameData
{
    public GameAction[] toDoOnSpawn;
}
