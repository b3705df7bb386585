// Stand-in for Odin Inspector and Serializer: an element that answers an inspector search itself.
namespace Sirenix.OdinInspector
{
    public interface ISearchFilterable
    {
        bool IsMatch(string searchString);
    }
}
