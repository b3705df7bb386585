/*
 * Resets parts of the first player's run state, either at once or after a delay. It removes two
 * weapon slots and undoes curses by removing their statuses and their global data modifiers. The
 * weapon step and the curse step are each gated by their own flag.
 */
using Magic.Helpers;
using System.Collections.Generic;
using UnityEngine;

public class ResetPlayerStuffGameAction : GameAction
{
    public bool resetWeapons = true;
    public bool resetScythe = true;
    public bool resetCurses = true;

    public float delay;

    [ImportantField(ImportantFieldSettings.ShowArray)] public List<GenericStatusData> statusToRemoveException;

    public override void Action(MonoBehaviour actionCaller)
    {
        if (delay <= 0)
        {
            EffectiveAction();
        }
        else
        {
            MagicUtility.RunAfter(() =>
            {
                EffectiveAction();
            }, delay);
        }
    }

    private void EffectiveAction()
    {
        ResetWeapons();
        ResetCurses();
    }

    private void ResetWeapons()
    {
        if (!resetWeapons) return;

        PlayerMeleeFightComponent fightComponent = null;
        (PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out fightComponent);

        if (fightComponent == null)
        {
            MagicDebug.DebugLogError("Can't reset weapons, there is no PlayerMeleeFightComponent on player !", this);
            return;
        }

        // Only slot indexes 1 and 2 are removed.
        fightComponent.RemoveWeapon(1);
        fightComponent.RemoveWeapon(2);
    }

    private void ResetCurses()
    {
        if (!resetCurses) return;
        RemoveStatusFromCurses();
        RemoveModifiersFromCurses();      
    }

    private void RemoveStatusFromCurses()
    {
        // Statuses listed in statusToRemoveException are appended to the curse statuses and are
        // removed along with them.
        var list = DeathApPlayerData.Instance.GetStatusFromCurses();
        list.AddRange(statusToRemoveException);

        if (list == null || list.Count == 0) return;

        StatusBehavior status = null;

        (PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller?.TryGetSpecificBehavior<StatusBehavior>(out status);

        if (status == null)
        {
            return;
        }

        status.RemoveStatusFromData(list);
    }

    private void RemoveModifiersFromCurses()
    {
        var modifiers = DeathApPlayerData.Instance.GetModifiersFromCurses();
        // A null or empty list leaves the global modifier manager untouched.
        if (modifiers == null || modifiers.Count == 0) return;

        foreach (var modifier in modifiers)
        {
            SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(modifier, false);
        }
    }

    void RemoveScythes()
    {
        if (resetScythe)
        {

        }
    }
}
