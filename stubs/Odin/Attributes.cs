// Stand-in for Odin Inspector and Serializer: the inspector layout attributes; they carry their arguments and change nothing at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public string Condition;
        public object Value;

        public ShowIfAttribute(string condition)
        {
            Condition = condition;
        }

        public ShowIfAttribute(string condition, object optionalValue)
        {
            Condition = condition;
            Value = optionalValue;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName;
        public float Order;

        public FoldoutGroupAttribute(string groupName, float order = 0f)
        {
            GroupName = groupName;
            Order = order;
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HorizontalGroupAttribute : Attribute
    {
        public string GroupId;
        public float Width;
        public float MarginLeft;
        public float PaddingRight;

        /// <summary>
        /// Only the group and width are taken here; Odin's constructor also takes margins and an
        /// order.
        /// </summary>
        public HorizontalGroupAttribute(string group, float width = 0f)
        {
            GroupId = group;
            Width = width;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PropertyOrderAttribute : Attribute
    {
        public float Order;

        public PropertyOrderAttribute(float order)
        {
            Order = order;
        }
    }

    /// <summary>
    /// This attribute is empty here, so it carries no amount of space, unlike Odin's, which has
    /// SpaceBefore (8 by default) and SpaceAfter.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class PropertySpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ValueDropdownAttribute : Attribute
    {
        public string ValuesGetter;

        public ValueDropdownAttribute(string valuesGetter)
        {
            ValuesGetter = valuesGetter;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public string Name;
        public int ButtonHeight;

        public ButtonAttribute()
        {
        }

        public ButtonAttribute(ButtonSizes size)
        {
            ButtonHeight = (int)size;
        }

        public ButtonAttribute(string name, ButtonSizes buttonSize)
        {
            Name = name;
            ButtonHeight = (int)buttonSize;
        }
    }
}
