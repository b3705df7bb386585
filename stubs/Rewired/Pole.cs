// Stand-in for Rewired: the side of an action's axis that an element drives.
namespace Rewired
{
    public enum Pole
    {
        Positive,
        Negative
    }
}
