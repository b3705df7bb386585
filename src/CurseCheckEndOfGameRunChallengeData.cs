/*
 * Scores a run from CursesManager state as the sum of two independent checks, each giving 0 when
 * its flag is off. One pays completedGivenPoints per listed group; the other pays
 * choosedCursesGivenPoints at most once, under the ONLY or ALL rule. CreateInstance wraps data in
 * a CurseCheckEndOfGameRunChallenge.
 */
using System.Collections.Generic;
using Magic.Gameplay.GameRun.Challenges;

public class CurseCheckEndOfGameRunChallengeData : EndCheckEndOfGameRunChallengeData
{
    public enum ECheck
    {
        ONLY,
        ALL,
    }

    public bool checkCompleted = false;
    public List<string> completedGroups = new List<string>();
    public int completedGivenPoints = 0;

    public bool checkChoosedCurses = false;
    public List<string> choosedCursesGroups = new List<string>();
    public ECheck choosedCursesCheckBehavior = ECheck.ONLY;
    public int choosedCursesGivenPoints = 0;

    public override EndOfGameRunChallenge CreateInstance( EndOfGameRunChallengeData data )
    {
        return new CurseCheckEndOfGameRunChallenge( data );
    }

    public override int GetPoints()
    {
        return GetCompletedPoints() + GetChoosedCursesPoints();
    }

    int GetCompletedPoints()
    {
        int points = 0;
        if ( checkCompleted )
        {
            // Each listed group is tested on its own: with 3 groups, 2 of them passing
            // HasUnlockAllCurseOfBranch, and completedGivenPoints at 5, this adds 10. A duplicated
            // name is counted twice.
            for ( int iName = 0; iName < completedGroups.Count; iName++ )
            {
                if ( SingletonMagic<CursesManager>.singleton.HasUnlockAllCurseOfBranch( completedGroups[iName] ) )
                {
                    points += completedGivenPoints;
                }
            }
        }
        return points;
    }

    int GetChoosedCursesPoints()
    {
        int points = 0;
        if ( checkChoosedCurses )
        {
            switch ( choosedCursesCheckBehavior )
            {
                case ECheck.ONLY:
                    // ONLY looks at the first group name alone, so the list needs at least one
                    // entry, and any later names are ignored.
                    if ( SingletonMagic<CursesManager>.singleton.HasOnlyCurseOfGroup( choosedCursesGroups[0] ) )
                    {
                        points += choosedCursesGivenPoints;
                    }
                    break;
                case ECheck.ALL:
                    // ALL hands the whole list to HasOneCurseOf in a single call, so the points
                    // are added once at most, however many groups match.
                    if ( SingletonMagic<CursesManager>.singleton.HasOneCurseOf( choosedCursesGroups ) )
                    {
                        points += choosedCursesGivenPoints;
                    }
                    break;
            }
        }
        return points;
    }
}
