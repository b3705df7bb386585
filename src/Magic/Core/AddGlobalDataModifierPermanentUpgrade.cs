/*
 * Permanent upgrade that, when applied, registers a GlobalDataModifier with
 * GlobalDataModifierManager. If unique is set, a modifier already in CurrentModifiers is not added
 * again.
 */
using System;
using Magic.Core;
using UnityEngine;

namespace Magic.Core
{
    public class AddGlobalDataModifierPermanentUpgrade : PermanentUpgrade
    {
        public GlobalDataModifier modifier;
        public bool unique;

        public override void ApplyUpgrade()
        {
            if (unique && GlobalDataModifierManager.singleton.CurrentModifiers.Contains(modifier))
            {
                // Do not add already there
                return;
            }
            GlobalDataModifierManager.singleton.AddModifier(modifier);
        }
    }
}
