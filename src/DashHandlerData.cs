using UnityEngine;

/// <summary>
/// A dash: it covers speed * dashMove(t / duration) along its direction over duration, spends an
/// air charge in the air, then waits cooldown before the next.
/// </summary>
public class DashHandlerData : SkillData
{
    public enum DirectionType
    {
        /// <summary>Along the stick, in any direction.</summary>
        INPUT,
        /// <summary>Along the stick, snapped to the nearest of eight directions.</summary>
        SNAP_BY_INPUT,
        /// <summary>Along the facing only.</summary>
        INPUT_ONLY_HORIZONTAL
    }

    public HandleFloat duration = new HandleFloat(0.25f, nameof(duration), typeof(DashHandler));
    public HandleFloat cooldown = new HandleFloat(0.5f, nameof(cooldown), typeof(DashHandler));
    public float speed = 30f;
    public AnimationCurve dashMove = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public DirectionType directionType = DirectionType.INPUT_ONLY_HORIZONTAL;
    public bool affectByGravity;
    public int maxAirDash = 1;
    /// <summary>How fast the camera follows during the dash, 1 being its usual speed.</summary>
    public float camSpeedMultiplier = 1f;
    /// <summary>The height by which a dash along a ledge is lifted or lowered, at most maxOccurenceByFrame times a step.</summary>
    public float upTranslate = 0.1f;
    public int maxOccurenceByFrame = 3;
    public float deltaBotPositionDetection = 0.1f;
    public float deltaTopPositionDetection = -0.1f;
    /// <summary>Seconds after the dash during which it still breaks doors.</summary>
    public float destroyDoorTimingAfterQuitState = 0.1f;
    public GameAction[] onBeginDashActions = new GameAction[0];
    public GameAction[] onCooldownFinishedActions = new GameAction[0];

    public void OnBeginDash(DashHandler dash)
    {
        onBeginDashActions.Execute(dash);
    }

    public void OnDashCooldownFinished(DashHandler dash)
    {
        onCooldownFinishedActions.Execute(dash);
    }
}
