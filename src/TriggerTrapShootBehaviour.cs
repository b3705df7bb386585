/*
 * A trap that, while activated, plays its attack animation and attacks data.delayBeforeShoot
 * seconds later, at most once per data.cooldown seconds.
 */
using UnityEngine;

public class TriggerTrapShootBehaviour : Activatable, IOnUpdate {
    public ClassicFightComponent fight;
    public ControllerAnimation anim;
    public TriggerTrapShootData data;

    float currentCooldown;
    public void OnUpdate() {
        // The cooldown fills even while inactive, so a rested trap fires on the first frame it
        // becomes active.
        if (currentCooldown < data.cooldown) {
            currentCooldown += Time.deltaTime;
            return;
        }

        if (IsActivated()) {
            currentCooldown = 0;
            Activate();
        }
    }

    public void Activate() {
        anim.Animator.SetTrigger("Atk");
        StartCoroutine(WaitBeforeShoot());
    }

    private System.Collections.IEnumerator WaitBeforeShoot() {
        yield return new WaitForSeconds(data.delayBeforeShoot);
        fight.ChooseAndPerformAttack(false);
    }
}
