using System;

namespace Magic.SceneManagement
{
    /// <summary>
    /// Shows a scene reference field in the editor with the given hint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SceneManagementAttribute : Attribute
    {
        public readonly string hint;

        public SceneManagementAttribute(string hint)
        {
            this.hint = hint;
        }
    }
}
