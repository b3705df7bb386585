using UnityEngine;

namespace Host
{
    /// <summary>A door's open action: the door's leaf (a BaseDoor under the caller) opens and lets the way free.</summary>
    public class OpenDoorAction : GameAction
    {
        public override void Action(MonoBehaviour actionCaller)
        {
            actionCaller.GetComponentInChildren<BaseDoor>().OpenDoor(true);
        }
    }
}
