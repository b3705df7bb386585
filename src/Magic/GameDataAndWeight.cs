/*
 * Weighted entry whose payload is a GameData asset; its description shows the asset's name, and
 * the asset joins collected asset lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Magic
{
    /// <summary>
    /// A random list entry that gives a data asset.
    /// </summary>
    [Serializable]
    public class GameDataAndWeight<T> : ObjectAndWeight where T : GameData
    {
        public T item;

        public GameDataAndWeight()
        {
        }

        /// <summary>
        /// Base fields come through ObjectAndWeight's copy, and the new entry shares the same asset
        /// reference.
        /// </summary>
        public GameDataAndWeight(GameDataAndWeight<T> toCopy) : base(toCopy)
        {
            item = toCopy.item;
        }

        public override string EditorDescription => item != null ? item.name : "<None>";

        public override void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
        {
            if (item != null)
                allGameData.Add(item);
        }
    }
}
