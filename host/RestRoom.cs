using UnityEngine;

namespace Host
{
    /// <summary>
    /// The rest room between two worlds, "Room_RestRoom": the elevator the player arrives by and,
    /// at the right end, the elevator whose menu offers the worlds that the last one leads to; the
    /// fridge on the left with the coffee machine beside it and, further left, the race of
    /// RestRoomChallenges; the avatar upgrade on the way to the elevator.
    /// </summary>
    public static class RestRoom
    {
        public const float ElevatorX = 12f;
        public const float ExpressoX = -3.5f;
        public const float AvatarUpgradeX = 6f;

        public static void Build()
        {
            Transform room = RunFlow.BuildRoom("Room_RestRoom");
            LevelTransitionBehaviour elevator = RunFlowElevator.Build(room, new Vector3(ElevatorX, 0f, 0f));
            // Switched off and on again, so that it listens to its world menu instead of the floor menu.
            elevator.gameObject.SetActive(false);
            elevator.transitionType = LevelTransitionBehaviour.TransitionType.ChangeWorld;
            elevator.selectChunkUI = RunFlowElevator.Menu<ElevatorWorldSelectionUI>(room);
            elevator.gameObject.SetActive(true);
            EconomyRoom.Fridge(room, new Vector3(-6f, 0f, 0f));
            EconomyRoom.ExpressoMachine(room, new Vector3(ExpressoX, 0f, 0f));
            EconomyRoom.AvatarUpgrade(room, new Vector3(AvatarUpgradeX, 0f, 0f));
            RestRoomChallenges.Race(room);
            // Checks the run's challenges on entering.
            room.gameObject.AddComponent<RestRoomBehaviour>();
        }
    }
}
