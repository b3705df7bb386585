/// <summary>
/// The camera the game is seen through.
/// </summary>
public static class MainCamera
{
    public static ClassicPlayerCamera Cam => SerializedSingletonMagic<ClassicPlayerCamera>.singleton;
}
