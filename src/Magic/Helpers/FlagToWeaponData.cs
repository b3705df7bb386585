using System.Collections.Generic;

namespace Magic.Helpers
{
    /// <summary>
    /// The weapon flags, read from the flag couples of an attack set group.
    /// </summary>
    public class FlagToWeaponData : GameData
    {
        public List<ASG_Group> extractDataFrom = new List<ASG_Group>();
        public List<global::Flag> weaponFlags = new List<global::Flag>();

        /// <summary>
        /// Replaces weaponFlags with the flags of from's couples.
        /// </summary>
        protected virtual void ExtractDataFrom(ASG_Group.ASG_GroupFlagToData from)
        {
            weaponFlags.Clear();
            foreach (var couple in from.flagToDataCouples)
            {
                if (couple != null && couple.flag != null && !weaponFlags.Contains(couple.flag))
                    weaponFlags.Add(couple.flag);
            }
        }
    }
}
