/*
 * Weapon creator helpers that pick which combo set collection of a PlayerMeleeFightComponent
 * applies, either from a combo input type or by searching the collections for a flag.
 */
using EditableProperty;
using Magic;
using Sirenix.OdinInspector;
using UnityEngine;
using Magic.Managers;
using Magic.WeaponsTransmutations;

public class DAWeaponCreator : WeaponCreator
{
    // Commun copy attributes.
    public ComboData.ComboElement.InputComboType comboType;
    public string comboSetDataPath;

    #region Editor

    public override void CreateAssets()
    {
    }

    /// <summary>
    /// Shown by Odin as a medium inspector button in the Assets/Commands/1 group at half width.
    /// </summary>
    [Button(ButtonSizes.Medium), HorizontalGroup("Assets/Commands/1", Width = .5f, MarginLeft = 0.5f, PaddingRight = 5), PropertyOrder(13)]
    public override void CopyWeapon()
    {
    }

    #endregion Editor

    #region Generic Methods

    private PlayerMeleeFightComponent.ComboSetDataCustomFlagToData GetComboSetDataByComboType(PlayerMeleeFightComponent playerMeleeFightComponent, ComboData.ComboElement.InputComboType comboType)
    {
        switch (comboType)
        {
            case ComboData.ComboElement.InputComboType.Special:
                return playerMeleeFightComponent.allSpecialComboData;

            case ComboData.ComboElement.InputComboType.Mana:
                return playerMeleeFightComponent.allManaComboData;

            // Any input type other than Special or Mana falls back to the normal combo data.
            default:
                return playerMeleeFightComponent.allNormalComboData;
        }
    }

    /// <summary>
    /// Search order is special, then mana, then normal: a collection wins when its data for the
    /// flag differs from its DefaultData. If neither special nor mana has a specific entry, normal
    /// is returned unchecked; e.g. a flag mapped only in mana returns allManaComboData.
    /// </summary>
    private PlayerMeleeFightComponent.ComboSetDataCustomFlagToData GetComboSetDataByFlag(PlayerMeleeFightComponent playerMeleeFightComponent, Flag flag)
    {
        // Select flag type to use
        PlayerMeleeFightComponent.ComboSetDataCustomFlagToData flagToDataList = playerMeleeFightComponent.allSpecialComboData;
        ComboSetData comboSetData = flagToDataList.GetDataDependingOnUniqueFlag(flag);

        if (comboSetData == flagToDataList.DefaultData)
        {
            flagToDataList = playerMeleeFightComponent.allManaComboData;
            comboSetData = flagToDataList.GetDataDependingOnUniqueFlag(flag);
        }
        if (comboSetData == flagToDataList.DefaultData)
        {
            flagToDataList = playerMeleeFightComponent.allNormalComboData;
        }

        return flagToDataList;
    }

    #endregion
}
