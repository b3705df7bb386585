/*
 * Inspector button runs each non-null GameAction, passing caller or, when unset, this component.
 */
using UnityEngine;

public class GameActionDebug : MonoBehaviour
{
    public MonoBehaviour caller;

    public GameAction[] actions;


    [Sirenix.OdinInspector.Button]
    public void DoActions()
    {
        var trueCaller = caller ? caller : this;

        for(int i = 0; i < actions.Length; i++)
        {
            actions[i]?.Action(trueCaller);
        }
    }
}
