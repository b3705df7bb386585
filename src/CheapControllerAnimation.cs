/// <summary>The animation of a simple object: an Animator and one renderer object, no idle handling.</summary>
public class CheapControllerAnimation : ControllerAnimation
{
}
