/*
 * Configures a basic spot: the asset it spawns, the actions run when it spawns, whether it spawns
 * only once, and two quest lists with AND/OR rules. One list gates spawning and the other ends
 * repeat spawning.
 */
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

public class BasicObjectSpotData : ObjectSpotData
{
    public bool spawnOneTime;
    public MagicAsset objectToSpawn;

    public GameAction[] onObjectSpawnAction;
    
    #region Overrides of ObjectSpotData

    public override NPCSpotSave CreateSpotSave()
    {
        return new BasicObjectSpotSave(this);
    }

    #endregion


    public EBehavior questsBehavior = EBehavior.AND;

    
    public List<QuestContractData> questsToDo = new List<QuestContractData>();

    public EBehavior questsToStopBehavior = EBehavior.AND;

    public List<QuestContractData> questsToStop = new List<QuestContractData>();
}
