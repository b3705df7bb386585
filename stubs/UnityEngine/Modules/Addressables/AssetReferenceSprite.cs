// Stand-in for Addressables: a reference to a sprite.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
    }
}
