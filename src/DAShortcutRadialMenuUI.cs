/*
 * A radial menu of the first player's shortcuts. SetupOnDisplay lays out one wedge per shortcut,
 * the first player's radial axes pick a wedge by angle, and the validate button calls that
 * shortcut's SelectionDone. Cancel never fires, and hiding marks the ShortcutManager's menu as
 * closed.
 */
using System;
using Magic;
using Magic.Gameplay;
using Magic.UI;
using Rewired;
using TMPro;
using UnityEngine;

public class DAShortcutRadialMenuUI : Magic.UI.RadialMenuUI
{
    public int maxButton = 6;

    /// <summary>
    /// Distance of each icon from its button's centre.
    /// </summary>
    public float iconCenterDistance = 10f;

    public GameAction[] onItemSelected;

    DelayableManager.DelayableData hideCoroutine;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        DAPauseManager.singleton.EnableMenuInputRule();

        // Ends any delayed task stored in hideCoroutine.
        if (hideCoroutine != null)
            DelayableManager.EndThis(hideCoroutine.id);
    }
    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

        ShortcutManager shortCut;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out shortCut))
        {
            shortCut.IsMenuDisplayed = false;
        }

        // The menu input rule stays on while the game is paused.
        if (!PauseManager.IsPaused)
            DAPauseManager.singleton.EnableMenuInputRule(false);
    }

    protected override bool GetArrowDirection(ref float angleDirection)
    {
        float xAxis = ReInput.players.Players[0].GetAxis((int)InputHandler.InputTypeEnum.RadialSelectGameplayHorizontal);
        float yAxis = ReInput.players.Players[0].GetAxis((int)InputHandler.InputTypeEnum.RadialSelectGameplayVertical);

        // Dead zone of 0.2 on both axes. The angle is counted from +X toward +Y in -180 to 180, so
        // x = 0, y = 1 gives 90.
        if (Mathf.Abs(xAxis) < 0.2f && Mathf.Abs(yAxis) < 0.2f)
        {
            return false;
        }

        angleDirection = Vector2.SignedAngle(Vector2.right, new Vector2(xAxis, yAxis));
        return true;
    }

    protected override void PushButton(int buttonIndex)
    {
        base.PushButton(buttonIndex);

        ShortcutManager shortCut;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out shortCut))
        {
            shortCut.ShortcutList[buttonIndex].SelectionDone();
        }
    }

    protected override void SelectButton(int buttonIndex)
    {
        //To update camera good position !
        if(buttonIndex != currentSelectedButtonIndex)
        {
            // These fire only when the selection changes, before the base updates
            // currentSelectedButtonIndex.
            for (int i = 0; i < onItemSelected.Length; i++)
            {
                onItemSelected[i].Action(this);
            }
        }

        base.SelectButton(buttonIndex);
        centralText.SetText(buttons[currentSelectedButtonIndex].buttonName);
    }

    protected override bool IsPushingValidate()
    {
        return ReInput.players.Players[0].GetButtonDown((int)InputHandler.InputTypeEnum.Button4Gameplay);
    }

    protected override bool IsPushingCancel()
    {
        return false;
    }

    /// <summary>
    /// Rotates wedge buttonCount by 360/totalButton and turns its icon back upright. With 4 buttons
    /// and buttonCount 1: rotation 90, bounds (90, 180), fill 0.25, icon at 45° giving (7.07, 7.07)
    /// for distance 10. A lone button puts its icon at 90°, giving (0, 10).
    /// </summary>
    public void SetButton(int shortcutIndex, int buttonCount, int totalButton, GPE_Shortcut shortCut)
    {
        float degPerObj = 360f / totalButton;

        buttons[shortcutIndex].gameObject.SetActive(true);
        buttons[shortcutIndex].transform.localEulerAngles = new Vector3(0, 0, buttonCount * degPerObj);

        buttons[shortcutIndex].buttonIcon.sprite = shortCut.shortcutSprite;
        buttons[shortcutIndex].iconTransform.localEulerAngles = new Vector3(0, 0, -buttonCount * degPerObj);

        float iconAngle = totalButton == 1 ? 90f : degPerObj / 2f;
        iconAngle *= Mathf.Deg2Rad;

        buttons[shortcutIndex].iconTransform.localPosition = new Vector3(iconCenterDistance * Mathf.Cos(iconAngle), iconCenterDistance * Mathf.Sin(iconAngle), 0);

        buttons[shortcutIndex].angleBounds = new Vector2(buttonCount * degPerObj, (buttonCount + 1) * degPerObj);
        buttons[shortcutIndex].selectionImage.fillAmount = 1.0f / totalButton;
        buttons[shortcutIndex].buttonName = shortCut.teleporterName;
    }

    //Setup button depending on shortcut - First shortcut are selected -> select first button
    public void SetupOnDisplay()
    {
        ShortcutManager shortCut;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out shortCut))
        {
            // Every button is hidden first, then one is enabled per shortcut, so buttons must hold
            // at least as many entries as ShortcutList. With no shortcuts, the arrow is hidden.
            for (int i = 0; i < buttons.Count; i++)
            {
                buttons[i].gameObject.SetActive(false);
            }

            int currentButtonCount = 0;

            for (int i = 0; i < shortCut.ShortcutList.Count; i++)
            {
                SetButton(i, currentButtonCount, shortCut.ShortcutList.Count, shortCut.ShortcutList[i]);
                currentButtonCount++;
            }

            if(shortCut.ShortcutList.Count == 0)
            {
                centralText.SetText("No shortcut available");
            }
            arrow.gameObject.SetActive(shortCut.ShortcutList.Count != 0);
        }
    }
}
