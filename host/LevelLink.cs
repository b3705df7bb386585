using System.Collections.Generic;
using Magic.GPE.Link;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// A link of a level between its objects: each frame the sender's event, when it may be sent,
    /// goes to the receivers.
    /// </summary>
    public class LevelLink : MonoBehaviour
    {
        public MonoBehaviour sender;
        public List<MonoBehaviour> receivers = new List<MonoBehaviour>();

        private void Start()
        {
            foreach (MonoBehaviour receiver in receivers)
            {
                ((ILinkedObject)sender).Connect((ILinkedObject)receiver);
            }
        }

        private void Update()
        {
            MagicEvent linkEvent = ((ILinkedObject)sender).SendEvent();
            if (linkEvent == null || !linkEvent.canSendEvent)
            {
                return;
            }
            foreach (MonoBehaviour receiver in receivers)
            {
                ((ILinkedObject)receiver).ReceiveEvent(linkEvent);
            }
        }
    }
}
