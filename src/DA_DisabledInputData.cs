/// <summary>
/// Disable level per action, with one field per press/hold pair; DAInputHandler treats an input as
/// disabled when its level exceeds the queried level, and a fresh instance starts every field at
/// the enum's zero value.
/// </summary>
public class DA_DisabledInputData : GenericDisabledInputData
{
    public DisabledType horizontal;
    public DisabledType vertical;
    public DisabledType Jump;
    public DisabledType Attack;
    public DisabledType AttackSpecial;
    public DisabledType AttackMana;
    public DisabledType Skill;
    public DisabledType Crouch;
    public DisabledType StopMoveInput;
    public DisabledType Interact;
    public DisabledType RightHorizontal;
    public DisabledType RightVertical;
    public DisabledType Cancel;
    public DisabledType RestEngaged;
    public DisabledType AnimaHold;
}
