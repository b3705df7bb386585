using Magic.GPE.Link;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The camera part of a boss room: the trigger that draws the game camera toward the boss
    /// while the fight is on.
    /// </summary>
    public static class WorldCamera
    {
        /// <summary>A boss camera influence toward point, switched by the room's activable events.</summary>
        public static BossInfluenceCamOnTrigger BossInfluence(Vector3 point, float weight)
        {
            GameObject root = new GameObject("BossInfluenceCam");
            root.AddComponent<MagicCustomController>();
            GameObject target = new GameObject("InfluenceTarget");
            target.transform.SetParent(root.transform);
            target.transform.position = point;
            BossInfluenceCamOnTrigger trigger = root.AddComponent<BossInfluenceCamOnTrigger>();
            trigger.influence = new InfluenceTarget { influenceTarget = target.transform, influence = weight };
            return trigger;
        }

        /// <summary>What the room's link sends the trigger when the fight starts or ends.</summary>
        public static MagicEvent Activation()
        {
            return new MagicEvent { eventName = MagicEventName.activableEvent, canSendEvent = true };
        }
    }
}
