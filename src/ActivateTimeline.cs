using Magic.GPE.Link;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Linked object that plays its director's timeline on an activable event, once when playOnce.
/// Linked to other objects, it sends them an activable event once its timeline has played to its end.
/// </summary>
public class ActivateTimeline : MonoBehaviour, ILinkedObject
{
    public PlayableDirector director;
    public bool playOnce = true;

    private bool played;
    private bool connected;
    private bool ended;

    public virtual void ReceiveEvent(MagicEvent magicEvent)
    {
        if (magicEvent == null || magicEvent.eventName != MagicEventName.activableEvent || director == null)
        {
            return;
        }
        if (playOnce && played)
        {
            return;
        }
        played = true;
        director.Play();
    }

    /// <summary>
    /// The event for the linked objects: it may be sent once, the first time it is asked for after
    /// the timeline has ended.
    /// </summary>
    public MagicEvent SendEvent()
    {
        MagicEvent sent = new MagicEvent { eventName = MagicEventName.activableEvent, canSendEvent = ended };
        ended = false;
        return sent;
    }

    public void Connect(ILinkedObject connectedObject)
    {
        if (connected || director == null)
        {
            return;
        }
        connected = true;
        director.stopped += _ => ended = true;
    }
}
