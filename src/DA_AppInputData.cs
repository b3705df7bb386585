/*
 * Per-character input snapshot shared by DAInputHandler's getters and setters. Button actions come
 * in pairs: the plain field caches the last GetButtonDown result, which is true for one frame, and
 * the Hold field caches the last GetButton result. The float fields hold analog axis values.
 */
using UnityEngine;

/// <summary>
/// Input data type
/// </summary>

public class DA_AppInputData : GenericInputData
{
    public bool Jump;
    public bool JumpHold;

    public bool Attack;
    public bool AttackHold;

    public bool AttackSpecial;
    public bool AttackSpecialHold;

    public bool AttackMana;
    public bool AttackManaHold;

    public bool Skill;
    public bool SkillHold;

    public bool StopMoveInput;

    public bool Interact;

    public bool Select;
    public bool SelectHold;

    public bool ClickRStick;

    public bool ClickLStick;
    public bool ClickLStickHold;

    public float RightHorizontal;
    public float RightVertical;

    public bool Crouch;
    public bool CrouchHold;

    public bool Validate;
    public bool ValidateHold;

    public bool Cancel;

    public bool RestEngaged;
    public bool RestEngagedHold;

    public bool AnimaHold;
    public float AnimaAxis;

    public bool UIValidate;
    public bool UIValidateHold;

    public bool UIPrevious;
    public bool UINext;

    public bool UIXMenu;
    public bool UIXMenuHold;

    /// <summary>
    /// Overrides the base axes, so generic code reads the same left-stick values that
    /// DAInputHandler writes.
    /// </summary>
    public override float Horizontal { get; set; }
    public override float Vertical { get; set; }
}
