/*
 * Shop weapon trigger that, after each base item change, adds the flags held by randomFlag to the
 * controller.
 */
using UnityEngine;
using Magic;
using Magic.Helpers;
using Debug = UnityEngine.Debug;

public class DAShopWeaponTrigger : DAShopItemTrigger
{

    #region Methods Public
    public override void ItemChange()
    {
        base.ItemChange();
        controller.AddFlags(randomFlag.RandomFlags);
    }
    #endregion

    #region Fields & Properties
    public RandomFlagBehaviour randomFlag;
    #endregion

}
