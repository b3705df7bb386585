/*
 * Run event for a kill. It carries the type, tags and controller of both the one killed and the
 * killer, plus the base event's value.
 */
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// The receiver is the one killed, the giver the killer.
    /// </summary>
    public class EnemyKilledGameRunEvent : GameRunEvent
    {
        public string receiverType;
        public List<string> receiverTags;
        public MagicCustomController receiver;
        public string giverType;
        public List<string> giverTags;
        public MagicCustomController giver;

        public EnemyKilledGameRunEvent(int value, string receiverType, List<string> receiverTags, MagicCustomController receiver,
            string giverType, List<string> giverTags, MagicCustomController giver) : base(value)
        {
            this.receiverType = receiverType;
            // Null tag lists become empty lists, so code reading the tags never meets null.
            this.receiverTags = receiverTags ?? new List<string>();
            this.receiver = receiver;
            this.giverType = giverType;
            this.giverTags = giverTags ?? new List<string>();
            this.giver = giver;
        }
    }
}
