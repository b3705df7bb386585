/*
 * Shows the run summary menu and parks the player's book at a fixed point near this NPC. Trigger
 * handlers are subscribed on enable and removed on disable. Update spawns the book once, when a
 * player exists and holds no book, and aims it at bookTarget. Entering the colliding area re-aims
 * an existing book at bookTarget in static state, and leaving hands it back to the holder's own
 * target. Opening the menu hides the player UI, blocks pause input and locks the camera, and
 * OnMenuClose undoes each of these.
 */
using Magic.Audio;
using Magic.BookTravel;
using Magic.Gameplay;
using Magic.Gameplay.Extensions;
using PassivesDisplay;
using UnityEngine;

public class RunSummaryNPC : GameplayNPC<GameplayNPCData>
{
    public RunSummaryModuleUI runSummaryModuleUI;
    public LockCameraActivable influenceTarget;
    public CollidingEnumerator colEnumerator;
    public TriggerListener safetyTriggerListerner;
    public GameObject bookTarget;
    
    /// <summary>
    /// Becomes true once Update spawns the book or the safety trigger fires, and from then on
    /// Update does nothing.
    /// </summary>
    private bool isSpawned = false;
    
    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();
        // These subscriptions are undone in OnDisableBehavior under the same null checks, so
        // repeated enable and disable cycles do not stack duplicate handlers.
        if (safetyTriggerListerner)
        {
            safetyTriggerListerner.OnTriggerEnter += OnEnterSafetyTrigger;
        }
        
        if (colEnumerator)
        {
            colEnumerator.StartCollidingEvent += OnEnterTrigger;
            colEnumerator.ExitCollidingEvent += OnExitTrigger;
        }
    }

    public override void OnDisableBehavior()
    {
        base.OnDisableBehavior();
        
        if (safetyTriggerListerner)
        {
            safetyTriggerListerner.OnTriggerEnter -= OnEnterSafetyTrigger;
        }
        
        if (colEnumerator)
        {
            colEnumerator.StartCollidingEvent -= OnEnterTrigger;
            colEnumerator.ExitCollidingEvent -= OnExitTrigger;
        }
    }

    protected override void RetrieveMenuModule()
    {
        base.RetrieveMenuModule();
        // Replaces whatever module the base assigned, so the menu that opens is the run summary.
        MenuModule = runSummaryModuleUI;
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);

        var pause = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        // When the game is paused, only the base call has run: the player UI, pause input, input
        // listener and camera stay as they were.
        if (pause.IsPaused) return;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out PlayerUIBehavior ui))
            ui.ShowHideAllUI(false);
        
        runSummaryModuleUI.DisplayUI(false);
        // Pause input and the input listener stay off until OnMenuClose turns them back on and
        // releases the camera lock.
        pause.DisableInput = true;
        inputListener.enabled = false;
        influenceTarget.Activate();
        
    }

    protected override void OnMenuClose()
    {
        EnableInputListener();

        var pause = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        pause.DisableInput = false;
        
        influenceTarget.Deactivate();
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out PlayerUIBehavior ui))
            ui.ShowHideAllUI(true);
    }

    public void EnableInputListener()
    {
        inputListener.enabled = true;
    }

    public void Update()
    {
        if (!isSpawned)
        {
            if (PlayerSpawner.GetFirstPlayer())
            {
                if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out BookHolder bh))
                {
                    if (bh.AttachedBook == null)
                    {
                        // The book spawns half a unit left of bookTarget (x - 0.5, y unchanged).
                        // If the player already holds a book, isSpawned stays false and this check
                        // repeats every frame.
                        bh.SpawnBook(bookTarget.transform.position -new Vector3(.5f,0f), true);
                        bh.AttachedBook.BookTarget = bookTarget.gameObject;
                        bh.AttachedBook.GoToStaticState(true);
                        isSpawned = true;
                    }
                }
            }
        }
        
    }

    private void OnEnterTrigger(GameObject arg1, Collider2D arg2)
    {
        if (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out BookHolder bh))
        {
            if (bh.AttachedBook != null)
            {
                bh.AttachedBook.BookTarget = bookTarget.gameObject;
                bh.AttachedBook.GoToStaticState(true);
            }
        }
    }

    private void OnExitTrigger(GameObject obj)
    {
        if (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out BookHolder bh))
        {
            if (bh.AttachedBook != null)
            {
                // Returns the book to the holder's own target and takes it out of static state.
                bh.AttachedBook.BookTarget = bh.booktarget;
                bh.AttachedBook.GoToStaticState(false);
            }
        }
    }

    private void OnEnterSafetyTrigger(Collider2D obj)
    {
        // Only sets the flag, so entering this trigger before a book has spawned stops Update from
        // ever spawning one.
        if (isSpawned) return;
        isSpawned = true;
    }
    
}
