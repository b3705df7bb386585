/*
 * Pushes an entity away from other overlapping entities each physics step. Trigger enter and exit
 * events from colliders that carry their own OverlapTriggerBehavior add or remove the other
 * entity's movement component in a list. These events can optionally be filtered by controller
 * type. OnFixedUpdate averages the unit directions toward all listed neighbors and adds a
 * fixed-size instant movement the opposite way.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;
using UnityEngine.Serialization;

public class OverlapTriggerBehavior : MagicBehavior, IOnFixedUpdate
{
    public BaseControllerMovement movement;
    public OverlapTriggerData data;

    List<BaseControllerMovement> otherOverlapingMovement = new List<BaseControllerMovement>();
    public bool IsOverlaping => otherOverlapingMovement.Count > 0;

    public void OnFixedUpdate()
    {
        if(otherOverlapingMovement.Count > 0)
        {
            otherOverlapingMovement = MagicUtility.RemoveNull(otherOverlapingMovement);
            if (otherOverlapingMovement.Count == 0)
                return;

            Vector2 beLoaded = Vector2.zero;
            foreach(BaseControllerMovement controller in otherOverlapingMovement)
            {
                // Each neighbor counts equally whatever its distance. Axes disabled in data are
                // zeroed before normalizing, so a neighbor straight above adds nothing when
                // moveOnY is off.
                Vector2 direction = (Vector2)(controller.GetTransformPosition() - movement.GetTransformPosition());
                if (!data.moveOnX)
                    direction.x = 0;
                if(!data.moveOnY)
                    direction.y = 0;

                beLoaded += direction.normalized;
            }

            beLoaded = beLoaded / otherOverlapingMovement.Count;
            Vector2 oppositeDir = beLoaded * -1;
            // Example: a single neighbor at (2,0) gives (1,0), so the push is (-0.5,0) with the
            // default speed. Two neighbors on opposite sides cancel to zero and produce no push.
            movement.AddInstantMovement(oppositeDir.normalized * data.moveSpeedByFrame);
        }
    }

    protected override void LinkAllDependencies()
    {
        if (movement == null)
        {
            movement = controller.GetComponentInChildren<BaseControllerMovement>();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        OverlapTriggerBehavior overlap = collision.GetComponent<OverlapTriggerBehavior>();
        if (overlap == null)
            return;
        if(data.checkControllerType && overlap.controller.controllerType != data.acceptedType)
            return;

        // The Contains check keeps one entry per movement, even if several of its colliders enter.
        if (overlap != null && !otherOverlapingMovement.Contains(overlap.movement))
        {
            otherOverlapingMovement.Add(overlap.movement);
        }
    }


    private void OnTriggerExit2D(Collider2D collision)
    {
        OverlapTriggerBehavior overlap = collision.GetComponent<OverlapTriggerBehavior>();
        if (overlap == null)
            return;
        if (data.checkControllerType && overlap.controller.controllerType != data.acceptedType)
            return;

        if (overlap != null)
        {
            otherOverlapingMovement.Remove(overlap.movement);
        }
    }
}
