/*
 * Adds or removes each listed RenovatorData as a forced renovator object on the RenovatorManager
 * singleton, depending on behaviour. Afterwards it raises the manager's OnRenovatorChoiceChange
 * callback with false.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddForcedRenovatorObjectAction : GameAction
{
    public enum E_TYPE
    {
        ADD,
        REMOVE
    }

    public E_TYPE behaviour;
    /// <summary>
    /// Used only by ADD; REMOVE ignores it.
    /// </summary>
    public bool consumeAfterUse;
    public List<RenovatorData> renovatorDatas;
    public override void Action(MonoBehaviour actionCaller)
    {

        switch (behaviour)
        {
            case E_TYPE.ADD:
                foreach(RenovatorData data in renovatorDatas)
                {
                    SingletonNoEdit<RenovatorManager>.singleton?.AddForcedRenovatorObject(data, consumeAfterUse);
                }
                break;
            case E_TYPE.REMOVE:
                foreach (RenovatorData data in renovatorDatas)
                {
                    SingletonNoEdit<RenovatorManager>.singleton?.RemoveForcedRenovatorObject(data);
                }    break;
            default:
                break;
        }
        // The callback is raised once per Action call, after the loop, even when renovatorDatas is
        // empty.
        if(SingletonNoEdit<RenovatorManager>.singleton.OnRenovatorChoiceChange!=null)
        {
            SingletonNoEdit<RenovatorManager>.singleton.OnRenovatorChoiceChange(false);
        }
    }

}
