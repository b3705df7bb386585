/*
 * Tunable settings for ClassicZiplineHandler: speeds, curves, deadzones, offsets, animation names,
 * and the actions run when a ride begins and ends. OnBeginZipline and OnEndZipline call Action on
 * each non-null entry in array order, passing the handler.
 */
using UnityEngine;

public class ClassicZiplineHandlerData : GameData
{
	/// <summary>
	/// Added to endPoint.y; once the player rises past it, the ride ends with the exit jump.
	/// </summary>
	public float generalYOffsetAtEndPoint;

	[Range(0.5f, 5f)]
	public float generalYOffsetAtStartingpPoint;

	[Tooltip("Temp to decide the prefered behavior")]
	public bool stopOnChangingDirection;

	[Tooltip("Used by the player during the mouvement along the zipline")]
	public float speed = 30f;

	public float lerpToCenterSpeed = 10f;

	public float minimumXDistancetoLerp = 0.02f;

	/// <summary>
	/// Its time axis is scaled by startingAccelerationDuration, and its value multiplies speed.
	/// </summary>
	public AnimationCurve startingAccelerationCurve = new AnimationCurve();

	public float startingAccelerationDuration = 0.25f;

	/// <summary>
	/// Its time axis is scaled by ExitJumpCurveDuration, and its value multiplies yVelExitJump.
	/// </summary>
	public AnimationCurve ExitJumpCurve = new AnimationCurve();

	public float ExitJumpCurveDuration = 0.25f;

	public float xVelExitJump = 10f;

	public float yVelExitJump = 10f;

	/// <summary>
	/// Minimum and maximum of the horizontal deadzone; only input strictly outside it can flip the
	/// sprite, and deadzoneOnYAxis works the same way for direction changes.
	/// </summary>
	public Vector2 deadzoneOnXAxis = new Vector2(-0.1f, 0.1f);

	public Vector2 deadzoneOnYAxis = new Vector2(-0.1f, 0.1f);

	public float timeToHoldToChangeDirection = 0.5f;

	[Tooltip("Action to do when we begin to dash")]
	public GameAction[] allActionsAtStart;

	public GameAction[] allActionsAtEnd;

	public string AnimationName = "Zipline";

	public string AnimDirectionParam = "ZiplineTree";

	public string AnimationOutParam = "ZiplineOut";

	public UpdatableGameActionGroup UpdatableGameAction;

	public virtual void OnBeginZipline(ClassicZiplineHandler zipline)
	{
		for (int i = 0; i < allActionsAtStart.Length; i++)
		{
			// Unity's object truthiness skips unassigned entries.
			if (allActionsAtStart[i])
			{
				allActionsAtStart[i].Action(zipline);
			}
		}
	}

	public virtual void OnEndZipline(ClassicZiplineHandler zipline)
	{
		for (int i = 0; i < allActionsAtEnd.Length; i++)
		{
			if (allActionsAtEnd[i])
			{
				allActionsAtEnd[i].Action(zipline);
			}
		}
	}
}
