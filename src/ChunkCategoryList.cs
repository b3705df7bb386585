/*
 * Keeps a designer-edited list of chunk categories, each with a name, icon, localized name term
 * and background color. Callers read the names through AllChunkName or look up a full entry by
 * name with GetChunk.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using I2.Loc;
using System;
using Magic.Helpers;

public class ChunkCategoryList : SingletonSerializedScriptableObject<ChunkCategoryList>
{
    #region CLASS

    [Serializable]
    public class ChunkInfo
    {
        public string name;
        public Sprite icon;
        [I2TermAttribute]
        public string ingameName;
        public Color bgColor = Color.black;
    }

    #endregion

    #region VARIABLES
    private List<string> allName;
    #endregion

    #region PROPERTY
    /// <summary>
    /// The name list is built on the first read and rebuilt only while it is null. Later changes to
    /// all are not reflected once it exists.
    /// </summary>
    public List<string> AllChunkName
    {
        get
        {
            if (allName == null)
                RefreshChunkNames();

            return allName;
        }
    }
    #endregion

    #region DESIGN VARIABLES
    public List<ChunkInfo> all = new List<ChunkInfo>();
    #endregion

    #region METHODS

    /// <summary>
    /// Copies each entry's name in list order, so index i of the result matches all[i].
    /// </summary>
    private void RefreshChunkNames()
    {
        if (allName == null)
        {
            allName = new List<string>(all.Count);
        }
        allName.Clear();

        for (int i = 0; i < all.Count; i++)
        {
            allName.Add(all[i].name);
        }
    }

    /// <summary>
    /// Linear search with exact, case-sensitive comparison. Returns the first entry whose name
    /// matches, or null when none does.
    /// </summary>
    public ChunkInfo GetChunk(string searchName)
    {
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].name == searchName)
                return all[i];
        }

        return null;
    }
    #endregion

}

public class ChunkCategoryAttribute : PropertyAttribute
{ }
