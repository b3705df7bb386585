/*
 * Matches level-transition events on four conditions: the transition type, the next level's name,
 * the next sub-level index and the next chunk data. A type test comes first, and all conditions
 * are joined by short-circuit AND.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class LevelTransitionGameRunEventFilterData : GameRunEventFilterData
{
    [Serializable]
    public class CheckLevelTransitionType : CheckEnum<LevelTransitionBehaviour.TransitionType> { }
    [Serializable]
    public class CheckChunkData : CheckList<LevelChunkData> { }

    public CheckLevelTransitionType checkTransitionType = new CheckLevelTransitionType();
    public CheckStringList checkLevelName = new CheckStringList();
    public CheckIntList checkSubLevelIndex = new CheckIntList();
    public CheckChunkData checkChunkData = new CheckChunkData();

    protected override Type EventType => typeof(LevelTransitionGameRunEvent);

    public override bool IsEventValid(GameRunEvent evt)
    {

        LevelTransitionGameRunEvent levelTransitionEvent = evt as LevelTransitionGameRunEvent;

        // When nextLevelInfo is null, the null-conditional hands a null name to the string check
        // instead of throwing; the sub-level index is wrapped in an Integer for the int list
        // check.
        return levelTransitionEvent != null &&
            checkTransitionType.IsValid(levelTransitionEvent.transitionType) && 
            checkLevelName.IsValid(levelTransitionEvent.nextLevelInfo?.levelName) &&
            checkSubLevelIndex.IsValid(new Integer(levelTransitionEvent.nextSubLevelIndex)) &&
            checkChunkData.IsValid(levelTransitionEvent.nextChunkData);
    }
}
