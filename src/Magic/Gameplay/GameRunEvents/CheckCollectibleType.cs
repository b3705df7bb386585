using System;
using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Valid for one of the collectible indices of collectibleTypes, or for any when it is empty.
    /// </summary>
    [Serializable]
    public class CheckCollectibleType
    {
        [Collectible]
        public List<int> collectibleTypes = new List<int>();

        public bool IsValid(int collectibleType)
        {
            return collectibleTypes == null || collectibleTypes.Count == 0 || collectibleTypes.Contains(collectibleType);
        }
    }
}
