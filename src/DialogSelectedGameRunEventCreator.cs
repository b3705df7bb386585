/*
 * Builds a DialogSelectedGameRunEvent from the DialogManager's last selected dialog, read when the
 * action fires; the caller and the giver are unused.
 */
using Magic.Gameplay.GameRunEvents;

public class DialogSelectedGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        return new DialogSelectedGameRunEvent( eventValue, SingletonNoEdit<DialogManager>.singleton.LastDialogSelected );
    }
}
