/// <summary>
/// The messages of the building of a level at runtime. RL_END goes out once its rooms are
/// loaded, with true, or with false when nothing was built.
/// </summary>
public static class RuntimeLevelBuilder
{
    public enum Message
    {
        RL_END
    }
}
