/*
 * Turns the ghost transforms to face the direction of motion, blended with the rotation kept from
 * the previous moving frame.
 */
using System;
using UnityEngine;

namespace Magic.Visual
{
    [Serializable]
    public class MotionOrientation : MotionEffects.MotionEffectComponent
    {
        public Transform[] ghosts;
        public Renderer[] renderers;
        public float blendRotation;
        /// <summary>
        /// An extra 90 degree yaw applied after the look rotation.
        /// </summary>
        Quaternion look = Quaternion.Euler(0f, 90f, 0f);
        Quaternion rotation, lastRotation;

        public override void MotionEffectUpdate(Vector3 lastPosition, Vector3 currentPosition)
        {
            // With no movement, LookRotation would get a zero vector, so the previous rotation is
            // kept.
            if (lastPosition == currentPosition) return;
            // A blendRotation of 0 takes the new direction outright, and 1 keeps lastRotation.
            rotation = Quaternion.Lerp(Quaternion.LookRotation(currentPosition - lastPosition, Vector3.up) * look,
                lastRotation, blendRotation);
            for (int i = 0; i < ghosts.Length; i++)
            {
                // The renderers array is indexed in parallel with ghosts, so it needs at least as
                // many entries.
                if (renderers[i].enabled)
                    ghosts[i].transform.rotation = rotation;
            }

            lastRotation = rotation;
        }
    }

}
