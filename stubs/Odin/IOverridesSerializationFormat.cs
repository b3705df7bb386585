// Stand-in for Odin Inspector and Serializer: an object that picks the format Odin stores it in.
namespace Sirenix.Serialization
{
    public interface IOverridesSerializationFormat
    {
        DataFormat GetFormatToSerializeAs(bool isPlayer);
    }
}
