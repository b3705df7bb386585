// Stand-in for Rewired: marks a generated action-id constant with its category and descriptive name; ReInput.RegisterActions reads it.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName;
        public string friendlyName;
    }
}
