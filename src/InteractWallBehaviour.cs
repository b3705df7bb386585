/*
 * Makes a wall react to hits from its damage receiver. Each hit triggers a fall animation directed
 * away from the attacker's side, then the disappear animation after timeBeforeDissapear seconds.
 * If no receiver is assigned, it is taken from the controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractWallBehaviour : MagicBehavior, IOnStart
{
    public DamageReceiver receive;

    public Animator anim;
    public BoxCollider2D physCol;

    public float timeBeforeDissapear;

    public void OnStart()
    {
        if (receive)
        {
            receive.OnReceiveHit += OnReceiveHit;
        }
    }

    private void OnReceiveHit(FightCollider col)
    {
        // An attacker exactly at the collider's centre x counts as coming from the left, which
        // gives FallRight.
        if (IsFromRight(col))
        {
            anim.SetTrigger("FallLeft");
        }
        else
        {
            anim.SetTrigger("FallRight");
        }

        StartCoroutine("StartDissapear", timeBeforeDissapear);
    }

    public IEnumerator StartDissapear(float delay)
    {
        yield return new WaitForSeconds(delay);

        anim.SetTrigger("Dissapear");
    }

    private bool IsFromRight(FightCollider col)
    {
        if (col.controller.transform.position.x > physCol.bounds.center.x)
            return true;
        return false;
    }
    protected override void LinkAllDependencies()
    {
        if (receive == null)
            controller.TryGetSpecificBehavior(out receive);
    }
}
