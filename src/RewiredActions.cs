/*
 * Integer action ids for the Rewired input library. Each id is tagged through ActionIdFieldInfo
 * with the "Default" category and a display name. The numbers are neither contiguous nor in
 * declaration order: 4 to 8, 15 and 29 to 32 do not appear. Each one must equal the id of the
 * matching action in Rewired's input configuration. Changing a value silently binds the name to a
 * different action. Use these constants wherever an action id is needed rather than literal
 * numbers.
 */
using UnityEngine;
using Rewired;

public static class RewiredActions {
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Horizontal")]
    public const int Horizontal = 0;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Vertical")]
    public const int Vertical = 1;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Jump")]
    public const int Jump = 2;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Attack")]
    public const int Attack = 3;
    /// <summary>
    /// AttackSpecial and AttackMana are listed next to Attack but use ids 25 and 26, so ordering by
    /// declaration does not match ordering by id.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Attack Special")]
    public const int AttackSpecial = 25;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Attack Mana")]
    public const int AttackMana = 26;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Validate")]
    public const int Validate = 9;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Cancel")]
    public const int Cancel = 10;
    /// <summary>
    /// The field name StopMoveInput differs from the display name "StopMove"; code refers to the
    /// field, while Rewired tools show the display name.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "StopMove")]
    public const int StopMoveInput = 11;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Select")]
    public const int Select = 12;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "ClickRStick")]
    public const int ClickRStick = 13;
    /// <summary>
    /// ClickLStick is 33 even though its pair ClickRStick is 13; neither value can be derived from
    /// the other.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "ClickLStick")]
    public const int ClickLStick = 33;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Interact")]
    public const int Interact = 14;
    /// <summary>
    /// Skill is 16, and id 15 is not defined here.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Skill")]
    public const int Skill = 16;
    /// <summary>
    /// The right-stick axes 17 and 18 are separate from the Horizontal and Vertical movement axes 0
    /// and 1.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "RightHorizontal")]
    public const int RightHorizontal = 17;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "RightVertical")]
    public const int RightVertical = 18;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Crouch")]
    public const int Crouch = 19;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "Pause")]
    public const int Pause = 20;
    /// <summary>
    /// UI navigation ids 21 to 24 are distinct from the gameplay ids, so menu and gameplay input
    /// are looked up separately.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIHorizontal")]
    public const int UIHorizontal = 21;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIVertical")]
    public const int UIVertical = 22;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIValidate")]
    public const int UIValidate = 23;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UICancel")]
    public const int UICancel = 24;
    /// <summary>
    /// UIZoom is 27, while its counterpart UIZoomMinus is 42, at the end of the list.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIZoom")]
    public const int UIZoom = 27;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIXmenu")]
    public const int UIXmenu = 28;
    /// <summary>
    /// Ids 34 to 42 were declared in sequence after the gap from 29 to 32.
    /// </summary>
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "RestEngaged")]
    public const int RestEngaged = 34;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "AnimaHold")]
    public const int AnimaHold = 35;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UI Next")]
    public const int UINext = 36;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UI Previous")]
    public const int UIPrevious = 37;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIYmenu")]
    public const int UIYmenu = 38;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "OpenShortcut")]
    public const int OpenShortcut = 39;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIVerticalRight")]
    public const int UIVerticalRight = 40;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIHorizontalRight")]
    public const int UIHorizontalRight = 41;
    [Rewired.Dev.ActionIdFieldInfo(categoryName = "Default", friendlyName = "UIZoomMinus")]
    public const int UIZoomMinus = 42;
}
