using MagicPlatform;

/// <summary>
/// Holds the loader of the store platform that the game runs on.
/// </summary>
public class PlatformManager : SingletonNoEdit<PlatformManager>
{
    public PlatformLoader Loader;
}
