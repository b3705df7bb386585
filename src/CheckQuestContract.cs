/*
 * A quest contract whose completion is decided by the CheckElement list in its
 * CheckQuestContractData. OnEnable records the current fulfilled state and, when the data allows
 * event registration, registers OnWantedEventReceived on the GameRunManager for the event names
 * each top-level element reports. OnDisable unregisters the same names. Each received event
 * re-evaluates the checks, and the end listeners are dispatched only when the state goes from
 * unfulfilled to fulfilled.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Sirenix.Serialization;
using UnityEngine;

[System.Serializable]
public class CheckQuestContract : QuestContract
{
    public new CheckQuestContractData Data
    {
        get => base.Data as CheckQuestContractData;
    }
    /// <summary>
    /// Holds the last seen fulfillment so that end listeners fire once per false-to-true change.
    /// Only events set it to true, and OnEnable reads it again.
    /// </summary>
    bool lastFullfilledState;
    public CheckQuestContract(QuestContractData data) : base(data)
    {
    }

    /// <summary>
    /// False when Data is missing or is not a CheckQuestContractData.
    /// </summary>
    public override bool IsFullfilled => Data && Data.IsFullfilled();

    public override QuestContract Copy()
    {
        // The copy is built from the same data object, not from a duplicate of it.
        return new CheckQuestContract(Data);
    }

    public override bool IsDataValid()
    {
        return base.Data != null;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        RegisterOnWantedEvents(true);
        lastFullfilledState = IsFullfilled;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        RegisterOnWantedEvents(false);
    }
    /// <param name="register">Register if true, Unregister if false</param>
    void RegisterOnWantedEvents(bool register)
    {
        if (!Data)
        {
            MagicDebug.DebugLogError("Could not register on CheckQuestContract because Data is null !"+ UnityEngine.StackTraceUtility.ExtractStackTrace());
            return;
        }
        if (Data.canRegisterToEvent)
        {
            for (int i = 0; i < Data.toCheck.Count; i++)
            {
                // Elements that report no events are skipped, and so are those returning a null
                // name list; they are then checked only when another registered event arrives.
                if (Data.toCheck[i].HasEventToListen()&& Data.toCheck[i].GetEventToListen() != null)
                {
                    SingletonNoEdit<GameRunManager>.singleton.RegisterOnGameRunEvents(Data.toCheck[i].GetEventToListen(), OnWantedEventReceived,register);
                }
            }
        }
    }
    void OnWantedEventReceived(GameRunEvent evt)
    {
        // Once true, the state stays true here, so later events never dispatch again until
        // OnEnable reads the state afresh.
        if (!lastFullfilledState && IsFullfilled)
        {
            TryDispatchEndListeners();
            lastFullfilledState = true;
        }        
    }
}
