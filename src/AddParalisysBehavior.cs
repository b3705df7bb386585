using System;

/// <summary>
/// Makes the controller's hits paralyse what they hit, with the settings of the last hit.
/// </summary>
public class AddParalisysBehavior : MagicBehavior
{
    [Serializable]
    public class ParalisysHitData
    {
        /// <summary>
        /// The paralysed controller's animation stops while it lasts.
        /// </summary>
        public bool isAnimationFrozen;
    }

    public ParalisysHitData lastHitData = new ParalisysHitData();
}
