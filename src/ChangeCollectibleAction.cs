/*
 * Adds to or spends from the count of one collectible type in the global PlayerData, and shows the
 * change as a signed number.
 */
using Magic.SaveData.PlayerData;
using UnityEngine;

public class ChangeCollectibleAction : PlayerDataAction, IGameActionWithValue
{
    public enum ChangeType
    {
        Add,
        Remove
    }
    
    public ChangeType changeType = ChangeType.Add;

    /// <summary>
    /// Contextual value = 0
    /// </summary>
    [Collectible] 
    public int collectibleType = CollectibleModule.SoulIndex;
    
    public int value = 0;

    public override void Apply(MagicCustomController controller)
    {
        switch (changeType)
        {
            case ChangeType.Add: PlayerData.instance.IncrementCollectibleCount(
                    0, collectibleType, value); break;
            case ChangeType.Remove: PlayerData.instance.SpendCollectible(
                    0, collectibleType, value); break;
        }
    }

    public string GetValueAsString()
    {
        // Example: value 3 shows "3" for Add and "-3" for Remove; no plus sign is added for Add.
        return $"{(changeType == ChangeType.Add ? +1 : -1) * value}";
    }
}
