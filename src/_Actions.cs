/// <summary>
/// Action ids of the debug button combinations that god mode reads. As in RewiredActions, each
/// must equal the id of that action in the Rewired input setup; they follow the last id there.
/// </summary>
public static class _Actions
{
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "CombinaisonA")]
    public const int CombinaisonA = 43;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "CustomCombinaisonA")]
    public const int CustomCombinaisonA = 44;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "CustomCombinaisonB")]
    public const int CustomCombinaisonB = 45;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "CustomCombinaisonC")]
    public const int CustomCombinaisonC = 46;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "Cust2_RESTKEY")]
    public const int Cust2_RESTKEY = 47;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "Cust2_RESTRED")]
    public const int Cust2_RESTRED = 48;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "Cust2_RESTBLUE")]
    public const int Cust2_RESTBLUE = 49;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Debug", friendlyName = "Cust2_RESTPINK")]
    public const int Cust2_RESTPINK = 50;
}
