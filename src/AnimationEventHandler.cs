/// <summary>
/// The behaviour beside a controller's Animator that receives its animation events; each subclass
/// holds the event methods that its animations call by name.
/// </summary>
public class AnimationEventHandler : MagicBehavior
{
}
