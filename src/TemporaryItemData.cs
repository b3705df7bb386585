/*
 * Configures a temporary item for TemporaryItemHolder. It sets which event wins the item (reaching
 * a finish room or using an elevator) and which loses it (being hit). It also holds the actions
 * run when the item is obtained, delivered or lost, plus actions that keep running while it is
 * carried.
 */
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// Data for a temporary item
/// </summary>
public class TemporaryItemData : GameData
{
    public enum EWinBehavior
    {
        TO_LEVEL_END,
        ELEVATOR_INTERACT
    }

    public enum ELoseBehavior
    {
        ON_HIT,
    }

    public EWinBehavior winBehavior;
    public ELoseBehavior loseBehavior;

    public List<GameAction> onObtainItem = new List<GameAction>();
    public List<GameAction> onCarryItemSuccessfully = new List<GameAction>();
    public UpdatableGameActionGroup duringCarryActions = new UpdatableGameActionGroup();
    public List<GameAction> onLoseItem = new List<GameAction>();
}
