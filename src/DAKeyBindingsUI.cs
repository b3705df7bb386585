/*
 * Extends the key binding screen so the options menu ignores input while the choose-key dialog is
 * open, and runs configurable actions on display, validation and cancel. It also links controller
 * navigation between the input type buttons, a two-column grid of bindings and a reset button.
 */
using Magic.UI;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class DAKeyBindingsUI : KeyBindingsUI
{
    public OptionsMenuUI optionMenu;
    public Button resetButton;

    public GameAction[] onDisplayChooseDialog;

    public GameAction[] onValidateChange;
    public GameAction[] onCancelChange;

    public override void DisplayChooseKeyDialog(bool conflict = false)
    {
        base.DisplayChooseKeyDialog(conflict);

        optionMenu.IsInputDisabled = true;
        onDisplayChooseDialog?.Execute(this);
    }

    public override void OnValidation()
    {
        base.OnValidation();

        onValidateChange?.Execute(this);
    }

    public override void OnCancel()
    {
        base.OnCancel();

        onCancelChange?.Execute(this);
    }

    public override System.Collections.IEnumerator HideChooseKeyDialog()
    {
        // Input goes back to the options menu only after the base hide coroutine has finished.
        yield return StartCoroutine(base.HideChooseKeyDialog());
        optionMenu.IsInputDisabled = false;
    }

    protected override void InitKeyBindingsElements()
    {
        base.InitKeyBindingsElements();
    }

    protected override void InitButtonElements()
    {
        base.InitButtonElements();

        //Set reset button's navigation
        Selectable first = keyBindingList[0].selectable;
        Selectable last = keyBindingList[keyBindingList.Count - 1].selectable;

        Navigation nav = first.navigation;
        nav.selectOnUp = resetButton;
        first.navigation = nav;

        nav = resetButton.navigation;
        nav.selectOnUp = last;
        resetButton.navigation = nav;

        //Set input type buttons' navigation
        nav = keyboardButton.button.navigation;
        nav.selectOnDown = first;
        keyboardButton.button.navigation = nav;

        nav = joypadButton.button.navigation;
        nav.selectOnDown = first;
        joypadButton.button.navigation = nav;

        // Even indexes form the left column and odd indexes the right, so up and down step by two.
        // With five entries, index 3 goes down to reset, and index 4 has no right neighbour, so it
        // keeps its existing right link.
        bool isLeftOption = true;
        for (int i = 0; i < keyBindingList.Count; i++)
        {
            nav = keyBindingList[i].selectable.navigation;

            if (i - 2 >= 0)
                nav.selectOnUp = keyBindingList[i - 2].selectable;
            else
                nav.selectOnUp = keyboardButton.button;

            if (i + 2 < keyBindingList.Count)
                nav.selectOnDown = keyBindingList[i + 2].selectable;
            else
                nav.selectOnDown = resetButton;

            if (isLeftOption)
            {
                if (i + 1 < keyBindingList.Count)
                    nav.selectOnRight = keyBindingList[i + 1].selectable;
            }
            else
            {
                if (i - 1 >= 0)
                    nav.selectOnLeft = keyBindingList[i - 1].selectable;
            }

            keyBindingList[i].selectable.navigation = nav;
            isLeftOption = !isLeftOption;
        }
    }

    public GameObject GetFirstKeyElement()
    {
        // Returns null for an empty list instead of indexing it.
        if (keyBindingList.Count <= 0)
            return null;

        return keyBindingList[0].selectable.gameObject;
    }
}
