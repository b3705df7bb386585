/*
 * Runtime challenge for weapon upgrade checks; Copy creates a new instance on the same Data and
 * keeps totalValue.
 */
using Magic.Gameplay.GameRun.Challenges;

[System.Serializable]
public class WeaponUpgradeCheckEndOfGameRunChallenge : EndCheckEndOfGameRunChallenge
{
    public WeaponUpgradeCheckEndOfGameRunChallenge( EndOfGameRunChallengeData data ) : base( data ) {}
    public override EndOfGameRunChallenge Copy()
    {
        return new WeaponUpgradeCheckEndOfGameRunChallenge( Data ) { totalValue = totalValue };
    }
}
