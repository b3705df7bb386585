/*
 * Drives an NPC that opens the renovator menu and plays Appear and Disappear animator triggers as
 * the player comes and goes. On approach it shows one localized sentence, picked at random on each
 * enable. Opening disables the pause menu's input, and closing restores it.
 */
using System;
using Magic.UI;
using TMPro;
using UnityEngine;

public class RenovatorNPC : GameplayNPC<GameplayNPCData>
{
    [Magic.Helpers.I2Term] public System.Collections.Generic.List<string> possiblesSentences = new System.Collections.Generic.List<string>();

    public RenovatorUI renovatorModuleUI;
    public TextMeshProUGUI TMPRenovatorNPCText;
    public Animator animator;

    private string randomRenovatorSentence;

    protected override bool ReactivateInputListenerWhenDone => true;

    public override void OnEnableBehavior()
    {
	    base.OnEnableBehavior();
	    this.PickRandomContractorSentence();
    }

    protected override void RetrieveMenuModule()
    {
	    base.RetrieveMenuModule();
	    this.MenuModule = this.renovatorModuleUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
	    // Opening is refused while the game is paused.
	    var pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
	    if (pauseMenu.IsPaused)
	    {
		    return;
	    }
	    base.DisplayNPCMenu(userCtrl);
	    this.MenuModule.DisplayUI(true);
	    pauseMenu.DisableInput = true;
	}

    protected override void OnMenuClose()
    {
	    // Copied from the renovator UI before the base close logic runs.
	    this.HasValidateMenu = this.renovatorModuleUI.HasBuySomething;
	    base.OnMenuClose();
	    (SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu).DisableInput = false;
    }

    protected override void OnNearNPC(GameObject obj, Collider2D col)
    {
	    base.OnNearNPC(obj, col);
	    // The sentence is only written when a near module exists, while the Appear trigger always
	    // fires.
	    if (this.OnNearModule != null)
	    {
		    this.TMPRenovatorNPCText.SetText(I2.Loc.LocalizationManager.GetTermTranslation(this.randomRenovatorSentence));
	    }
	    this.animator.SetTrigger("Appear");
    }

    protected override void OnLeaveNPC(GameObject obj)
    {
	    base.OnLeaveNPC(obj);
	    this.animator.SetTrigger("Disappear");
    }

    private void PickRandomContractorSentence()
    {
	    // Integer Random.Range excludes the upper bound, so any index from 0 to Count - 1 can come
	    // out; an empty list makes the indexer throw.
	    this.randomRenovatorSentence = this.possiblesSentences[UnityEngine.Random.Range(0, this.possiblesSentences.Count)];
    }
}
