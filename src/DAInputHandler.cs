/*
 * Turns Rewired player input into the game's integer-indexed input model for one controllable
 * character. Each update, UpdateInputs polls the five analog axes into the shared inputData
 * snapshot and zeroes any axis whose DisabledInput entry is raised. Buttons are handled in one of
 * two ways: GetValueDirect polls them on demand and caches the result in the snapshot, and
 * GetValueFromData reads that cached value back. The getters check DisabledInput and the global
 * InputHandlerHelper.noInput switch before returning anything, and the setters let other code
 * overwrite values directly. Two static tables translate between DA_InputType constants and
 * Rewired action ids, and SetThisFlags swaps the Rewired layout rule set when flags change.
 */
using Magic.Animations;
using Magic.Gameplay;
using Magic;
using UnityEngine;
using UnityEngine.ProceduralUI;
using Magic.Helpers;
using Rewired;
using System;
using System.Collections.Generic;
using Facepunch.Steamworks;
using Magic.Cores;
using Sirenix.OdinInspector;

/// <summary>
/// Class to handle inputs from the user
/// </summary>
public class DAInputHandler : GenericInputHandler, IFlagable
{
    /// <summary>
    /// Exposes the concrete snapshot to base-class code under its generic type; both names refer to
    /// the same object.
    /// </summary>
    public override GenericInputData GenericData => inputData;
    /// <summary>
    /// Shared snapshot: UpdateInputs, GetValueDirect and both SetInputValue overloads write it, and
    /// GetAxisInputValue and GetValueFromData read it.
    /// </summary>
    public DA_AppInputData inputData { get; set; } = new DA_AppInputData();

    /// <summary>
    /// Per-action disable levels. ResetAllDisabledInput swaps in a new instance, so a reference to
    /// an older instance held elsewhere no longer affects this handler.
    /// </summary>
    public DA_DisabledInputData DisabledInput { get; set; } = new DA_DisabledInputData();

    /// <summary>
    /// These are concrete [Serializable] closings of the generic flag-to-data types, so the
    /// per-flag mapping list can be serialized on the component.
    /// </summary>
    [Serializable] public class Couple : FlagDataCouple<DAInputMappingData> { }
    [Serializable] public class CustomFlagToData : FlagToDataList<DAInputMappingData, Couple> { }
    /// <summary>
    /// Maps flags to DAInputMappingData assets. SetThisFlags picks CurrentData from this list, and
    /// ApplyCurrentMappingData reads that entry's ruleSetName.
    /// </summary>
    public CustomFlagToData allData = new CustomFlagToData();

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // The SwitchInputHandler is searched for anywhere under the root object only when none is
        // assigned, so a serialized reference takes precedence.
        if (switchInputs == null)
        {
            switchInputs = transform.root.GetComponentInChildren<SwitchInputHandler>();
        }

