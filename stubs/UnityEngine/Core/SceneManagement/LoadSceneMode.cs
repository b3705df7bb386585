// Stand-in for the game engine: whether a loaded scene replaces the others or comes beside them.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }
}
