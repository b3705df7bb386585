using System.Collections.Generic;
using UnityEngine;

/// <summary>The icon of each collectible counter, by counter index.</summary>
public class CollectibleSpritesList : SingletonSerializedScriptableObject<CollectibleSpritesList>
{
    public List<Sprite> collectiblesSprites = new List<Sprite>();
}
