/*
 * Arena manager that may add one random extra reward to the arena's rewards and can attach a quest
 * to a wave. GetArenaRewards runs SelectAdditionalReward, which rolls against a chance that grows
 * with the player's failed tries, and appends the picked asset. InstantiateMainReward passes
 * whatever picks are stored to the spawned DA_ArenaReward. After the last wave's actions, the
 * quest of the DA_WavesData at currentWaveIndex - 1 is created; once it finishes, it runs actions
 * on each spawned enemy. HandleRewards can skip the rewards, and HardStopArena can kill enemies
 * and empty the spawners before stopping.
 */
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class DA_GPEArenaManager : GPEArenaManager
{
    /// <summary>
    /// Quest of the current wave; UnregisterQuest releases the previous one before a new one is
    /// made, so at most one is registered.
    /// </summary>
    private QuestContract questWave;
    private DA_WavesData currentQuestWaveData;
    public System.Action OnArenaDone;

    public override GameObject InstantiateMainReward()
    {
        GameObject rewardContainer = base.InstantiateMainReward();
        DA_ArenaReward reward = null;
        MagicCustomController customController = rewardContainer.GetComponent<MagicCustomController>();
        // The reward gets this arena's seed index and the extra rewards currently stored; a
        // container without a DA_ArenaReward behaviour is returned unchanged.
        if (rewardContainer && customController && customController.TryGetSpecificBehavior(out reward))
        {
            reward.ArenaIndex = GetFinalArenaSeedIndex();

            for (int i = 0; i < additionalReward.Count; i++)
            {
                reward.AddAdditionalReward(additionalReward[i]);
            }
        }
        return rewardContainer;
    }

    protected override int GetFinalArenaSeedIndex()
    {
        // Example: base index 3 on level 2 gives 5.
        int levelIndex = DALevelManager.Instance.GetCurrentLevelIndex();

        return base.GetFinalArenaSeedIndex() + levelIndex;
    }

    protected override List<MagicAsset> GetArenaRewards()
    {
        List<MagicAsset> rewards = base.GetArenaRewards();
        
        // The pick runs anew on every call, replacing the previous additional rewards.
        SelectAdditionalReward();
        
        if (additionalReward != null)
        {
            for (int i = 0; i < additionalReward.Count; i++)
            {
                // Entries with an empty GUID are left out of the returned list but stay in
                // additionalReward.
                if (additionalReward[i]?.assetRef.Guid == "")
                {
                    continue;
                }

                rewards.Add(additionalReward[i].assetRef);
            }
        }
        return rewards;
    }

    private List<DA_ArenaRewardSettings.RandomRewardInfo> additionalReward = new List<DA_ArenaRewardSettings.RandomRewardInfo>();

    protected override void OnLastWaveAllActionsDone()
    {
        base.OnLastWaveAllActionsDone();
        // A negative index means there is no wave to look up, so no quest is set up.
        int nextIndex = currentWaveIndex - 1;
        if (nextIndex < 0)
            return;
        
        currentQuestWaveData = null;
        
        UnregisterQuest();

        // Only DA_WavesData waves carry a quest; for other waves, or when questData is null, the
        // previous quest is still cleared and nothing replaces it.
        DA_WavesData wavesData = arenaData.wavesData[nextIndex] as DA_WavesData;
        if (wavesData != null)
        {
            currentQuestWaveData = wavesData;
            questWave = wavesData.questData?.CreateInstance();
            questWave?.RegisterOnFinishedListener(OnQuestDone);
            questWave?.OnEnable();
        }
    }

    private void OnQuestDone(QuestContract quest)
    {
        UnregisterQuest();

        // The actions run once per enemy in _spawnedEnemies, with that enemy's controller as the
        // target.
        foreach (var spawnedEnemy in _spawnedEnemies)
        {
            currentQuestWaveData.eachEnemyActionsOnQuestDone?.Execute(spawnedEnemy.controller);
        }
    }

    private void UnregisterQuest()
    {
        if(questWave != null)
        {
            // Passing false removes the listener added in OnLastWaveAllActionsDone before the
            // quest is disabled.
            questWave.RegisterOnFinishedListener(OnQuestDone, false);
            questWave.OnDisable();
            questWave = null;
        }
    }

    private void SelectAdditionalReward()
    {
        additionalReward.Clear();
        
        // Both rolls come from the arena's own random generator rather than UnityEngine.Random.
        System.Random rng = this.GetArenaCurrentRandom();

        float probabilityToTry = (float) rng.NextDouble();
        // Example: with no failures and no bonus the chance is 0.25, so a first roll of 0.2 passes
        // and 0.3 fails.
        float summAdditionalRewardProbabilityOverFail = DA_ArenaRewardSettings.Instance.probabilityOverFails.Evaluate(DeathApPlayerData.Instance.GetArenaRewardFailed());

        summAdditionalRewardProbabilityOverFail += DA_ArenaRewardSettings.Instance.probabilityBonus.GetValue(controller);

        if (probabilityToTry <= summAdditionalRewardProbabilityOverFail)
        {
            float probability = (float) rng.NextDouble();
            float summ = 0;

            // Walks the chances as running sums and takes the first entry whose sum reaches the
            // roll, so at most one reward is added. With chances 0.3 and 0.5, a roll of 0.6 passes
            // 0.3 and stops at 0.8, picking the second; a roll above the total picks nothing.
            foreach (var additionnalReward in DA_ArenaRewardSettings.Instance.RandomRewardRepartition.Values)
            {
                summ += additionnalReward.chance;

                if (probability <= summ)
                {
                    additionalReward.Add(additionnalReward);
                    break;
                }
            }

            // The failure count is reset on a passed first roll even when the second roll picks
            // nothing; a failed roll raises it, and with it the next chance.
            DeathApPlayerData.Instance.ResetArenaRewardFailed();
        }
        else
        {
            DeathApPlayerData.Instance.IncreaseArenaRewardFailed();
        }
    }
    
    public bool giveReward = true;

    public override void HandleRewards()
    {
        // With giveReward off, the doors still open and the camera frame is turned off, but no
        // rewards are handled.
        if(giveReward)
            base.HandleRewards();
        else
        {
            OpenDoorsAtEnd();
            ActivateCameraFrame(false);
        }

        // OnArenaDone and the ritual animation run in both cases; the ritual plays only when the
        // first player's animation is a PlayerControllerAnimation.
        OnArenaDone?.Invoke();
        
        (PlayerSpawner.GetFirstPlayer().anim as PlayerControllerAnimation)?.PlayRitual(DA_ArenaRewardSettings.Instance.ritualEndArenaAnimIndex, DA_ArenaRewardSettings.Instance.canCancelRitual);
    }
    
    public void HardStopArena(bool giveRewards, bool killAllEnemies)
    {
        if (killAllEnemies)
        {
            // Walks backwards so indices stay valid if a kill removes the enemy from
            // _spawnedEnemies.
            for (int i = _spawnedEnemies.Count - 1; i >= 0; i--)
            {
                SimpleDeathManager deathMan;
                ClassicHealthManager lifeMan;

                if (_spawnedEnemies[i].controller.TryGetSpecificBehavior(out deathMan))
                {
                    // Set before the damage so the kill skips its next death action.
                    deathMan.DisableNextDeathAction = true;
                }

                if (_spawnedEnemies[i].controller.TryGetSpecificBehavior(out lifeMan))
                {
                    // Twice the current max life exceeds any remaining health up to that maximum.
                    lifeMan.ApplyDamage(lifeMan.CurrentMaxLife*2, true);
                }
            }

            // Clearing pending spawns keeps the spawners from refilling the arena after the kill.
            foreach (var spawner in SpawnersGround)
            {
                spawner.ToSpawn.Clear();
            }
            
            foreach (var spawner in SpawnersFly)
            {
                spawner.ToSpawn.Clear();
            }
        }

        StopArena(giveRewards);
    }
}
