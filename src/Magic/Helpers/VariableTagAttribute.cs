using System;

namespace Magic.Helpers
{
    /// <summary>
    /// Marks a string field as a variable tag, picked from the known tags in the editor.
    /// </summary>
    public class VariableTagAttribute : Attribute
    {
    }
}
