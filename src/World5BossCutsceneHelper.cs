/*
 * Chooses which cutscene the director holds each time the object is enabled: the first-time
 * cutscene until persistent data records the war boss as beaten, then the normal one.
 */
using UnityEngine;
using UnityEngine.Playables;

public class World5BossCutsceneHelper : MagicBehavior, IOnEnable
{
    public PlayableDirector director;

    public PlayableAsset firstTimeBeatCutscene;
    public PlayableAsset normalCutscene;
    #region Dependency Management
    protected override void LinkAllDependencies() { }
    #endregion

    public void OnEnableBehavior()
    {
        // Only the asset is assigned here. Nothing in this class starts playback.
        if (PersistentGameData.instance.allData.hasBeattenWarBoss == true)
        {
            director.playableAsset = normalCutscene;
        }
        else 
        {
            director.playableAsset = firstTimeBeatCutscene;
        }
    }
}
