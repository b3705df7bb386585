/*
 * Interactable NPC that opens the difficulty picker and mirrors the chosen difficulty in the
 * world. Opening the menu hides the player's UI, shows DifficultyModuleUI in interactive mode and
 * registers itself on it, so the module calls OnDifficultyChange on each step and
 * QuitInteractiveMode on cancel. A change updates a framed sprite and restarts a visual effect,
 * optionally after two chained delays whose pending runs are cancelled when a newer change
 * arrives.
 */
using Magic;
using Magic.Helpers;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;

public class DifficultyNPC : GameplayNPC<GameplayNPCData>
{
    public DifficultyModuleUI difficultyModuleUI;
    public Magic.UI.UIModule nearDifficultyModuleUI;

    public SpriteRenderer frameRenderer;
    public List<Sprite> spriteDifficulties= new List<Sprite>();

    public Sprite easyModeSprite;

    public VisualEffect difficultyEffect;
    public string difficultyIndexFXParam = "Difficulty";

    public float changeSpriteDelay;
    public float changeFromUiDelay;

    public GameAction[] onOpenMenuAction;
    public GameAction[] onDifficultyChange;

    /// <summary>
    /// Handles of pending delayed calls; null when nothing is scheduled.
    /// </summary>
    DelayableManager.DelayableData updateTabIndexDeleyable;
    DelayableManager.DelayableData changeUiDeleyable;

    /// <summary>
    /// Shows the saved difficulty's frame on enable; the effect is stopped so it plays only after a
    /// change.
    /// </summary>
    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();
        UpdateFrame(PersistentGameData.instance.allData.currentDifficultyIndex, PersistentGameData.instance.allData.easyModeEnabled);
        difficultyEffect.Stop();
    }

    protected override void RetrieveMenuModule()
    {
        base.RetrieveMenuModule();

        OnNearModule = nearDifficultyModuleUI;
        MenuModule = difficultyModuleUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        PauseMenu pause = Magic.UI.UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu;
        // Does nothing while the game is paused.
        if (pause.IsPaused) return;


        PlayerUIBehavior ghostUI = null;

        if (((MagicBehavior)PlayerSpawner.GetFirstPlayer()).controller.TryGetSpecificBehavior<PlayerUIBehavior>(ref ghostUI))
        {
            ghostUI.ShowHideAllUI(false);
        }

        difficultyModuleUI.DisplayUI(false);
        nearDifficultyModuleUI.HideUI(false);
        difficultyModuleUI.currentSelectedIndex = PersistentGameData.instance.allData.currentDifficultyIndex;
        base.DisplayNPCMenu(userCtrl);
        difficultyModuleUI.SwitchToInteractiveMode(true);
        difficultyModuleUI.DifficultyNPC = this;
        // The NPC's own input listener stays off until QuitInteractiveMode turns it back on.
        inputListener.enabled = false;
        onOpenMenuAction?.Execute(this);
    }

    /// <summary>
    /// Undoes DisplayNPCMenu: brings back the near prompt, the input listener, pause menu input and
    /// the player's UI.
    /// </summary>
    public void QuitInteractiveMode()
    {
        nearDifficultyModuleUI?.DisplayUI(false);
        EnableInputListener();
        (Magic.UI.UIModuleManager.singleton.GetModule("PauseMenu") as PauseMenu).DisableInput = false;

        PlayerUIBehavior ghostUI = null;

        if (((MagicBehavior)PlayerSpawner.GetFirstPlayer()).controller.TryGetSpecificBehavior<PlayerUIBehavior>(ref ghostUI))
        {
            ghostUI.ShowHideAllUI(true);
        }
    }

    public void EnableInputListener()
    {
        inputListener.enabled = true;
    }

    /// <summary>
    /// Out-of-range indices are clamped and logged: with 3 sprites, index 5 shows sprite 2. Easy
    /// mode uses easyModeSprite, falling back to the indexed sprite when it is unset.
    /// </summary>
    public void UpdateFrame(int forcedIndex, bool easyMode)
    {
        int originalIndex = forcedIndex;
        int goodindex = Mathf.Clamp(originalIndex, 0, spriteDifficulties.Count - 1);
        if (originalIndex != goodindex)
        {
            MagicDebug.DebugLogError($"[GPE_DIFFICULTY]Index {originalIndex} not found in sprite difficulties. Clamped to {goodindex}.");
        }
        frameRenderer.sprite = easyMode && easyModeSprite != null ? easyModeSprite : spriteDifficulties[goodindex];
    }

    /// <summary>
    /// With changeFromUiDelay at 0 the change applies at once; otherwise both pending calls are
    /// cancelled and one new call is scheduled, so fast scrolling applies only the last selection
    /// once the delay has passed.
    /// </summary>
    public void OnDifficultyChange(int newIndex, bool isEasyMode)
    {
        if(changeFromUiDelay == 0)
        {
            EffectiveChangeDifficulty(newIndex,isEasyMode);
        }
        else
        {
            if(changeUiDeleyable != null)
            {
                MagicUtility.CancelRunAfter(changeUiDeleyable);
                changeUiDeleyable = null;
            }
            if (updateTabIndexDeleyable != null)
            {
                MagicUtility.CancelRunAfter(updateTabIndexDeleyable);
                updateTabIndexDeleyable = null;
            }
            changeUiDeleyable = MagicUtility.RunAfter(() => {
                EffectiveChangeDifficulty(newIndex, isEasyMode);
                changeUiDeleyable = null;
            }, changeFromUiDelay);
        }

    }

    private void EffectiveChangeDifficulty(int newIndex,bool isEasyMode)
    {
        // Second delay stage: only the frame sprite waits for changeSpriteDelay, replacing any
        // pending sprite update, while actions and the effect run immediately.
        if (changeSpriteDelay == 0)
        {
            UpdateFrame(newIndex, isEasyMode);
        }
        else
        {
            if (updateTabIndexDeleyable != null)
            {
                MagicUtility.CancelRunAfter(updateTabIndexDeleyable);
            }
            updateTabIndexDeleyable = MagicUtility.RunAfter(() => {
                UpdateFrame(newIndex, isEasyMode);
                updateTabIndexDeleyable = null;
            }, changeSpriteDelay);
        }

        onDifficultyChange?.Execute(this);

        difficultyEffect.Reinit();
        if (difficultyEffect.HasInt(difficultyIndexFXParam))
        {
            // The effect receives -1 for easy mode and the difficulty index otherwise, and only if
            // its graph exposes that int parameter; Stop then Play restarts it from the beginning.
            difficultyEffect.SetInt(difficultyIndexFXParam, isEasyMode ? -1 : newIndex);
        }
        difficultyEffect.Stop();
        difficultyEffect.Play();
    }
}
