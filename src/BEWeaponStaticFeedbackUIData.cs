/*
 * Plain data asset with no logic: two loadable asset references, two flags, two float timings
 * defaulting to 1 and 0.3, and a color list.
 */
using System.Collections.Generic;
using UnityEngine;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class BEWeaponStaticFeedbackUIData : GameData
{
    public MagicAsset vfxWeapon;
    public MagicAsset movingObjectUI;

    public bool isTravelling;
    public bool disableBigImage = true;
    public float timerAfterOpen = 1;

    public List<Color> rarityColor = new List<Color>();
    public float timeBeforeTravelling = 0.3f;
}
