/*
 * Describes a selectable slot: its id, a localized name term, whether it may be left unselected,
 * and the contracts it offers. Each contract entry has data, a visual asset, a default flag, and a
 * runtime contract set through a property.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RenovatorSlotData : GameData
{
    public string slotID;

    [I2Term]
    public string slotNameTerm;

    public bool canBeUnselected;

    public List<ContractInfo> contracts = new List<ContractInfo>();

    [Serializable]
    public class ContractInfo
    {
        public ContractData data;
        public MagicAsset visualRef;

        public bool isDefaultItem;

        public RenovatorContract AssociatedContract { get; set; }
    }
}
