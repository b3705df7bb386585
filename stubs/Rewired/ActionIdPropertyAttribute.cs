// Stand-in for Rewired: marks an int field as an action id chosen from a class of action-id constants.
using System;

namespace Rewired
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdPropertyAttribute : Attribute
    {
        public Type Type { get; }

        public ActionIdPropertyAttribute(Type type)
        {
            Type = type;
        }
    }
}
