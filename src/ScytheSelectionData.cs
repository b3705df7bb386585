using UnityEngine;


/// <summary>
/// Data needed to initialize <see cref="ScytheSelectionModuleUI"/>
/// </summary>
public class ScytheSelectionData : GameData
{
    /// <summary>
    /// Defaults to 2 weapons offered. The value is resolved per player controller when the panel is
    /// shown.
    /// </summary>
    public HandleInt choosableScytheCount = new HandleInt(2, "ChoosableScytheCount", typeof(ScytheSelectionData));
    public RandomList weaponRandomList;
}
