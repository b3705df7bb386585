/*
 * Designer-set settings read by PickableChooserGPE: how candidates are chosen, how many are drawn,
 * how many picks end the choice, and which actions run on each pick and when the pick limit is
 * reached.
 */
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using UnityEngine;

public class PickableChooserGPEData : GameData
{
    public enum EPickableType
    {
        LIST,
        RANDOM_LIST
    }
    public EPickableType pickableType = EPickableType.RANDOM_LIST;

    /// <summary>
    /// Range only limits the inspector value. The chooser uses it as the target count of successful
    /// random draws.
    /// </summary>
    [Range(2, 5)]
    public int possibleChoices = 2;
    /// <summary>
    /// Compared by equality with the pick count, so values below 1 never trigger
    /// onMaxPickReachedActions.
    /// </summary>
    public int maxPick = 1;
    public bool disableSelectedItem = true;
    
    [Space]
    public RandomListContainer possiblesPickablesRandomList = new RandomListContainer();

    [Space]
    public List<MagicAsset> possiblesPicakablesList = new List<MagicAsset>();

    [Space]
    public RandomListContainer allWeaponsRandomList = new RandomListContainer();
    
    [Space]
    public List<GameAction> onPickObjectActions = new List<GameAction>();
    public List<GameAction> onMaxPickReachedActions = new List<GameAction>();
}
