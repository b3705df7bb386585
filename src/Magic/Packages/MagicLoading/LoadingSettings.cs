/*
 * Holds one shared record of load phase times, stamped with real time that ignores time scale.
 */
using UnityEngine;

namespace Magic.Packages.MagicLoading
{
    public static class LoadingSettings
    {
        /// <summary>
        /// When each phase of the current load began, in real seconds since the start.
        /// </summary>
        public class CompleteLoadingData
        {
            /// <summary>
            /// -1 marks a phase not yet reached in this load.
            /// </summary>
            public float loadStart = -1f;
            public float layoutStart = -1f;
            public float generationStart = -1f;
            public float playerSpawn = -1f;
            public float unloadStart = -1f;

            public void Init()
            {
                // Resets the four load marks; unloadStart keeps its value.
                loadStart = layoutStart = generationStart = playerSpawn = -1f;
            }

            public void LoadStarted()
            {
                loadStart = Time.realtimeSinceStartup;
            }

            public void LoadLayoutStarted()
            {
                layoutStart = Time.realtimeSinceStartup;
            }

            public void GenerationStarted()
            {
                generationStart = Time.realtimeSinceStartup;
            }

            public void PlayerSpawnAwake()
            {
                playerSpawn = Time.realtimeSinceStartup;
            }

            public void UnloadAllStarted()
            {
                unloadStart = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// One static instance shared by every loading step.
        /// </summary>
        public static CompleteLoadingData completeLoadingData = new CompleteLoadingData();
    }
}
