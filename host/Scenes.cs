namespace Host
{
    /// <summary>
    /// The game's other scenes, registered by name so that a scene load the game asks for builds
    /// that scene's objects; a scene not registered loads empty.
    /// </summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
        }
    }
}
