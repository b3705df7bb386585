using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The keywords that texts name with &lt;kw=name&gt;: each one's title, description and colour.</summary>
[CreateAssetMenu(fileName = "KeywordsList", menuName = "Data/UI/KeywordsList")]
public class KeywordsList : SingletonScriptableObject<KeywordsList>
{
    [Serializable]
    public class KeywordInfo
    {
        public string keywordName;
        [Magic.Helpers.I2Term]
        public string titleTerm;
        [Magic.Helpers.I2Term]
        public string descriptionTerm;
        public Color color = Color.white;
    }

    public List<KeywordInfo> keywords = new List<KeywordInfo>();

    /// <summary>The keyword of that name, ignoring case; null when there is none.</summary>
    public KeywordInfo GetKeywordInfo(string keywordName)
    {
        if (string.IsNullOrEmpty(keywordName))
            return null;
        return keywords.Find(k => string.Equals(k.keywordName, keywordName, StringComparison.OrdinalIgnoreCase));
    }
}
