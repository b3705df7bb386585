// Stand-in for FMOD for Unity: marks a string field as a bank name chosen in the editor.
using System;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BankRefAttribute : Attribute
    {
    }
}
