/*
 * Draws a motion trail by spreading ghost sprites along the segment from the current position back
 * to the last one, using more ghosts the farther the object moved.
 */
using System;
using UnityEngine;

namespace Magic.Visual
{
    [Serializable]
    public class MotionBlurObject : MotionEffects.MotionEffectComponent
    {
        public float minPositionDelta;
        public SpriteRenderer[] ghosts;
        public int currentSteps;
        public Color spriteColor;

        public override void MotionEffectUpdate(Vector3 lastPosition, Vector3 currentPosition)
        {
            float distance = Vector2.Distance(lastPosition, currentPosition);
            // The distance is scaled, clamped to at least 1 and at most the ghost count, then
            // truncated; distance 0.5 with minPositionDelta 4 gives 2 ghosts.
            currentSteps = (int)Mathf.Clamp(distance * minPositionDelta, 1, ghosts.Length);
            float alphaStep = 1f / currentSteps;
            // Every ghost gets the same alpha of 1.5 / currentSteps, so 2 ghosts are drawn at
            // alpha 0.75 each.
            Color gColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, alphaStep + alphaStep * .5f);
            for (int i = 0; i < currentSteps; i++)
            {
                ghosts[i].enabled = true;
                // Ghost i sits at fraction (i + 1) / currentSteps of the way back, so the last
                // active ghost lands exactly on lastPosition.
                ghosts[i].transform.position = Vector3.Lerp(currentPosition, lastPosition, alphaStep * (i + 1));
                ghosts[i].color = gColor;
            }

            // Ghosts beyond this frame's count are hidden so a shorter trail leaves no stale
            // sprites.
            for (int i = currentSteps; i < ghosts.Length; i++)
            {
                ghosts[i].enabled = false;
            }
        }
    }


}
