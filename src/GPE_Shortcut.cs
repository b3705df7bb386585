/*
 * Unlocks a teleporter shortcut the first time an object whose root is tagged "Player" enters its
 * trigger, or when UnlockShortcut is called directly. Unlocking registers it with the
 * TeleporterManager and with the first player's ShortcutManager, then runs the unlock actions and
 * shows the feedback object. Selecting it teleports and unblocks the player, either at once or
 * after delayOnTp seconds, and notifies the ShortcutManager. Disabling removes it from both
 * registries.
 */
using UnityEngine;

public class GPE_Shortcut : GpeTeleporter, IOnDisable
{
    public string teleporterName;
    public Sprite shortcutSprite;
    public Color shortcutSpriteColor;
    public float delayOnTp;

    public GameAction[] ToDoOnUnlocked;

    public GameObject onActivateFeedbackGameObject;

    private bool isUnlocked;

    public void OnDisableBehavior()
    {
        // The singleton is checked before removal, so disabling still works when no
        // TeleporterManager exists.
        if (SingletonMagic<TeleporterManager>.singleton)
        {
            SingletonMagic<TeleporterManager>.singleton.RemoveTeleporter(this);
        }

        ShortcutManager shortcutManager = null;
        if (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out shortcutManager))
        {
            shortcutManager.RemoveShortCutToList(this);
        }
    }

    public void SelectionDone()
    {
        // A zero or negative delay teleports within this call; a positive delay defers only the
        // teleport, and the ShortcutManager below is notified at once either way.
        if (delayOnTp > 0)
        {
            Magic.Helpers.MagicUtility.RunAfter(delegate ()
            {
                DoTeleportAndUnblockPlayer(this);
            }, delayOnTp);
        }
        else
        {
            DoTeleportAndUnblockPlayer(this);
        }

        ShortcutManager shortcutManager = null;
        if (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out shortcutManager))
        {
            shortcutManager.OnTPActivated(this, delayOnTp);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.transform.root.tag == "Player" && !isUnlocked)
        {
            UnlockShortcut();
        }
    }

    public void UnlockShortcut()
    {
        // Makes unlocking happen once, so repeated trigger entries or outside calls can't register
        // the teleporter twice or replay the feedback.
        if (isUnlocked)
        {
            return;
        }

        isUnlocked = true;

        // Unlike removal, this expects the TeleporterManager singleton to exist.
        SingletonMagic<TeleporterManager>.singleton.AddTeleporter(this);

        ShortcutManager shortcutManager = null;
        if (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out shortcutManager))
        {
            shortcutManager.AddShortCutToList(this);
        }

        ShortcutActivatedFeedback();
    }

    private void ShortcutActivatedFeedback()
    {
        ToDoOnUnlocked?.Execute(this);
        onActivateFeedbackGameObject?.SetActive(true);
    }
    
    public void OnTeleportToShortcut()
    {
        base.ToDoOnTeleportOn();
    }
}
