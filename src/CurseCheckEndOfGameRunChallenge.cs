/*
 * Runtime challenge whose Data view is narrowed to CurseCheckEndOfGameRunChallengeData through an
 * as-cast; Copy builds a new instance on the same data and keeps totalValue.
 */
using Magic.Gameplay.GameRun.Challenges;

[System.Serializable]
public class CurseCheckEndOfGameRunChallenge : EndCheckEndOfGameRunChallenge
{
    public CurseCheckEndOfGameRunChallenge( EndOfGameRunChallengeData data ) : base( data ) {}
    protected new CurseCheckEndOfGameRunChallengeData Data => base.Data as CurseCheckEndOfGameRunChallengeData;
    public override EndOfGameRunChallenge Copy()
    {
        return new CurseCheckEndOfGameRunChallenge( Data ) { totalValue = totalValue };
    }
}
