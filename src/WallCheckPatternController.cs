/*
 * A wall checker that reads wall, cliff and ground results from a PatternDetector and caches them
 * in fields. It refreshes them on a timer in OnUpdate, or at once through RefreshWalls. The cached
 * values back the overridden properties and, when the base's animation flags allow, the wallFront
 * and wallBack animator parameters. HasCliffBack is not refreshed here and changes only through
 * its setter.
 */
using UnityEngine;

public class WallCheckPatternController : WallCheckController, IOnUpdate
{
    #region Public Fields

    public bool detectSmallWalls = true;
    public bool checkCenterCellForFrontWall = true;
    public PatternDetector patternDetector;
    public float refreshWallsEvery = 0.15f;

    #endregion



    #region Private Fields

    private bool hasWallFront;
    private bool hasWallBack;
    private bool hasCliffFront;
    private bool hasCliffBack;
    private bool isOnGround;
    private float sinceLast;

    #endregion



    #region Public Properties

    public override bool HasWallFront
    {
        get => hasWallFront;
        set => hasWallFront = value;
    }

    public override bool HasWallBack
    {
        get => hasWallBack;
        set => hasWallBack = value;
    }

    public override bool HasCliffFront
    {
        get => hasCliffFront;
        set => hasCliffFront = value;
    }

    public override bool HasCliffBack
    {
        get => hasCliffBack;
        set => hasCliffBack = value;
    }

    public override bool HasWallOrCliffFront
    {
        // Always false while on the ground, even when a wall or cliff is ahead.
        get => (hasWallFront || HasCliffFront) && !isOnGround;
    }

    public override float NoStickOnWall { get; set; }

    #endregion



    #region Public Methods

    public void OnUpdate()
    {
        // The refresh frame adds no time, so refreshes come about once every refreshWallsEvery
        // plus one frame. Because sinceLast starts at 0, the first refresh waits a full interval.
        if (sinceLast >= refreshWallsEvery)
        {
            sinceLast = 0;
            RefreshAll();
        }
        else
        {
            sinceLast += Time.deltaTime;
        }

        // Runs every frame, outside the refresh timer.
        RefreshNoStickOnWall();
    }


    public override void RefreshWalls()
    {
        RefreshAll();
    }

    #endregion



    #region Private Methods

    private void RefreshAll()
    {
        // detectSmallWalls picks which front-wall query is used, and both queries get
        // checkCenterCellForFrontWall.
        hasWallFront = detectSmallWalls
            ? patternDetector.HasSmallWallInFront(checkCenterCellForFrontWall)
            : patternDetector.HasWallInFront(checkCenterCellForFrontWall);

        hasWallBack = patternDetector.HasWallInBack();
        hasCliffFront = patternDetector.HasCliffInFront();

        isOnGround = patternDetector.IsOnGround();


        // Animator parameters are written only when the base's flags enable them, and only after
        // all readings have been updated.
        if (hasWallFrontAnim)
        {
            anim.Animator.SetBool(AnimToHashCode.wallFront, HasWallFront);
        }

        if (hasWallBackAnim)
        {
            anim.SetBool(AnimToHashCode.wallBack, HasWallBack);
        }
    }

    #endregion



    #region Protected Methods

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        // The detector is looked up among the children only when it is not assigned, after the
        // base has linked its own dependencies.
        if (patternDetector == null)
        {
            patternDetector = controller.GetComponentInChildren<PatternDetector>();
        }
    }

    #endregion
}
