using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player interacts with a NPC using the NPCDialog</para>
/// </summary>  
public class InteractWithNPCGameRunEvent : GameRunEvent
{
    public string npcName;

    /// <summary>
    /// Stores the NPC name exactly as given.
    /// </summary>
    public InteractWithNPCGameRunEvent(int value, string name) : base(value)
    {
        npcName = name;
    }
}
