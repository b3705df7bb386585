/*
 * Turns an Activatable on while the player is inside the trigger area and off when they leave; the
 * target comes from the controller if not assigned.
 */
using UnityEngine;

public class TriggerPlayerDetectActivatorBehaviour : MagicBehavior, IOnStart {
    public BoxCollider2D detector;
    public Activatable toActivate;
    public void OnStart() {
        if (detector == null) {
            detector = GetComponent<BoxCollider2D>();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        // The root's tag is checked so a collider on any child of the player counts.
        if (!collision.transform.root.CompareTag("Player")) {
            return;
        }
        toActivate.Activate(true);
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (!collision.transform.root.CompareTag("Player")) {
            return;
        }
        toActivate.Activate(false);
    }

    protected override void LinkAllDependencies() {
        if (toActivate == null) {
            controller.TryGetSpecificBehavior(out toActivate);
        }
    }
}
