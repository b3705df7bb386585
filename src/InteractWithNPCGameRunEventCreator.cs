using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player interact with a NPC  
/// Can be called manually by NPCDialogBeahvior object or a gameRunEvent   
/// </summary>  
public class InteractWithNPCGameRunEventCreator : GameRunEventCreator
{
    public string NPCName;

    /// <summary>
    /// The name comes from this creator's own field, so every caller gets the same configured NPC
    /// name.
    /// </summary>
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        return new InteractWithNPCGameRunEvent(eventValue, NPCName);
    }

}
