using System.Collections.Generic;

/// <summary>
/// A behaviour that changes its data when its controller's flags change.
/// </summary>
public interface IFlagable
{
    void SetThisFlags(List<Flag> flags);
}
