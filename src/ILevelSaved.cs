/// <summary>
/// A level object whose state is kept while the level is saved, found through the
/// SaveIdentifierHolder on its game object.
/// </summary>
public interface ILevelSaved
{
    SaveIdentifierHolder.GPESaveData FillSavableData();
    void ApplySavableData(SaveIdentifierHolder.GPESaveData data);
}
