/*
 * Builds an UnlockCurseGameRunEvent from a CurseCardSelectionUI caller, using its selected bonus
 * node and whether it is in the bonus selection state.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Creator of the event when a player unlock a new curse  
/// </summary>
public class UnlockCurseGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        CurseCardSelectionUI curseCardSelection = actionCaller as CurseCardSelectionUI;
        if (curseCardSelection != null)
        {
            // The same SelectedBonusNode is passed in every state; the isBonus flag decides inside
            // the event whether Descriptor or DangerDescriptor is kept.
            return new UnlockCurseGameRunEvent(eventValue, curseCardSelection.SelectedBonusNode, curseCardSelection.State == CurseCardSelectionUI.ECardSelectionState.SelectBonus);
        }
        else
        {
            // Any other caller logs an error and yields no event.
            MagicDebug.DebugLogError($"Can't create {typeof(UnlockCurseGameRunEvent)} from wrong caller !");
            return null;
        }
    }
}
