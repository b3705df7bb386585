using Rewired;
using UnityEngine;

/// <summary>
/// A character's input: each frame it reads the axes of its player's Rewired input; buttons are
/// read when asked. Each input has a disable level (DisabledType); the game's subclass gives the
/// tables of values by input type.
/// </summary>
public abstract class GenericInputHandler : MagicBehavior, IOnUpdate
{
    public enum AxisType
    {
        Horizontal,
        Vertical
    }

    /// <summary>Input types (DA_InputType) that the framework's own behaviours read.</summary>
    public enum InputType
    {
        DownOrHold = DA_InputType.CrouchHold
    }

    public UserControllableSimple userControllablecontroller;
    public SwitchInputHandler switchInputs;

    public abstract GenericInputData GenericData { get; }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (userControllablecontroller == null && controller != null)
        {
            userControllablecontroller = controller.GetComponentInChildren<UserControllableSimple>();
        }
    }

    public void OnUpdate()
    {
        UpdateInputs();
    }

    /// <summary>True when the input is pressed (or held, for a hold type) and not disabled above the given level.</summary>
    public bool GetInputValue(int type, DisabledType checkDisabled = DisabledType.None)
    {
        if (GetDisabledInputValue(type, checkDisabled))
        {
            return false;
        }
        return GetValueDirect(type);
    }

    public static InputAction InputTypeToRewiredAction(int type)
    {
        return ReInput.mapping.GetAction(InputHandlerHelper.InputTypeToRewiredActionID(type));
    }

    protected abstract void UpdateInputs();
    public abstract void ResetAllInput();
    public abstract float GetAxisInputValue(int inputDataInt, DisabledType disabledType = DisabledType.None);
    public abstract void SetInputValue(int type, float value);
    public abstract void SetInputValue(int type, bool value);
    public abstract void ResetAllDisabledInput();
    public abstract void SetDisabledInputValue(int type, DisabledType value);
    public abstract bool GetDisabledInputValue(int type, DisabledType disabled);
    protected abstract bool GetValueFromData(int inputData);
    protected abstract bool GetValueDirect(int inputData);
}
