using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// The UI assets the framework instantiates. Abstract: the game's own list (UIObjectsList) is the
/// one the settings asset loads.
/// </summary>
public abstract class GenericUIObjectsList : SingletonSerializedScriptableObject<GenericUIObjectsList>
{
    public MagicAsset confirmWindowsPrefab;

    public abstract MagicAsset InputListenerUI { get; }
}
