using System.Collections.Generic;
using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>
    /// The hidden passage between two rooms. The objects of its doorway stay off until the player
    /// first walks into it; then they come back and onPlayerDiscoverRoom runs once.
    /// </summary>
    public class SecretDoor : MagicBehavior, IOnStart
    {
        public List<GameAction> onPlayerDiscoverRoom = new List<GameAction>();

        public Collider2D doorway;

        private bool discovered;

        public RoomData CurrentRoom { get; private set; }

        public RoomData OtherRoom { get; private set; }

        /// <summary>
        /// The rooms on each side are those just left and right of the doorway.
        /// </summary>
        public void OnStart()
        {
            Vector3 position = transform.position;
            float halfWidth = doorway ? doorway.bounds.extents.x + 1f : 1f;
            CurrentRoom = RoomHandler.GetRoomFromPosition(position + Vector3.left * halfWidth);
            OtherRoom = RoomHandler.GetRoomFromPosition(position + Vector3.right * halfWidth);
            if (!discovered)
            {
                foreach (IDoorDisable inDoor in DoorwayObjects())
                    inDoor.DisableInDoor(CurrentRoom, true);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (discovered)
                return;
            MagicCustomController entering = other.GetComponentInParent<MagicCustomController>();
            if (entering == null || !entering.TryGetSpecificBehavior(out UserControllableSimple _))
                return;
            Discover();
        }

        public void Discover()
        {
            discovered = true;
            foreach (IDoorDisable inDoor in DoorwayObjects())
                inDoor.EnableInDoor(CurrentRoom);
            onPlayerDiscoverRoom.Execute(this);
        }

        private List<IDoorDisable> DoorwayObjects()
        {
            List<IDoorDisable> found = new List<IDoorDisable>();
            Bounds area = doorway ? doorway.bounds : new Bounds(transform.position, Vector3.one * 2f);
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour is IDoorDisable inDoor && area.Contains(new Vector3(behaviour.transform.position.x, behaviour.transform.position.y, area.center.z)))
                    found.Add(inDoor);
            }
            return found;
        }
    }
}
