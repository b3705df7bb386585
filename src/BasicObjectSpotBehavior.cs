/*
 * Runs a basic spot that spawns one fixed asset once its gate quests are done. The base start
 * first decides whether the spot may spawn at all. The save then checks its quest and one-time
 * rules, and only when those pass is questsValid raised, which unlocks CurrentObjectToSpawn and
 * lets the spawn run.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class BasicObjectSpotBehavior : ObjectSpotBehavior<BasicObjectSpotData>
{
    public new BasicObjectSpotSave SpotSave => base.SpotSave as BasicObjectSpotSave;
    private bool questsValid;
    public override MagicAsset CurrentObjectToSpawn
    {
        get
        {
            if (!CanSpawnObject)
                return null;
            if (!questsValid)
                return null;
            return Data.objectToSpawn;
        }
    }

    

    #region Overrides of ObjectSpotBehavior<BasicObjectSpotData>

    protected override void OnStartAfterAFrame()
    {
        questsValid = false;

        base.OnStartAfterAFrame();

        if (!CanSpawnObject)
            return;
        if (SpotSave.CanSpawnObject())
        {
            SpotSave.ConsumeSpawn();
            // This must be set before SpawnCurrentObject, because its HasSometingToSpawn check
            // reads CurrentObjectToSpawn and would otherwise see null and spawn nothing.
            questsValid = true;

            SpawnCurrentObject();
        }
        else
            questsValid = false;
    }

    protected override void SpawnOnSlotPos(GameObject spawnedObj)
    {
        if(Data.onObjectSpawnAction == null) return;
        Data.onObjectSpawnAction.Execute(this);
    }

    protected override void SpawnOnTargetObject()
    {
        MagicDebug.DebugLogError($"You shouldn't put a target NPC for {Data.name}", Data);
    }
    #endregion
}
