/*
 * Ground weapon pickup settings: ejection on take, plus actions for a switch or close.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponCollectibleData : PickableObjectData {
    public EjectionData ejectionOnTakeData;
    public List<GameAction> toDoOnSwitch = new List<GameAction>();
    public List<GameAction> toDoOnClose = new List<GameAction>();
}
