/*
 * Plugs the DA translation tables into the shared input helper. The type-to-id and action-to-type
 * lookups delegate to DAInputHandler's static switches, while the InputAction lookup stays on
 * GenericInputHandler's mapping. Start confines the cursor to the game window.
 */
using Magic;
using Magic.Gameplay;
using Rewired;
using UnityEngine;

/// <summary>
/// Helper class to handle the translation "InputType" and Rewired InputAction
/// </summary>
public class DAInputHelper : InputHandlerHelper
{

    public void Start()
    {
        Cursor.lockState = CursorLockMode.Confined;
    }

    public override InputAction InputTypeToRewiredActionToOverride(int type)
    {
        return GenericInputHandler.InputTypeToRewiredAction(type);
    }

    public override int InputTypeToRewiredActionIDOverride(int inputId)
    {
        return DAInputHandler.DAInputTypeToRewiredActionId(inputId);
    }

    public override int RewiredActionToInputTypeToOverride(InputAction action, bool hold = false)
    {

        // Uses only the action's id, so both overloads return the same result for the same action.
        return DAInputHandler.RewiredActionIdToDAInputType(action.id, hold);
    }

    public override int RewiredActionToInputTypeToOverride(int actionID, bool hold = false)
    {
        return DAInputHandler.RewiredActionIdToDAInputType(actionID, hold);
    }
}
