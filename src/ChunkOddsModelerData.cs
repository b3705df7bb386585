/*
 * Tuning for chunk odds: the weight added per proposal, how many run ends it lasts, and which
 * chunks are tracked.
 */
using Magic.Gameplay.DropTable;
using System.Collections.Generic;
using UnityEngine;

public class ChunkOddsModelerData : GameData
{
    public float modifyValueIfProposed = -0.5f;
    public int runDuration = 2;

    public List<LevelChunkData> concernedChunks = new List<LevelChunkData>();

}
