/*
 * Holds the configured difficulty list and easy mode data, with lookups by list position or by ID.
 * Each Difficulty carries localized terms, unlock quests and a list of effects, and each effect
 * can build its display text from its modifier actions or from a format term.
 */
using Magic.Helpers;

using System;
using System.Collections.Generic;
using UnityEngine;


public class DifficultySystemData : GameData
{
    public EasyModeDifficultyData easyModeData;

    public List<Difficulty> difficulties = new List<Difficulty>();

    /// <summary>
    /// Position in the difficulties list is the index used by the picker and by persistent data; ID
    /// is separate and defaults to -1.
    /// </summary>
    [Serializable]
    public class Difficulty
    {
        [HideInInspector]
        public string groupName = "Difficulty";

        [I2Term]
        public string difficultyTitleTerm;

        [I2Term]
        public string difficultyDescTerm;

        #region Methods

        /// <summary>
        /// Tints the GUI background with this entry's color; EndSetColor restores white.
        /// </summary>
        void BeginSetColor()
        {
            GUI.backgroundColor = color;
        }

        void EndSetColor()
        {
            GUI.backgroundColor = Color.white;
        }

        #endregion

        public Color color = Color.white;
        public int ID = -1;

        [Space]
        public List<QuestContractData> unlockQuests = new List<QuestContractData>();

        [Space]
        public List<DifficultyEffect> effects = new List<DifficultyEffect>();

        [Space]
        public bool hasSpecificDesc;
        [I2Term]
        public string specificDescTerm;
    }

    [Serializable]
    public class DifficultyEffect
    {
        [HideInInspector]
        public string groupName = "Effect";

        public Color color = Color.white;

        public bool instantEffect = true;
        public bool resetQuestOnFullfilled = true;

        public QuestContractData questsToFullfill;

        [Space]
        public List<GameAction> actionsToLaunch = new List<GameAction>();

        #region Methods

        void BeginSetColor()
        {
            GUI.backgroundColor = color;
        }

        void EndSetColor()
        {
            GUI.backgroundColor = Color.white;
        }

        /// <summary>
        /// Refills values from scratch on each call. With hasSpecificDesc the translated term is a
        /// format string fed with the actions' values, so a term "{0}%" with values ["20"] gives
        /// "20%", and a missing translation returns null. Otherwise descriptions of add or remove
        /// modifier actions are joined by newlines, so two such actions give "A\nB".
        /// </summary>
        public string GetDescription(ref List<string> values)
        {
            values.Clear();

            if (hasSpecificDesc)
            {
                string translation = I2.Loc.LocalizationManager.GetTermTranslation(specificDescTerm);
                FillGameActionValue(ref values);
                if (translation == null) return null;
                return string.Format(translation, values.ToArray());
            }
            var result = "";
            foreach (var action in actionsToLaunch)
            {

                switch (action)
                {
                    case AddGlobalDataModifierAction actionData:
                        result += actionData.modifier.description;
                        break;
                    case RemoveGlobalDataModifierAction actionData:
                        result += actionData.modifier.description;
                        break;
                    // Other action types add no text but can still be followed by a separator.
                    default:
                        break;
                }
                // IndexOf finds the first occurrence, so an action listed twice gets a newline
                // after each of its entries, the last one included.
                if (actionsToLaunch.IndexOf(action) < actionsToLaunch.Count - 1)
                {
                    result += "\n";
                }
            }

            return result;
        }

        /// <summary>
        /// Delegates to the list's FillGameActionValues; a null list leaves values untouched.
        /// </summary>
        public void FillGameActionValue(ref List<string> values)
        {
            actionsToLaunch?.FillGameActionValues(ref values);
        }

        public bool hasSpecificDesc;
        [I2Term]
        public string specificDescTerm;

        public List<GameAction> onUnselectActions = new List<GameAction>();

        #endregion
    }

    #region Methods

    /// <summary>
    /// Indexes the list directly, so an out-of-range saved index throws instead of returning null.
    /// </summary>
    public Difficulty GetCurrentDifficulty()
    {
        return difficulties[PersistentGameData.instance.allData.currentDifficultyIndex];
    }

    /// <summary>
    /// Valid indices run from 0 to Count-1; an empty list has none.
    /// </summary>
    public bool HasDifficulty(int index)
    {
        return 0 <= index && index <= difficulties.Count - 1;
    }

    public Difficulty GetDifficulty(int index)
    {
        if (!HasDifficulty(index)) return null;
        return difficulties[index];
    }

    /// <summary>
    /// Returns the first entry with a matching ID, or null when none matches.
    /// </summary>
    public Difficulty GetDifficultyFromId(int id)
    {
        foreach (var diff in difficulties)
        {
            if (diff.ID == id) return diff;
        }
        return null;
    }

    #endregion
}
