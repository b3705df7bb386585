// Stand-in for Odin Inspector and Serializer: the button heights that ButtonAttribute takes.
namespace Sirenix.OdinInspector
{
    public enum ButtonSizes
    {
        Medium = 22,
        Large = 31,
    }
}
