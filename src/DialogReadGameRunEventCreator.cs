/*
 * Builds a DialogReadGameRunEvent holding the DialogManager's last read dialog at the moment the
 * action fires.
 */
using Magic.Gameplay.GameRunEvents;

public class DialogReadGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        return new DialogReadGameRunEvent( eventValue, SingletonNoEdit<DialogManager>.singleton.LastDialogRead );
    }
}
