/*
 * Data asset for a quest: the description term, the limit the value must reach, a GUID for save
 * lookup, and a factory for the runtime instance.
 */
using Magic.Helpers;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;




public abstract class QuestContractData : SerializedGameData, IDatabaseSaved
{
	#region SaveLoad

	[HideInInspector]
	[SerializeField]
	private string guid;
    
    public string GetGuid() {
		return guid;
    }

    #endregion



    [SerializeField][I2Term]
    private string questLocKey;
    public string QuestLocKey => questLocKey;

    [SerializeField]
    private int limitNumber;
    public int LimitNumber => limitNumber;

    public abstract QuestContract CreateInstance();
}
