/// <summary>
/// Saved data that turns its asset references into savable IDs before it is written, and back
/// into references after it is read.
/// </summary>
public interface ISaveCallbackReceiver
{
    void OnBeforeSave();
    void OnAfterLoad();
}
