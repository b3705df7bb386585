/// <summary>
/// A manager whose state is part of a gameplay slot: it copies its state into the current slot
/// before a save and takes it back from there after a load.
/// </summary>
public interface ISaved
{
    void FillDataToSave();
    void ApplyLoadedData();
}
