using Magic.GPE.Link;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Linked object that plays its director's timeline on an activable event, once when playOnce.
/// </summary>
public class ActivateTimeline : MonoBehaviour, ILinkedObject
{
    public PlayableDirector director;
    public bool playOnce = true;

    private bool played;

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

    public MagicEvent SendEvent()
    {
        return null;
    }

    public void Connect(ILinkedObject connectedObject)
    {
    }
}
