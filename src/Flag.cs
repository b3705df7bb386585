using UnityEngine;

/// <summary>
/// A named data asset that controllers and the save hold to mark a state, a weapon or an unlock.
/// Its guid stays the same between runs, so saves store it instead of the asset.
/// </summary>
public class Flag : GameData
{
    [SerializeField] [HideInInspector]
    private string guid;

    public string localizeName;

    /// <summary>
    /// Empty for a plain flag; UniqueFlag returns its category.
    /// </summary>
    public virtual string GetCategory => string.Empty;

    /// <summary>
    /// An asset made without a guid falls back on its name, which is just as stable.
    /// </summary>
    public string GetGuid()
    {
        return string.IsNullOrEmpty(guid) ? name : guid;
    }

    /// <summary>
    /// A hash of the guid, so it is the same in every run, unlike string.GetHashCode.
    /// </summary>
    public int UniqueID => StableHash(GetGuid());

    /// <summary>
    /// FNV-1a of the text: the same in every run.
    /// </summary>
    public static int StableHash(string text)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in text)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}
