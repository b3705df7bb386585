/*
 * Describes a level transition about to happen: its type, the destination level info, the next
 * chunk, and a sub-level index derived from the saved current one.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player starts a transition from a level to another </para>
/// </summary>  
public class LevelTransitionGameRunEvent : GameRunEvent
{
    public LevelTransitionBehaviour.TransitionType transitionType;
    public DALevelManagerData.DALevelInfo nextLevelInfo;
    public int nextSubLevelIndex;
    public LevelChunkData nextChunkData;

    public LevelTransitionGameRunEvent(int value,LevelTransitionBehaviour.TransitionType transitionType, DALevelManagerData.DALevelInfo levelInfo, LevelChunkData nextChunk) : base(value)
    {
        this.transitionType = transitionType;
        nextLevelInfo = levelInfo;
        // Only NextSubLevel advances the index: with a saved current sub-level of 2 it gives 3;
        // any other transition type resets it to 0.
        nextSubLevelIndex = (transitionType == LevelTransitionBehaviour.TransitionType.NextSubLevel) ? DeathApPlayerData.Instance.GetCurrentSubLevelIndex(0)+1 : 0;
        nextChunkData = nextChunk;
    }
}
