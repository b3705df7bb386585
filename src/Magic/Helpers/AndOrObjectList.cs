using System;
using System.Collections.Generic;

namespace Magic.Helpers
{
    /// <summary>
    /// A group of a random list: AND gives what each active child gives, OR draws one active child
    /// by weight.
    /// </summary>
    [Serializable]
    public class AndOrObjectList : ObjectContainer
    {
        public enum EAndOr
        {
            OR,
            AND
        }

        public EAndOr andOr = EAndOr.OR;
        public List<ObjectContainer> allAssets = new List<ObjectContainer>();

        /// <summary>
        /// The summed weight of the active children: 0 when nothing can be drawn.
        /// </summary>
        public float CurrentTotalWeight
        {
            get
            {
                float total = 0f;
                foreach (ObjectContainer child in allAssets)
                {
                    if (child != null && child.CurrentActiveState)
                        total += child.CurrentWeight;
                }
                return total;
            }
        }

        /// <summary>
        /// The number of entries under this group, nested lists included.
        /// </summary>
        public int GetTotalAssetCount()
        {
            List<ObjectAndWeight> entries = new List<ObjectAndWeight>();
            CollectEntries(entries);
            return entries.Count;
        }

        public override void RefreshWithModifiers(bool weightsOnly)
        {
            base.RefreshWithModifiers(weightsOnly);
            foreach (ObjectContainer child in allAssets)
            {
                child?.RefreshWithModifiers(weightsOnly);
            }
        }

        public override void ReinitTemporaryDisable()
        {
            base.ReinitTemporaryDisable();
            foreach (ObjectContainer child in allAssets)
            {
                child?.ReinitTemporaryDisable();
            }
        }

        /// <summary>
        /// OR draws nothing when no active child has a weight above zero.
        /// </summary>
        public override void Pick(Random random, List<ObjectAndWeight> result, bool disablePicked)
        {
            if (!CurrentActiveState)
                return;
            if (andOr == EAndOr.AND)
            {
                foreach (ObjectContainer child in allAssets)
                {
                    if (child != null && child.CurrentActiveState)
                        child.Pick(random, result, disablePicked);
                }
                return;
            }
            float total = CurrentTotalWeight;
            if (total <= 0f)
                return;
            double roll = random.NextDouble() * total;
            ObjectContainer chosen = null;
            foreach (ObjectContainer child in allAssets)
            {
                if (child == null || !child.CurrentActiveState || child.CurrentWeight <= 0f)
                    continue;
                chosen = child;
                roll -= child.CurrentWeight;
                if (roll < 0)
                    break;
            }
            chosen.Pick(random, result, disablePicked);
        }

        public override void CollectEntries(List<ObjectAndWeight> entries)
        {
            foreach (ObjectContainer child in allAssets)
            {
                child?.CollectEntries(entries);
            }
        }
    }
}
