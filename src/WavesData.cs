using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Sirenix.OdinInspector;

/// <summary>
/// One wave of an arena: the enemies its ground and flying spawners bring, shared out in turn
/// between them, and the actions run when the wave starts.
/// </summary>
public class WavesData : SerializedScriptableObject
{
    public List<MagicAsset> groundEnemies = new List<MagicAsset>();

    public List<MagicAsset> flyEnemies = new List<MagicAsset>();

    public List<GameAction> onWaveStart = new List<GameAction>();
}
