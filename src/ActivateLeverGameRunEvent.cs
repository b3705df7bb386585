/*
 * Game run event type that only passes its integer value on to the base event.
 */
using Magic.Gameplay.GameRunEvents;

public class ActivateLeverGameRunEvent : GameRunEvent
{
    public ActivateLeverGameRunEvent(int value) : base(value)
    {
    }
}
