/*
 * Calls Awake by hand on the assigned scriptable assets while this component wakes. Null entries
 * are skipped, and each call runs in its own try/catch, so one failing asset is logged without
 * stopping the others.
 */
using System;
using Magic.Helpers;
using UnityEngine;

public class SingletonScriptableInit : MonoBehaviour
{
    
    public FlagToPooledList[] toInit;
    public RandomListMapper toInit2;
    public FlagMapper toInit3;
    public void Awake()
    {
        for (int i = 0; i < toInit.Length; i++)
        {
            try
            {
                if (toInit[i])
                    toInit[i].Awake();
            }
            catch (Exception e)
            {
                MagicDebug.DebugLogException(e);
            }
        }

        try
        {
            if (toInit2)
                toInit2.Awake();
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogException(e);
        }
        
        try
        {
            if (toInit3)
                toInit3.Awake();
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogException(e);
        }
    }
}
