// Stand-in for Rewired: the kind of an input action, an axis or a button, as the input setup gives it.
namespace Rewired
{
    public enum InputActionType
    {
        Axis = 0,
        Button = 1
    }
}
