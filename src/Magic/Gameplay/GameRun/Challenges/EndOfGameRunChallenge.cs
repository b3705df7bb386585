/*
 * Holds a challenge's data and points for one run, and survives saving by swapping the data
 * reference for an ID. OnBeforeSave writes the ID into save_data and OnAfterLoad looks the data
 * back up. After loading, Data stays null until OnAfterLoad runs.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Magic.Gameplay.GameRun.Challenges
{
    /// <summary>
    /// One run's state of an end-of-run challenge: the points it gives. The save keeps the data by
    /// its savable ID.
    /// </summary>
    [Serializable]
    public abstract class EndOfGameRunChallenge : ISaveCallbackReceiver
    {
        /// <summary>
        /// Not serialized, so only save_data carries it across a save.
        /// </summary>
        [NonSerialized] private EndOfGameRunChallengeData data;
        [SerializeField] private string save_data;
        [SerializeField] protected int totalValue;

        protected EndOfGameRunChallenge(EndOfGameRunChallengeData data)
        {
            this.data = data;
        }

        public EndOfGameRunChallengeData Data => data;
        public int TotalValue => totalValue;

        public abstract EndOfGameRunChallenge Copy();

        /// <summary>
        /// Called by GameRunManager.StopRun.
        /// </summary>
        public abstract void OnRunEnd();

        public virtual string GetChallengeTitleTranslated()
        {
            // Returns empty strings when there is no data, e.g. before OnAfterLoad.
            return data != null ? LocalizationManager.GetTermTranslation(data.challengeLocName) : "";
        }

        public virtual string GetChallengeDescriptionTranslated()
        {
            return data != null ? LocalizationManager.GetTermTranslation(data.challengeLocDesc) : "";
        }

        public void OnBeforeSave()
        {
            save_data = ScriptableSaveDatabase.Instance.GetSavableIDFromScriptable(typeof(EndOfGameRunChallengeData), data);
        }

        public void OnAfterLoad()
        {
            data = (EndOfGameRunChallengeData)ScriptableSaveDatabase.Instance.GetScriptableReferenceFromSavableID(typeof(EndOfGameRunChallengeData), save_data);
        }
    }
}
