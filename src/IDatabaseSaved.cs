/// <summary>
/// A data asset that the save names by a guid that stays the same between runs.
/// </summary>
public interface IDatabaseSaved
{
    string GetGuid();
}
