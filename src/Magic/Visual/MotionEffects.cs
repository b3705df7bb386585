/*
 * Each LateUpdate while the renderer is visible, the current and previous world positions go to
 * every registered motion effect component, and then the current position becomes the previous
 * one. While the object is off-screen, or right after it is instantiated, the stored previous
 * position is marked outdated. The next visible frame then starts with zero movement instead of
 * one large jump.
 */
using System;
using System.Collections;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Magic.Visual
{
    public class MotionEffects : MonoBehaviour, IPooled
    {
        [SerializeField] public MotionEffectComponent[] motionEffectComponents;
        public Renderer rendererVisible;

        Vector3 currentPosition, lastPosition;
        /// <summary>
        /// When set, the next visible frame copies currentPosition into lastPosition before the
        /// components run.
        /// </summary>
        private bool lastPositionIsOutdated;

        void LateUpdate()
        {
            if (!rendererVisible.isVisible)
            {
                lastPositionIsOutdated = true;
                return;
            }

            currentPosition = transform.position;
            if (lastPositionIsOutdated)
            {
                lastPosition = currentPosition;
                lastPositionIsOutdated = false;
            }

            for (int i = 0; i < motionEffectComponents.Length; i++)
            {
                motionEffectComponents[i].MotionEffectUpdate(lastPosition, currentPosition);
            }

            // This is stored after the component loop so that every component sees this frame's
            // movement.
            lastPosition = currentPosition;
        }

        [Serializable]
        public class MotionEffectComponent : MonoBehaviour
        {
            public virtual void MotionEffectUpdate(Vector3 lasPostion, Vector3 currentPositon)
            {
            }
        }

        public IEnumerator OnPrePool()
        {
            yield return MagicSlicer.ReturnInstant;
        }

        public void OnInstantiate()
        {
            // Makes a pooled instance ignore the position it had before it was reused.
            lastPositionIsOutdated = true;
        }

        public void OnRelease()
        {
        }
    }

}
