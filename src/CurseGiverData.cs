/// <summary>
/// NPC data with action lists for appearing and for taking a curse with or without malus.
/// </summary>
public class CurseGiverData : GameplayNPCData
{
    public GameAction[] onGPEAppear;
    public GameAction[] onTakeCurse;
    public GameAction[] onTakeCurseWithMalus;
    
}
