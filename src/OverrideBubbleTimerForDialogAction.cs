/*
 * Game action that overrides timer values on a BubbleDialogBehaviour. Action takes the behaviour
 * from the caller itself or, when the caller is a MagicBehavior, from that behavior's controller.
 * It logs an error when neither gives one. Execute then passes overrideTimer to the current
 * bubble, the default for all bubbles, or the end timer, as chosen by behavior.
 */
using UnityEngine;
using Magic.Behaviors;
using Magic.Helpers;

public class OverrideBubbleTimerForDialogAction : GameAction
{
    public enum EBehavior
    {
        CURRENT_BUBBLE,
        ALL_BUBBLES,
        END_TIMER
    }
    public EBehavior behavior;
    /// <summary>
    /// Defaults to 5, and the same value is used for whichever timer behavior selects.
    /// </summary>
    public float overrideTimer=5;
    public override void Action(MonoBehaviour actionCaller)
    {
        BubbleDialogBehaviour b = actionCaller as BubbleDialogBehaviour;
        if(b== null)
        {
            MagicBehavior MaB = actionCaller as MagicBehavior;
            if (MaB != null)
            {
                MaB.controller.TryGetSpecificBehavior<BubbleDialogBehaviour>(out b);
            }
        }

        if(b!= null)
        {
            Execute(b);
        }
        else
        {
            MagicDebug.DebugLogError($"Can't execute {GetType()} action on a non BubbleDialogBehavior.");
            
        }
    }

    private void Execute(BubbleDialogBehaviour bubbleBehavior)
    {
        switch(behavior)
        {
            case EBehavior.CURRENT_BUBBLE:
                bubbleBehavior.UpdateCurrentBubbleTimer(overrideTimer);
                break;
            case EBehavior.ALL_BUBBLES:
                bubbleBehavior.UpdateDefaultBubbleTimer(overrideTimer);
                break;
            case EBehavior.END_TIMER:
                bubbleBehavior.UpdateEndBubbleTimer(overrideTimer);
                break;
        }
        
    }
}
