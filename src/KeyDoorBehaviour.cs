/*
 * Door that opens only when every lock has been released by a matching game run event and the
 * player presses its input. Each lock subscribes its own handler on enable and unsubscribes it on
 * disable. A lock stays unlocked once its filter has accepted an event. Opening runs the open
 * actions and enables the collider, which stays disabled from enable until then.
 */
using System;
using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

public class KeyDoorBehaviour : MagicBehavior
{
    [Serializable]
    public class DoorLock
    {
        [GameRunEvent] 
        public List<string> eventToListen;
        public GameRunEventFilterData filter;
        /// <summary>
        /// Set by ReceiveEvent and never reset in this code, so a lock stays open across enable and
        /// disable.
        /// </summary>
        [HideInInspector] public bool unlocked;

        public void ReceiveEvent(GameRunEvent evt)
        {
            if (filter.IsEventValid(evt))
            {
                unlocked = true;
            }
        }
    }
    
    // ------------------------------------------
    
    public List<DoorLock> locks;

    public GameAction[] toDoOnOpen;

    public InputListener inputListener;
    public Collider2D col;
    
    private void OnEnable() {
        inputListener.toRunOnPress += ToRunOnPress;
        // The collider is disabled on every enable, including after the door has opened.
        col.enabled = false;
        
        foreach (var _T in locks)
        {
            GameRunManager.singleton.RegisterOnGameRunEvents(_T.eventToListen, _T.ReceiveEvent);
        }
    }

    private void OnDisable()
    {
        inputListener.toRunOnPress -= ToRunOnPress;
        foreach (var _T in locks)
        {
            GameRunManager.singleton.RegisterOnGameRunEvents(_T.eventToListen, _T.ReceiveEvent, false);
        }
    }

    public void ToRunOnPress(UserControllableSimple user)
    {
        if (AllLocksOpened())
        {
            SuccesfulOpen();
        }
    }

    /// <summary>
    /// Returns true for an empty lock list, so such a door opens on the first press.
    /// </summary>
    public bool AllLocksOpened()
    {
        foreach (var _T in locks)
        {
            if (!_T.unlocked)
            {
                return false;
            }
        }

        return true;
    }

    public void SuccesfulOpen()
    {
        foreach (var _T in toDoOnOpen)
        {
            _T.Action(this);
        }
        
        col.enabled = true;
    }
    
    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
        {
            // The search starts from the root object, not only below the controller.
            inputListener = controller.transform.root.GetComponentInChildren<InputListener>();
        }

        if (col == null)
        {
            col = controller.transform.root.GetComponentInChildren<Collider2D>();
        }
    }
}
