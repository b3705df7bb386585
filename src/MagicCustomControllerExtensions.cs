public static class MagicCustomControllerExtensions
{
    /// <summary>
    /// TryGetSpecificBehavior for callers that pass a ref variable (a method cannot be overloaded
    /// on ref and out alone).
    /// </summary>
    public static bool TryGetSpecificBehavior<T>(this MagicCustomController controller, ref T behaviour)
    {
        return controller.TryGetSpecificBehavior(out behaviour);
    }
}
