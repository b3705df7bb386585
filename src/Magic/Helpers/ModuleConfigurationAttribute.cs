using System;

namespace Magic.Helpers
{
    /// <summary>
    /// Marks the configuration of a UI module; with generateButton the editor offers to make the
    /// module from it.
    /// </summary>
    public class ModuleConfigurationAttribute : Attribute
    {
        public bool generateButton = true;
    }
}
