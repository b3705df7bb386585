/*
 * Runtime challenge whose title and description follow the current difficulty. Both text getters
 * use the same order. In easy mode, or when no DifficultyPoints entry matches the current
 * difficulty index, they fall back to the base texts. Otherwise they translate the matching
 * entry's term, or return a fixed placeholder when that term is an empty string. Copy keeps the
 * data and totalValue.
 */
using I2.Loc;
using Magic.Gameplay.GameRun.Challenges;
using Magic.Helpers;

[System.Serializable]
public class DifficultyCheckEndOfGameRunChallenge : EndCheckEndOfGameRunChallenge
{
    public DifficultyCheckEndOfGameRunChallenge( EndOfGameRunChallengeData data ) : base( data ) {}

    /// <summary>
    /// The as-cast yields null when the wrapped data is of another type.
    /// </summary>
    public new DifficultyCheckEndOfGameRunChallengeData Data => base.Data as DifficultyCheckEndOfGameRunChallengeData;

    public override EndOfGameRunChallenge Copy()
    {
        return new DifficultyCheckEndOfGameRunChallenge( Data ) { totalValue = totalValue };
    }

    public override string GetChallengeTitleTranslated()
    {
        if ( PersistentGameData.instance.allData.easyModeEnabled )
        {
            return base.GetChallengeTitleTranslated();
        }

        var diffPts = Data.GetCurrentDifficultyPoints();

        if ( diffPts == null )
        {
            return base.GetChallengeTitleTranslated();
        }

        // Only an exact empty string selects the placeholder; any other value is sent to the
        // localization lookup.
        if ( diffPts.challengeLocName != "" )
        {
            return LocalizationManager.GetTermTranslation( diffPts.challengeLocName );
        }

        return "<Challenge Title Term Not Specified>";
    }

    public override string GetChallengeDescriptionTranslated()
    {
        if ( PersistentGameData.instance.allData.easyModeEnabled )
        {
            return base.GetChallengeDescriptionTranslated();
        }

        // Re-reads the current difficulty entry on each call, so the text follows difficulty
        // changes made after construction.
        var diffPts = Data.GetCurrentDifficultyPoints();

        if ( diffPts == null )
        {
            return base.GetChallengeDescriptionTranslated();
        }

        if ( diffPts.challengeLocDesc != "" )
        {
            return LocalizationManager.GetTermTranslation( diffPts.challengeLocDesc );
        }

        return "<Challenge Title Term Not Specified>";
    }
}
