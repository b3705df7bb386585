/*
 * Scores a run by difficulty. Easy mode always gives easyModePoints. Otherwise the first
 * DifficultyPoints entry whose difficultyIndex equals the persisted current index gives its
 * givenPoints, and no match gives 0. Each entry also holds the localization terms the matching
 * runtime challenge uses for its texts.
 */
using System.Collections.Generic;
using Magic.Gameplay.GameRun.Challenges;
using Magic.Helpers;

public class DifficultyCheckEndOfGameRunChallengeData : EndCheckEndOfGameRunChallengeData
{
    [System.Serializable]
    public class DifficultyPoints
    {
        [I2Term] public string challengeLocName;
        [I2Term] public string challengeLocDesc;
        public int difficultyIndex;
        public int givenPoints = 10;
    }

    public int easyModePoints = 0;
    public List<DifficultyPoints> difficultyPoints = new();

    public override EndOfGameRunChallenge CreateInstance( EndOfGameRunChallengeData data )
    {
        return new DifficultyCheckEndOfGameRunChallenge( data );
    }

    public override int GetPoints()
    {
        int points = 0;
        if ( PersistentGameData.instance.allData.easyModeEnabled )
        {
            points += easyModePoints;
        }
        else
        {
            var diffPts = GetCurrentDifficultyPoints();
            if ( diffPts != null )
            {
                points += diffPts.givenPoints;
            }
        }
        return points;
    }

    public DifficultyPoints GetCurrentDifficultyPoints()
    {
        // Linear search that returns the first match, so later entries with a duplicate index are
        // never used. For example, index 2 listed with 10 and then 20 points yields 10.
        foreach ( DifficultyPoints diffPoints in difficultyPoints )
        {
            if ( PersistentGameData.instance.allData.currentDifficultyIndex == diffPoints.difficultyIndex )
            {
                return diffPoints;
            }
        }
        return null;
    }
}
