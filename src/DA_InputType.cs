/*
 * Integer ids for every input the DA handler understands, passed as plain ints through the input
 * API. The values run contiguously from 0 to 32, and ResetAllInput loops up to INPUT_COUNT. A new
 * id therefore needs the next free value, a larger INPUT_COUNT, and cases in DAInputHandler's
 * switches.
 */
using UnityEngine;

// Class that handle all input type (name / int)
public class DA_InputType : GameplayInputName
{
    public const int Horizontal = 0;
    public const int Vertical = 1;
    public const int Jump = 2;
    public const int JumpHold = 3;
    public const int Attack = 4;
    public const int AttackHold = 5;
    public const int Skill = 6;
    public const int SkillHold = 7;
    public const int StopMoveInput = 8;
    public const int Interact = 9;
    public const int Select = 10;
    public const int SelectHold = 11;
    public const int ClickRStick = 12;
    public const int Validate = 13;
    public const int Cancel = 14;
    public const int RightHorizontal = 15;
    public const int RightVertical = 16;
    public const int Crouch = 17;
    public const int CrouchHold = 18;
    public const int AttackSpecial = 19;
    public const int AttackSpecialHold = 20;
    public const int AttackMana = 21;
    public const int AttackManaHold = 22;
    public const int ClickLStick = 23;
    public const int RestEngaged = 24;
    public const int RestEngagedHold = 25;
    public const int AnimaHold = 26;
    public const int ClickLStickHold = 27;

    public const int UIPrevious = 28;
    public const int UINext = 29;
    public const int ValidateHold = 30;
    public const int UIXMenu = 31;
    public const int UIXMenuHold = 32;

    /// <summary>
    ///  Last value in enum
    /// </summary>
    public const int INPUT_COUNT = 33;
}
