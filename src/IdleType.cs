/// <summary>The values of the animator's idle type parameter (ControllerAnimation.IdleTypeAnimParam).</summary>
public static class IdleType
{
    public const int normal = 0;
    public const int waiting = 1;
}
