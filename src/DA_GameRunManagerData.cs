/*
 * Extends the run manager data with breakroom challenge definitions, which
 * DA_GameRunManager.StartRun turns into live instances and starts each run.
 */
using Magic.Gameplay.GameRun;
using Magic.Gameplay.GameRun.Challenges;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class DA_GameRunManagerData : GameRunManagerData
{
    public List<BreakroomChallengeData> breakroomChallenges = new List<BreakroomChallengeData>();
}
