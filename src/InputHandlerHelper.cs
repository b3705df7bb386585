using Rewired;
using UnityEngine;

/// <summary>
/// Translates the game's input types into Rewired actions and back; the game's subclass in the
/// scene gives the tables. NoInput cuts every input handler off.
/// </summary>
public class InputHandlerHelper : MonoBehaviour
{
    public static InputHandlerHelper instance;

    /// <summary>While true, the input handlers read no input.</summary>
    public static bool noInput;

    public static bool NoInput
    {
        get { return noInput; }
        set { noInput = value; }
    }

    protected void Awake()
    {
        instance = this;
    }

    public static int InputTypeToRewiredActionID(int inputType)
    {
        return instance != null ? instance.InputTypeToRewiredActionIDOverride(inputType) : inputType;
    }

    public static InputAction InputTypeToRewiredAction(int inputType)
    {
        return instance != null ? instance.InputTypeToRewiredActionToOverride(inputType) : ReInput.mapping.GetAction(inputType);
    }

    public virtual InputAction InputTypeToRewiredActionToOverride(int type)
    {
        return ReInput.mapping.GetAction(InputTypeToRewiredActionIDOverride(type));
    }

    public virtual int InputTypeToRewiredActionIDOverride(int inputId)
    {
        return inputId;
    }

    public virtual int RewiredActionToInputTypeToOverride(InputAction action, bool hold = false)
    {
        return RewiredActionToInputTypeToOverride(action.id, hold);
    }

    public virtual int RewiredActionToInputTypeToOverride(int actionID, bool hold = false)
    {
        return actionID;
    }
}
