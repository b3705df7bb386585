using System.Collections.Generic;
using UnityEngine;

namespace Magic.Visual
{
    /// <summary>
    /// A visual broken part by part: each part goes off when destroyed.
    /// </summary>
    public class DestroyableVisual : MagicBehavior
    {
        public List<GameObject> parts = new List<GameObject>();

        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// An index past the last part does nothing.
        /// </summary>
        public void DestroySpecificPart(FightCollider source, int index)
        {
            if (index < 0 || index >= parts.Count || parts[index] == null)
                return;
            parts[index].SetActive(false);
            if (parts.TrueForAll(part => part == null || !part.activeSelf))
                IsDestroyed = true;
        }

        public void SetAsDestroyed()
        {
            foreach (GameObject part in parts)
            {
                if (part)
                    part.SetActive(false);
            }
            IsDestroyed = true;
        }
    }
}
