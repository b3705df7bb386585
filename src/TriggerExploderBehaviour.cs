/*
 * A hit-triggered explosive: when its damage receiver is hit while armed, it waits
 * data.timeBeforeExplodeAfterHit seconds, runs data.onExplode, then disarms for data.cooldownTime
 * seconds. OnUpdate counts the cooldown down, rearms at zero, shows the flower sprite and enables
 * the receiver while armed (bud sprite and receiver off otherwise), and tints the sprite red
 * during the wait.
 */
using UnityEngine;

public class TriggerExploderBehaviour : MagicBehavior, IOnStart, IOnUpdate {
    public DamageReceiver receive;
    public SpriteRenderer spriteRenderer;
    public Sprite bud;
    public Sprite flower;

    public TriggerExploderData data;

    private float currentCooldownTime;
    private bool armed;
    private bool exploding;

    public void OnStart() {
        if (receive) {
            receive.OnReceiveHit += OnReceiveHit;
        }
    }

    private void OnReceiveHit(FightCollider col) {
        // armed stays true while waiting, so exploding is checked to let only the first hit in
        // the delay start an Explode coroutine.
        if (armed && !exploding) {
            StartCoroutine("Explode", data.timeBeforeExplodeAfterHit);
        }
    }

    private System.Collections.IEnumerator Explode(float time) {
        exploding = true;
        yield return new WaitForSeconds(time);
        foreach (var action in data.onExplode) {
            action.Action(controller);
        }
        exploding = false;
        armed = false;
        currentCooldownTime = data.cooldownTime;
    }

    protected override void LinkAllDependencies() {
        
    }

    public void OnUpdate() {
        // At zero the countdown still runs each frame, dips below zero and snaps back, so armed is
        // set true on the first frame and every frame after.
        if (currentCooldownTime >= 0) {
            currentCooldownTime -= Time.deltaTime;
            if (currentCooldownTime <= 0) {
                currentCooldownTime = 0;
                armed = true;
            }
            
        }
        if (armed) {
            spriteRenderer.sprite = flower;
            receive.gameObject.SetActive(true);
        }
        else {
            spriteRenderer.sprite = bud;
            receive.gameObject.SetActive(false);
        }
        if (exploding) {
            spriteRenderer.color = Color.red;
        }
        else {
            spriteRenderer.color = Color.white;
        }
    }
}
