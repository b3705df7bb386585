using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using Magic.Helpers;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class DALevelChunkManager : MonoBehaviour
{
    [System.Serializable]
    public class LevelChunkAndWeight : ObjectAndWeight
    {
        public LevelChunkData chunkData;
        public LevelChunkAndWeight()
        {
        }
        public LevelChunkAndWeight(ObjectAndWeight toCopy) : base(toCopy)
        {
            LevelChunkAndWeight cast = toCopy as LevelChunkAndWeight;
            this.chunkData = cast.chunkData;
        }

        public override string EditorDescription
        {
            get
            {
                if (chunkData != null && !string.IsNullOrEmpty(chunkData.chunkName))
                {
                    return chunkData.category + " : " + chunkData.chunkName;
                }

                return "< No Name >";
            }
        }

        public override bool IsMatch(string searchString)
        {
            string[] searchStrings = searchString.Split(' ');

            for (int i = 0; i < searchStrings.Length; ++i)
            {
                if (chunkData != null && !string.IsNullOrEmpty(chunkData.chunkName) && chunkData.chunkName.IndexOf(searchStrings[i], System.StringComparison.OrdinalIgnoreCase) < 0)
                    return false;
            }

            return true;
        }

        public override void FillAllAssetsAsScriptable(ref List<ScriptableObject> allGameData)
        {
            allGameData.Add(chunkData);
        }
    }

    [System.Serializable]
    public class LevelChunkInfo
    {
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