        // The controller is handed over only when the switch handler has none yet and this handler
        // has one, so an existing assignment is never replaced.
        if (switchInputs && switchInputs.controller == null && userControllablecontroller)
        {
            switchInputs.controller = userControllablecontroller;
        }
    }

    /// <summary>
    /// Polls only the analog axes. Buttons are read on demand through GetValueDirect, so a button's
    /// cached value is only as fresh as its last direct poll.
    /// </summary>
    protected override void UpdateInputs()
    {
        // Without a Rewired player nothing is polled, and the snapshot keeps its last values
        // rather than being zeroed.
        if (userControllablecontroller.PlayerInput == null)
        {
            return;
        }

        // Any disable level whose underlying value is above zero forces the axis to 0. This is
        // stricter than GetAxisInputValue, which compares against a caller-chosen level: a stored
        // value of 1 zeroes the axis here even when a caller passes 1 there.
        inputData.Horizontal = ((int)DisabledInput.horizontal > 0) ? 0 : userControllablecontroller.PlayerInput.GetAxis(RewiredActions.Horizontal);
        inputData.Vertical = ((int)DisabledInput.vertical > 0) ? 0 : userControllablecontroller.PlayerInput.GetAxis(RewiredActions.Vertical);

        inputData.RightHorizontal = ((int)DisabledInput.RightHorizontal > 0) ? 0 : userControllablecontroller.PlayerInput.GetAxis(RewiredActions.RightHorizontal);
        inputData.RightVertical = ((int)DisabledInput.RightVertical > 0) ? 0 : userControllablecontroller.PlayerInput.GetAxis(RewiredActions.RightVertical);

        // The anima action is read here as an analog value into AnimaAxis, and separately as a
        // held button into AnimaHold by GetValueDirect.
        inputData.AnimaAxis = ((int)DisabledInput.AnimaHold > 0) ? 0 : userControllablecontroller.PlayerInput.GetAxis(RewiredActions.AnimaHold);
    }

    public override void ResetAllInput()
    {
        // Walks every constant from 0 to INPUT_COUNT - 1 through both setters. Each overload
        // ignores indices it has no case for, so axes end at 0 and cached buttons at false.
        // Disable levels are left untouched.
        for (int i = 0; i < (int)DA_InputType.INPUT_COUNT; i++)
        {
            SetInputValue(i, false);
            SetInputValue(i, 0);
        }
    }

    public override float GetAxisInputValue(int inputDataInt, DisabledType disabledType = DisabledType.None)
    {
        // The disable check comes first: a stored level strictly greater than disabledType returns
        // 0. With the default None, any entry raised above None blocks the axis.
        if (GetDisabledInputValue(inputDataInt, disabledType))
        {
            return 0;
        }

        // The global noInput switch silences input for every handler at once; it returns 0 without
        // touching the snapshot.
        if (InputHandlerHelper.noInput)
        {
            return 0;
        }
        // Returns the value last stored by UpdateInputs or SetInputValue; the axis is not
        // re-polled here. Button constants fall to the default and read as 0.
        switch (inputDataInt)
        {
            case (int)DA_InputType.Horizontal:
                return inputData.Horizontal;
            case (int)DA_InputType.Vertical:
                return inputData.Vertical;
            case (int)DA_InputType.RightHorizontal:
                return inputData.RightHorizontal;
            case (int)DA_InputType.RightVertical:
                return inputData.RightVertical;
            case (int)DA_InputType.AnimaHold:
                return inputData.AnimaAxis;
            default: return 0;
        }

    }

    public override void SetInputValue(int type, float value)
    {
        // Only the five axis constants are written; any other index, including every button
        // constant, is ignored.
        switch (type)
        {
            case (int)DA_InputType.Horizontal:
                inputData.Horizontal = value;
                break;
            case (int)DA_InputType.Vertical:
                inputData.Vertical = value;
                break;
            case (int)DA_InputType.RightHorizontal:
                inputData.RightHorizontal = value;
                break;
            case (int)DA_InputType.RightVertical:
                inputData.RightVertical = value;
                break;
            case (int)DA_InputType.AnimaHold:
                inputData.AnimaAxis = value;
                break;
            default:
                break;
        }
    }

    public override void ResetAllDisabledInput()
    {
        // A fresh instance leaves every field at its enum's zero value, so UpdateInputs stops
        // zeroing the axes and every getter treats its input as enabled again.
        DisabledInput = new DA_DisabledInputData();
    }

    /// <summary>
    /// Decides whether the right stick is deflected enough to count as an aim direction.
    /// </summary>
    public bool UseAimDirection()
    {
        // Reads through GetAxisInputValue, so a disabled right-stick axis or noInput counts as 0
        // and pulls the result toward false.
        Vector2 aimAxis = new Vector2(GetAxisInputValue((int)DA_InputType.RightHorizontal), GetAxisInputValue((int)DA_InputType.RightVertical));
        // The threshold on stick deflection is strict: (0.3, 0.4) has magnitude 0.5 and returns
        // false, while (0.4, 0.4) at about 0.566 returns true.
        return aimAxis.magnitude > 0.5f;
    }

    /// <summary>
    /// Static, so DAInputHelper can call it without an instance. A press constant and its Hold twin
    /// map to the same Rewired action; they differ only in whether GetValueDirect polls that action
    /// with GetButtonDown or GetButton.
    /// </summary>
    public static int DAInputTypeToRewiredActionId(int type)
    {
        switch (type)
        {

            case (int)DA_InputType.Horizontal:
                return RewiredActions.Horizontal;
            case (int)DA_InputType.Vertical:
                return RewiredActions.Vertical;

            case (int)DA_InputType.Attack:
                return RewiredActions.Attack;
            case (int)DA_InputType.AttackHold:
                return RewiredActions.Attack;

            case (int)DA_InputType.AttackSpecial:
                return RewiredActions.AttackSpecial;
            case (int)DA_InputType.AttackSpecialHold:
                return RewiredActions.AttackSpecial;

            case (int)DA_InputType.AttackMana:
                return RewiredActions.AttackMana;
            case (int)DA_InputType.AttackManaHold:
                return RewiredActions.AttackMana;

            case (int)DA_InputType.Jump:
                return RewiredActions.Jump;
            case (int)DA_InputType.JumpHold:
                return RewiredActions.Jump;

            case (int)DA_InputType.StopMoveInput:
                return RewiredActions.StopMoveInput;

            case (int)DA_InputType.Select:
                return RewiredActions.Select;

            case (int)DA_InputType.ClickRStick:
                return RewiredActions.ClickRStick;

            case (int)DA_InputType.ClickLStick:
                return RewiredActions.ClickLStick;

            case (int)DA_InputType.Skill:
                return RewiredActions.Skill;
            case (int)DA_InputType.SkillHold:
                return RewiredActions.Skill;

            case (int)DA_InputType.Interact:
                return RewiredActions.Interact;

            case (int)DA_InputType.Validate:
                return RewiredActions.Validate;
            case (int)DA_InputType.ValidateHold:
                return RewiredActions.UIValidate;

            case (int)DA_InputType.Cancel:
                return RewiredActions.Cancel;

            case (int)DA_InputType.RightHorizontal:
                return RewiredActions.RightHorizontal;

            case (int)DA_InputType.RightVertical:
                return RewiredActions.RightVertical;

            case (int)DA_InputType.Crouch:
                return RewiredActions.Crouch;
            case (int)DA_InputType.CrouchHold:
                return RewiredActions.Crouch;

            case (int)DA_InputType.RestEngaged:
                return RewiredActions.RestEngaged;
            case (int)DA_InputType.RestEngagedHold:
                return RewiredActions.RestEngaged;

            case (int)DA_InputType.AnimaHold:
                return RewiredActions.AnimaHold;

            case (int)DA_InputType.UIPrevious:
                return RewiredActions.UIPrevious;

            case (int)DA_InputType.UINext:
                return RewiredActions.UINext;
            case (int)DA_InputType.UIXMenu:
                return RewiredActions.UIXmenu;
            case (int)DA_InputType.UIXMenuHold:
                return RewiredActions.UIXmenu;

            // Constants with no case here, such as SelectHold and ClickLStickHold, return 0.
            // GetValueDirect passes their press constants instead so it reaches the right action.
            default:
                return 0;
        }
    }

    /// <summary>
    /// Reverse of DAInputTypeToRewiredActionId. For actions that have both a press and a hold
    /// constant, the hold argument chooses which one is returned; actions with a single constant
    /// ignore it. Unknown ids fall to the default.
    /// </summary>
    public static int RewiredActionIdToDAInputType(int id, bool hold = false)
    {
        switch (id)
        {
            case RewiredActions.Horizontal:
                return (int)DA_InputType.Horizontal;
            case RewiredActions.Vertical:
                return (int)DA_InputType.Vertical;

            case RewiredActions.Attack:
                if (!hold) return (int)DA_InputType.AttackHold;
                return (int)DA_InputType.Attack;

            case RewiredActions.AttackSpecial:
                if (!hold) return (int)DA_InputType.AttackSpecialHold;
                return (int)DA_InputType.AttackSpecial;

            case RewiredActions.AttackMana:
                if (!hold) return (int)DA_InputType.AttackManaHold;
                return (int)DA_InputType.AttackMana;

            case RewiredActions.Jump:
                if (!hold) return (int)DA_InputType.JumpHold;
                return (int)DA_InputType.Jump;

            case RewiredActions.StopMoveInput:
                return (int)DA_InputType.StopMoveInput;

            case RewiredActions.Select:
                return (int)DA_InputType.Select;

            case RewiredActions.ClickRStick:
                return (int)DA_InputType.ClickRStick;

            case RewiredActions.ClickLStick:
                if (!hold) return (int)DA_InputType.ClickLStickHold;
                return (int)DA_InputType.ClickLStick;

            case RewiredActions.Skill:
                if (!hold) return (int)DA_InputType.SkillHold;
                return (int)DA_InputType.Skill;

            case RewiredActions.Interact:
                return (int)DA_InputType.Interact;

            case RewiredActions.Validate:
                if (!hold) return (int)DA_InputType.ValidateHold;
                return (int)DA_InputType.Validate;

            case RewiredActions.Cancel:
                return (int)DA_InputType.Cancel;

            case RewiredActions.RightHorizontal:
                return (int)DA_InputType.RightHorizontal;

            case RewiredActions.RightVertical:
                return (int)DA_InputType.RightVertical;

            case RewiredActions.Crouch:
                if (!hold) return (int)DA_InputType.CrouchHold;
                return (int)DA_InputType.Crouch;

            case RewiredActions.RestEngaged:
                if (!hold) return (int)DA_InputType.RestEngagedHold;
                return (int)DA_InputType.RestEngaged;

            case RewiredActions.AnimaHold:
                if (hold) return (int)DA_InputType.AnimaHold;
                return (int)DA_InputType.AnimaHold;

            case RewiredActions.UIPrevious:
                return (int)DA_InputType.UIPrevious;

            case RewiredActions.UINext:
                if (hold) return (int)DA_InputType.UINext;
                return (int)DA_InputType.UINext;
            case RewiredActions.UIXmenu:
                if (!hold) return (int)DA_InputType.UIXMenuHold;
                return (int)DA_InputType.UIXMenu;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Stores the level on the field that a press constant shares with its Hold twin, so setting
    /// Attack here also governs AttackHold in GetDisabledInputValue. Only press constants have
    /// cases; other indices are ignored.
    /// </summary>
    public override void SetDisabledInputValue(int type, DisabledType value)
    {
        switch (type)
        {
            case (int)DA_InputType.Horizontal:
                DisabledInput.horizontal = value;
                break;
            case (int)DA_InputType.Vertical:
                DisabledInput.vertical = value;
                break;
            case (int)DA_InputType.Jump:
                DisabledInput.Jump = value;
                break;
            case (int)DA_InputType.Attack:
                DisabledInput.Attack = value;
                break;
            case (int)DA_InputType.AttackSpecial:
                DisabledInput.AttackSpecial = value;
                break;
            case (int)DA_InputType.AttackMana:
                DisabledInput.AttackMana = value;
                break;
            case (int)DA_InputType.Skill:
                DisabledInput.Skill = value;
                break;
            case (int)DA_InputType.StopMoveInput:
                DisabledInput.StopMoveInput = value;
                break;
            case (int)DA_InputType.Interact:
                DisabledInput.Interact = value;
                break;
            case (int)DA_InputType.RightHorizontal:
                DisabledInput.RightHorizontal = value;
                break;
            case (int)DA_InputType.RightVertical:
                DisabledInput.RightVertical = value;
                break;
            case (int)DA_InputType.RestEngaged:
                DisabledInput.RestEngaged = value;
                break;
            case (int)DA_InputType.AnimaHold:
                DisabledInput.AnimaHold = value;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Writes the cached button snapshot only; indices without a case, such as the axis constants,
    /// are ignored.
    /// </summary>
    public override void SetInputValue(int type, bool value)
    {
        switch (type)
        {
            case (int)DA_InputType.Attack:
                inputData.Attack = value;
                break;
            case (int)DA_InputType.AttackHold:
                inputData.AttackHold = value;
                break;
            case (int)DA_InputType.AttackSpecial:
                inputData.AttackSpecial = value;
                break;
            case (int)DA_InputType.AttackSpecialHold:
                inputData.AttackSpecialHold = value;
                break;
            case (int)DA_InputType.AttackMana:
                inputData.AttackMana = value;
                break;
            case (int)DA_InputType.AttackManaHold:
                inputData.AttackManaHold = value;
                break;
            case (int)DA_InputType.Jump:
                inputData.Jump = value;
                break;
            case (int)DA_InputType.JumpHold:
                inputData.JumpHold = value;
                break;
            case (int)DA_InputType.StopMoveInput:
                inputData.StopMoveInput = value;
                break;
            case (int)DA_InputType.Select:
                inputData.Select = value;
                break;
            case (int)DA_InputType.SelectHold:
                inputData.SelectHold = value;
                break;
            case (int)DA_InputType.ClickRStick:
                inputData.ClickRStick = value;
                break;
            case (int)DA_InputType.ClickLStick:
                inputData.ClickLStick = value;
                break;
            case (int)DA_InputType.ClickLStickHold:
                inputData.ClickLStickHold = value;
                break;
            case (int)DA_InputType.Interact:
                inputData.Interact = value;
                break;
            case (int)DA_InputType.Skill:
                inputData.Skill = value;
                break;
            case (int)DA_InputType.SkillHold:
                inputData.SkillHold = value;
                break;
            case (int)DA_InputType.Crouch:
                inputData.Crouch = value;
                break;
            case (int)DA_InputType.CrouchHold:
                inputData.CrouchHold = value;
                break;
            case (int)DA_InputType.RestEngaged:
                inputData.RestEngaged = value;
                break;
            case (int)DA_InputType.RestEngagedHold:
                inputData.RestEngagedHold = value;
                break;
            case (int)DA_InputType.AnimaHold:
                inputData.AnimaHold = value;
                break;
            case (int)DA_InputType.UIPrevious:
                inputData.UIPrevious = value;
                break;
            case (int)DA_InputType.UINext:
                inputData.UINext = value;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads the cached snapshot without polling Rewired, so it returns whatever GetValueDirect,
    /// SetInputValue or ResetAllInput last wrote for that index.
    /// </summary>
    protected override bool GetValueFromData(int inputData)
    {
        // With noInput set, every button reads false here, even though the cached values stay as
        // they were.
        if (InputHandlerHelper.noInput)
        {
            return false;
        }
        switch (inputData)
        {
            case (int)DA_InputType.Attack:
                return this.inputData.Attack;
            case (int)DA_InputType.AttackHold:
                return this.inputData.AttackHold;

            case (int)DA_InputType.AttackSpecial:
                return this.inputData.AttackSpecial;
            case (int)DA_InputType.AttackSpecialHold:
                return this.inputData.AttackSpecialHold;

            case (int)DA_InputType.AttackMana:
                return this.inputData.AttackMana;
            case (int)DA_InputType.AttackManaHold:
                return this.inputData.AttackManaHold;

            case (int)DA_InputType.Jump:
                return this.inputData.Jump;
            case (int)DA_InputType.JumpHold:
                return this.inputData.JumpHold;

            case (int)DA_InputType.StopMoveInput:
                return this.inputData.StopMoveInput;

            case (int)DA_InputType.Select:
                return this.inputData.Select;

            case (int)DA_InputType.SelectHold:
                return this.inputData.SelectHold;

            case (int)DA_InputType.ClickRStick:
                return this.inputData.ClickRStick;

            case (int)DA_InputType.ClickLStick:
                return this.inputData.ClickLStick;

            case (int)DA_InputType.ClickLStickHold:
                return this.inputData.ClickLStickHold;

            case (int)DA_InputType.Interact:
                return this.inputData.Interact;

            case (int)DA_InputType.Skill:
                return this.inputData.Skill;
            case (int)DA_InputType.SkillHold:
                return this.inputData.SkillHold;

            case (int)DA_InputType.Crouch:
                return this.inputData.Crouch;
            case (int)DA_InputType.CrouchHold:
                return this.inputData.CrouchHold;

            case (int)DA_InputType.RestEngaged:
                return this.inputData.RestEngaged;
            case (int)DA_InputType.RestEngagedHold:
                return this.inputData.RestEngagedHold;

            case (int)DA_InputType.AnimaHold:
                return this.inputData.AnimaHold;

            case (int)DA_InputType.Validate:
                return this.inputData.Validate;

            case (int)DA_InputType.ValidateHold:
                return this.inputData.ValidateHold;

            case (int)DA_InputType.UIPrevious:
                return this.inputData.UIPrevious;

            case (int)DA_InputType.UINext:
                return this.inputData.UINext;

            case (int)DA_InputType.UIXMenu:
                return this.inputData.UIXMenu;
            case (int)DA_InputType.UIXMenuHold:
                return this.inputData.UIXMenuHold;

            case (int)DA_InputType.Cancel:
                return this.inputData.Cancel;
            default:
                return false;
        }
    }

    /// <summary>
    /// Polls Rewired now and stores the result in the snapshot, so a later GetValueFromData call
    /// sees it. Press constants use GetButtonDown, which is true only on the frame the button goes
    /// down. Hold constants use GetButton, which is true on every frame while the button is held.
    /// </summary>
    protected override bool GetValueDirect(int inputData)
    {
        // Returns false without touching the snapshot when input is switched off globally or no
        // Rewired player exists.
        if (InputHandlerHelper.noInput || userControllablecontroller.PlayerInput == null)
        {
            return false;
        }
        switch (inputData)
        {
            case (int)DA_InputType.Attack:
                // The assignment expression both caches the polled value and returns it.
                return this.inputData.Attack = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Attack));
            case (int)DA_InputType.AttackHold:
                return this.inputData.AttackHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.AttackHold));

            case (int)DA_InputType.AttackSpecial:
                return this.inputData.AttackSpecial = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.AttackSpecial));
            case (int)DA_InputType.AttackSpecialHold:
                return this.inputData.AttackSpecialHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.AttackSpecialHold));

            case (int)DA_InputType.AttackMana:
                return this.inputData.AttackMana = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.AttackMana));
            case (int)DA_InputType.AttackManaHold:
                return this.inputData.AttackManaHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.AttackManaHold));

            case (int)DA_InputType.Jump:
                return this.inputData.Jump = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Jump));
            case (int)DA_InputType.JumpHold:
                return this.inputData.JumpHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.JumpHold));

            // StopMoveInput has no Hold twin and is read with GetButton, so it stays true for as
            // long as the button is held.
            case (int)DA_InputType.StopMoveInput:
                return this.inputData.StopMoveInput = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.StopMoveInput));

            case (int)DA_InputType.Select:
                return this.inputData.Select = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Select));
            case (int)DA_InputType.SelectHold:
                // Passes the Select constant because SelectHold has no entry in the id table;
                // ClickLStickHold below does the same with ClickLStick.
                return this.inputData.SelectHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.Select));

            case (int)DA_InputType.ClickRStick:
                return this.inputData.ClickRStick = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.ClickRStick));

            case (int)DA_InputType.ClickLStick:
                return this.inputData.ClickLStick = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.ClickLStick));
            case (int)DA_InputType.ClickLStickHold:
                return this.inputData.ClickLStickHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.ClickLStick));

            case (int)DA_InputType.Interact:
                return this.inputData.Interact = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Interact));

            case (int)DA_InputType.Skill:
                return this.inputData.Skill = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Skill));
            case (int)DA_InputType.SkillHold:
                return this.inputData.SkillHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.SkillHold));

            case (int)DA_InputType.Crouch:
                return this.inputData.Crouch = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Crouch));
            case (int)DA_InputType.CrouchHold:
                return this.inputData.CrouchHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.CrouchHold));

            case (int)DA_InputType.Validate:
                return this.inputData.Validate = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Validate));

            case (int)DA_InputType.ValidateHold:
                return this.inputData.ValidateHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.ValidateHold));

            case (int)DA_InputType.Cancel:
                return this.inputData.Cancel = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.Cancel));

            case (int)DA_InputType.RestEngaged:
                return this.inputData.RestEngaged = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.RestEngaged));
            case (int)DA_InputType.RestEngagedHold:
                return this.inputData.RestEngagedHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.RestEngagedHold));

            case (int)DA_InputType.AnimaHold:
                // Only the held form of the anima button exists; its analog value comes from
                // UpdateInputs.
                return this.inputData.AnimaHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.AnimaHold));

            case (int)DA_InputType.UIPrevious:
                return this.inputData.UIPrevious = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.UIPrevious));

            case (int)DA_InputType.UINext:
                return this.inputData.UINext = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.UINext));
            case (int)DA_InputType.UIXMenu:
                return this.inputData.UIXMenu = userControllablecontroller.PlayerInput.GetButtonDown(DAInputTypeToRewiredActionId((int)DA_InputType.UIXMenu));
            case (int)DA_InputType.UIXMenuHold:
                return this.inputData.UIXMenuHold = userControllablecontroller.PlayerInput.GetButton(DAInputTypeToRewiredActionId((int)DA_InputType.UIXMenuHold));
            default:
                return false;
        }
    }
    /// <summary>
    /// A Hold constant checks the field of its press twin. The input counts as disabled only when
    /// the stored level is strictly greater than the queried one, and unlisted indices are never
    /// reported as disabled.
    /// </summary>
    public override bool GetDisabledInputValue(int type, DisabledType disabled)
    {
        switch (type)
        {
            case (int)DA_InputType.Horizontal:
                // Enum comparison uses the underlying values: a stored value of 2 blocks a query
                // made with 1, but not a query made with 2.
                return DisabledInput.horizontal > disabled;
            case (int)DA_InputType.Vertical:
                return DisabledInput.vertical > disabled;
            case (int)DA_InputType.Attack:
                return DisabledInput.Attack > disabled;
            case (int)DA_InputType.AttackHold:
                return DisabledInput.Attack > disabled;
            case (int)DA_InputType.AttackSpecial:
                return DisabledInput.AttackSpecial > disabled;
            case (int)DA_InputType.AttackSpecialHold:
                return DisabledInput.AttackSpecial > disabled;
            case (int)DA_InputType.AttackMana:
                return DisabledInput.AttackMana > disabled;
            case (int)DA_InputType.AttackManaHold:
                return DisabledInput.AttackMana > disabled;
            case (int)DA_InputType.Jump:
                return DisabledInput.Jump > disabled;
            case (int)DA_InputType.JumpHold:
                return DisabledInput.Jump > disabled;
            case (int)DA_InputType.StopMoveInput:
                return DisabledInput.StopMoveInput > disabled;
            case (int)DA_InputType.Interact:
                return DisabledInput.Interact > disabled;
            case (int)DA_InputType.Skill:
                return DisabledInput.Skill > disabled;
            case (int)DA_InputType.SkillHold:
                return DisabledInput.Skill > disabled;
            case (int)DA_InputType.Crouch:
                return DisabledInput.Crouch > disabled;
            case (int)DA_InputType.CrouchHold:
                return DisabledInput.Crouch > disabled;
            case (int)DA_InputType.RightHorizontal:
                return DisabledInput.RightHorizontal > disabled;
            case (int)DA_InputType.RightVertical:
                return DisabledInput.RightVertical > disabled;
            case (int)DA_InputType.RestEngaged:
                return DisabledInput.RestEngaged > disabled;
            case (int)DA_InputType.RestEngagedHold:
                return DisabledInput.RestEngaged > disabled;
            case (int)DA_InputType.AnimaHold:
                return DisabledInput.AnimaHold > disabled;
            default:
                return false;
        }
    }

    /// <summary>
    /// Order matters here: CurrentData must be refreshed from the flags before its rule set is
    /// applied.
    /// </summary>
    public void SetThisFlags(List<Flag> flags)
    {
        allData.RefreshCurrentDataFromFlags(flags);

        ApplyCurrentMappingData();
    }

    /// <summary>
    /// Pushes the current mapping's rule set into this player's Rewired layout manager.
    /// </summary>
    private void ApplyCurrentMappingData()
    {
        // Skips when the current mapping names no rule set or there is no Rewired player yet;
        // nothing here retries the apply later.
        if (allData.CurrentData.ruleSetName != "" && userControllablecontroller.PlayerInput != null)
        {
            // Fetches the named rule set from Rewired's global mapping data. Because the manager's
            // list is replaced rather than appended to, switching mappings never stacks rule sets.
            var ruleSet = ReInput.mapping.GetControllerMapLayoutManagerRuleSetInstance(allData.CurrentData.ruleSetName);
            userControllablecontroller.PlayerInput.controllers.maps.layoutManager.ruleSets.Clear(); // Clear any existing rule sets managed by this manager
            userControllablecontroller.PlayerInput.controllers.maps.layoutManager.ruleSets.Add(ruleSet); // Add the rule set to the manager
            userControllablecontroller.PlayerInput.controllers.maps.layoutManager.Apply(); // Cause the layout manager to apply the rule sets

        }
    }
}
