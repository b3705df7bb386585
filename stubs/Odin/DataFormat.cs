// Stand-in for Odin Inspector and Serializer: the formats Odin can write.
namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary = 0,
        JSON = 1,
    }
}
