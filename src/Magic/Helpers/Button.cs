using System;

namespace Magic.Helpers
{
    /// <summary>
    /// Shows a method as a button in the editor.
    /// </summary>
    public class Button : Attribute
    {
    }
}
