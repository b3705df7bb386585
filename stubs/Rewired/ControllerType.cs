// Stand-in for Rewired: the kinds of controller a map belongs to.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Joystick,
    }
}
