/*
 * Defines conditions as CheckElement subclasses, each answering IsFullfilled from current game
 * state. The state read is the persisted run count, the first player's weapon flags, their anima
 * counts, or the soul counter's state and value. The integer, float and flag check objects do the
 * comparisons; these classes only fetch the value to test.
 */
using System.Collections.Generic;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

[System.Serializable]
public class NbRunTriedCheck : CheckElement
{
    public IntValueCheck nbRunCheck = new IntValueCheck();

    public override bool IsFullfilled()
    {
        return nbRunCheck.IsFullfilled(PersistentGameData.instance.allData.runCount);
    }
}

[System.Serializable]
public class PlayerWeaponCheck : CheckElement
{
    public CheckFlag weaponFlagCheck = new CheckFlag();

    /// <summary>
    /// With AND, the loop stops at the first weapon flag that fails, giving false. Otherwise every
    /// flag is checked and the result is that of the last one; with no flags the result is false.
    /// </summary>
    public override bool IsFullfilled()
    {
        PlayerMeleeFightComponent playerMeleeFightComponent = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out playerMeleeFightComponent);

        if (playerMeleeFightComponent != null)
        {
            List<Flag> playerWeaponFlags = new List<Flag>();
            playerMeleeFightComponent.FillWeaponFlags(ref playerWeaponFlags);

            bool res = false;
            foreach (var flagWeaponp in playerWeaponFlags)
            {
                res = weaponFlagCheck.IsValid(flagWeaponp);

                if (!res && weaponFlagCheck.specificCheckBehavior == CheckControllerParams.ECheckBehavior.AND)
                    break;
            }

            return res;
        }
        else
        {
            // Reached both when there is no player and when the player has no melee component.
            MagicDebug.DebugLogError($"No player with Melee fight comp avaiable.", null);
            return false;
        }
    }
}

[System.Serializable]
public class AnimaCheck : CheckElement
{
    public enum EAnimaType { BASE, SUPER, BOTH }
    public EAnimaType animaTypeCheck = EAnimaType.BOTH;

    public FloatValueCheck animaCountCheck = new FloatValueCheck();

    /// <summary>
    /// Reads counts from the first player's AnimaManager when one is found; otherwise it falls back
    /// to DeathApPlayerData, passing 0. BOTH sums the base and rare counts.
    /// </summary>
    public override bool IsFullfilled()
    {
        AnimaManager animaManager = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out animaManager);

        int animaCount = 0;
        switch (animaTypeCheck)
        {
            case EAnimaType.BASE:
                animaCount = (animaManager != null) ? animaManager.AnimaCount : DeathApPlayerData.Instance.GetAnimaCount(0);
                break;

            case EAnimaType.SUPER:
                animaCount = (animaManager != null) ? animaManager.RareAnimaCount : DeathApPlayerData.Instance.GetRareAnimaCount(0);
                break;

            case EAnimaType.BOTH:
                animaCount = (animaManager != null) ? animaManager.AnimaCount + animaManager.RareAnimaCount : DeathApPlayerData.Instance.GetAllAnimaCount(0);
                break;
        }

        return animaCountCheck.IsFullfilled(animaCount);
    }
}

[System.Serializable]
public class SoulCounterCheck : CheckElement
{
    public bool checkState = false;
    public SoulCounterManager.EState wantedState;

    public bool checkValue = false;
    public bool checkIntervalValue = false;
    public enum EIntervalBehavior { IN, OUT}
    public EIntervalBehavior intervalCheckBehavior;

    public IntValueCheck counterCheck = new IntValueCheck();

    public Vector2 interval = new Vector2(1000, 2000);

    /// <summary>
    /// Each enabled test must pass, and with all tests disabled the result is true. The interval is
    /// inclusive: with the default 1000 to 2000, a value of 1500 passes IN and fails OUT, while
    /// 2000 counts as inside.
    /// </summary>
    public override bool IsFullfilled()
    {
        if (checkState && SingletonNoEdit<SoulCounterManager>.singleton.save.soulCounterState != wantedState)
            return false;

        if (checkValue && !counterCheck.IsFullfilled(SingletonNoEdit<SoulCounterManager>.singleton.save.soulCounterValue))
            return false;

        if (checkIntervalValue)
        {
            switch (intervalCheckBehavior)
            {
                case EIntervalBehavior.IN:
                    if (SingletonNoEdit<SoulCounterManager>.singleton.save.soulCounterValue < interval.x || interval.y < SingletonNoEdit<SoulCounterManager>.singleton.save.soulCounterValue)
                        return false;
                    break;

                case EIntervalBehavior.OUT:
                    if (interval.x <= SingletonNoEdit<SoulCounterManager>.singleton.save.soulCounterValue && SingletonNoEdit<SoulCounterManager>.singleton.save.soulCounterValue <= interval.y)
                        return false;
                    break;
            }
        }
            

        return true;
    }
}
