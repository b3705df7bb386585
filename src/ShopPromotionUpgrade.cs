/*
 * Permanent upgrade that, when applied, turns on the upgrades manager's shop discount.
 */
using Magic.Core;
using Magic.Gameplay.DropTable;
using UnityEngine;

public class ShopPromotionUpgrade : PermanentUpgrade
{
    public override void ApplyUpgrade()
    {
        SingletonMagic<PermanentUpgradesManager>.singleton.ShopDiscount = true;
    }
}
