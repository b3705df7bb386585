using System;

namespace Magic.SceneManagement
{
    /// <summary>
    /// A scene picked in the editor, kept by the key the scene is loaded with.
    /// </summary>
    [Serializable]
    public class SceneReference
    {
        public string SceneGuid = "";
    }
}
