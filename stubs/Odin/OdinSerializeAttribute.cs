// Stand-in for Odin Inspector and Serializer: marks a member that Odin serializes even where the engine does not; SerializationUtility reads it.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OdinSerializeAttribute : Attribute
    {
    }
}
