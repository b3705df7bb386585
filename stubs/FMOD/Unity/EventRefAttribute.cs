// Stand-in for FMOD for Unity: marks a string field as an event path chosen in the editor.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}
