namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// A component of a pooled object, told when its object is taken from the pool and when it
    /// goes back.
    /// </summary>
    public interface IPooled
    {
        void OnInstantiate();
        void OnRelease();
    }
}
