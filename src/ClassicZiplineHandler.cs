/*
 * Moves a player controller along a vertical zipline. A zipline object calls SetParamFromZipline
 * with the endpoints, direction, speed factor and itself, and then calls SetupPlayerParam on
 * entry. FixedUpdateZipline sets the vertical speed from an acceleration curve and lets held
 * vertical input reverse the direction. Update ignores collisions with each collider the ground
 * check hits and tests the exit conditions, which switch the state machine to NormalMovement.
 * ExitZipline restores gravity and collisions, flags the zipline object, and then either performs
 * a regular jump or starts the curve-driven exit jump, which Update plays until it ends or the
 * player lands.
 */
using System.Collections.Generic;
using Magic;
using Magic.Helpers;
using Magic.StateMachine;
using UnityEngine;

public class ClassicZiplineHandler : MagicBehavior, IOnAwake
{
	public Magic.StateMachine.StateMachine StateMachine;

	public GenericInputHandler inputHandler;

	public ControllerMovement mov;

	public GenericGravityHandler grav;

	public UturnHandler uturn;

	public DAJumpHandler jumpHandler;

	public PatternDetector patternDetector;

	public ClassicDashHandler dashhandler;

	public PlayerMeleeFightComponent playerMelee;

	public GroundCheck groundCheck;

	public ControllerAnimation anim;

	public ClassicZiplineHandlerData ziplineData;

	[HideInInspector]
	public Vector2 endPoint = Vector2.zero;

	[HideInInspector]
	public Vector2 startingPoint = Vector2.zero;

	[HideInInspector]
	public bool isInZipline;

	/// <summary>
	/// Sign of the vertical movement: 1 adds positive y movement and -1 adds negative y movement.
	/// </summary>
	[HideInInspector]
	public int dir;

	public float multiplicatorSpeed = 1f;

	/// <summary>
	/// Fixed-step time during which the vertical input has been held against dir; exceeding
	/// timeToHoldToChangeDirection lets ChoosePlayerDirection flip dir.
	/// </summary>
	private float timeToHold;

	/// <summary>
	/// Fixed time elapsed since entry, or since the last direction change when
	/// stopOnChangingDirection is set; it positions the acceleration curve sample.
	/// </summary>
	private float startingTime;

	private float curveValue;

	/// <summary>
	/// Colliders whose collisions with the player are ignored during the ride; ExitZipline restores
	/// them and the next SetupPlayerParam clears the list.
	/// </summary>
	private List<Collider2D> col = new List<Collider2D>();

	private GPEZipLineHandler gpeZipline;

	/// <summary>
	/// Set when the player rises past the end point; ExitZipline turns it into isPerformingJump.
	/// </summary>
	private bool performJumpInExit;

	private bool isPerformingJump;

	/// <summary>
	/// Set by the jump input; ExitZipline then calls PerformJump.
	/// </summary>
	private bool performNormalJumpOnInput;

	private float performJumpTime;

	private bool lerpTocenter;

	private int animNameIndex;

	private int animDirectionParamIndex;

	private int animTriggerparam;

	protected override void LinkAllDependencies()
	{
		if (StateMachine == null)
		{
			StateMachine = controller.transform.root.GetComponentInChildren<Magic.StateMachine.StateMachine>();
		}
		if (inputHandler == null)
		{
			inputHandler = controller.transform.root.GetComponentInChildren<GenericInputHandler>();
		}
		if (mov == null)
		{
			mov = controller.transform.root.GetComponentInChildren<ControllerMovement>();
		}
		if (grav == null)
		{
			grav = controller.transform.root.GetComponentInChildren<GenericGravityHandler>();
		}
		if (uturn == null)
		{
			uturn = controller.transform.root.GetComponentInChildren<UturnHandler>();
		}
		if (jumpHandler == null)
		{
			jumpHandler = controller.transform.root.GetComponentInChildren<DAJumpHandler>();
		}
		if (patternDetector == null)
		{
			patternDetector = controller.transform.root.GetComponentInChildren<PatternDetector>();
		}
		if (dashhandler == null)
		{
			dashhandler = controller.transform.root.GetComponentInChildren<ClassicDashHandler>();
		}
		if (playerMelee == null)
		{
			playerMelee = controller.transform.root.GetComponentInChildren<PlayerMeleeFightComponent>();
		}
		if (groundCheck == null)
		{
			groundCheck = controller.transform.root.GetComponentInChildren<GroundCheck>();
		}
		if (anim == null)
		{
			anim = controller.transform.root.GetComponentInChildren<ControllerAnimation>();
		}
	}

	public void OnAwake()
	{
		animNameIndex = Animator.StringToHash(ziplineData.AnimationName);
		animDirectionParamIndex = Animator.StringToHash(ziplineData.AnimDirectionParam);
		animTriggerparam = Animator.StringToHash(ziplineData.AnimationOutParam);
	}

	public void SetupPlayerParam()
	{
		col.Clear();
		isInZipline = true;
		// Adds a zero gravity modifier, and ExitZipline removes the same value.
		grav.AddGravityModifier(0f);
		ziplineData.OnBeginZipline(this);
		ziplineData.UpdatableGameAction.StartAll(this);
		startingTime = 0f;
		curveValue = 0f;
		performJumpInExit = false;
		isPerformingJump = false;
		performJumpTime = 0f;
		performNormalJumpOnInput = false;
		// Centering starts only when the horizontal gap is larger than minimumXDistancetoLerp;
		// this method never clears lerpTocenter, only LerpToCenter does.
		if (Mathf.Abs(controller.transform.position.x - startingPoint.x) > ziplineData.minimumXDistancetoLerp)
		{
			lerpTocenter = true;
		}
		anim.PlayAnim(animNameIndex);
		anim.SetFloat(animDirectionParamIndex, 1f);
	}

	public void FixedUpdateZipline()
	{
		EvaluateAccelerationCurve();
		PlayerMovement();
		ChooseSpriteDirection();
		ChoosePlayerDirection();
		// The time is advanced after movement, so the first step samples the curve at 0.
		startingTime += Time.fixedDeltaTime;
	}

	public void Update()
	{
		if (isInZipline)
		{
			// The ground check's latest collider is added once and ignored for the ride, so the
			// player passes through surfaces it touches while on the line.
			if (!col.Contains(groundCheck.lastHitCollider))
			{
				col.Add(groundCheck.lastHitCollider);
				MagicGameObject.IgnoreCollisionBetweenColliders(mov.physicColComps, groundCheck.lastHitCollider, ignore: true);
			}
			CheckEndOfZipline();
		}
		// The exit jump runs here on Time.deltaTime and stops early when the player lands.
		if (isPerformingJump)
		{
			EndOfZiplineMovement();
			if (groundCheck.IsGrounded)
			{
				isPerformingJump = false;
			}
		}
		LerpToCenter();
	}

	private void LerpToCenter()
	{
		if (lerpTocenter)
		{
			// The lerp factor is lerpToCenterSpeed times deltaTime, so at the default 10 and 60
			// fps each frame closes about a sixth of the remaining x gap.
			controller.transform.position = new Vector3(Mathf.Lerp(controller.transform.position.x, startingPoint.x, ziplineData.lerpToCenterSpeed * Time.deltaTime), controller.transform.position.y, controller.transform.position.z);
			if (Mathf.Abs(controller.transform.position.x - startingPoint.x) <= ziplineData.minimumXDistancetoLerp)
			{
				lerpTocenter = false;
			}
		}
	}

	private void EvaluateAccelerationCurve()
	{
		// Stops sampling after the curve's last key time scaled by the duration, so curveValue
		// holds its final value at full speed.
		if (startingTime <= ziplineData.startingAccelerationCurve.keys[ziplineData.startingAccelerationCurve.length - 1].time * ziplineData.startingAccelerationDuration)
		{
			// Dividing by the duration maps elapsed time onto the curve's time axis: with a
			// duration of 0.25, 0.1 s samples the curve at 0.4.
			curveValue = ziplineData.startingAccelerationCurve.Evaluate(startingTime / ziplineData.startingAccelerationDuration);
		}
	}

	private void PlayerMovement()
	{
		if (isInZipline)
		{
			// Only y movement is added; with speed 30, dir -1, curve value 0.5 and factor 1 this
			// is -15.
			mov.AddMovement(new Vector2(0f, ziplineData.speed * (float)dir * curveValue * multiplicatorSpeed));
		}
	}

	private void ChooseSpriteDirection()
	{
		// With the default deadzone of (-0.1, 0.1), an input of -0.5 flips the sprite when
		// GetSpriteDirection returns +1.
		if ((inputHandler.GetAxisInputValue(DA_InputType.Horizontal) < ziplineData.deadzoneOnXAxis.x || inputHandler.GetAxisInputValue(DA_InputType.Horizontal) > ziplineData.deadzoneOnXAxis.y) && Mathf.Sign(inputHandler.GetAxisInputValue(DA_InputType.Horizontal)) != uturn.GetSpriteDirection())
		{
			uturn.FlipCharacter(true);
		}
	}

	private void ChoosePlayerDirection()
	{
		// The switch is tested before timeToHold is updated below, so the hold must already exceed
		// the threshold from earlier steps.
		if (timeToHold > ziplineData.timeToHoldToChangeDirection)
		{
			if (inputHandler.GetAxisInputValue(DA_InputType.Vertical) < ziplineData.deadzoneOnYAxis.x)
			{
				dir = -1;
				timeToHold = 0f;
				anim.SetFloat(animDirectionParamIndex, 0f);
				if (ziplineData.stopOnChangingDirection)
				{
					startingTime = 0f;
				}
			}
			if (inputHandler.GetAxisInputValue(DA_InputType.Vertical) > ziplineData.deadzoneOnYAxis.y)
			{
				dir = 1;
				timeToHold = 0f;
				anim.SetFloat(animDirectionParamIndex, 1f);
				if (ziplineData.stopOnChangingDirection)
				{
					startingTime = 0f;
				}
			}
		}
		// Only input opposite to the current dir accumulates hold time; any other input, including
		// neutral, resets it.
		if ((inputHandler.GetAxisInputValue(DA_InputType.Vertical) < ziplineData.deadzoneOnYAxis.x && dir == 1) || (inputHandler.GetAxisInputValue(DA_InputType.Vertical) > ziplineData.deadzoneOnYAxis.y && dir == -1))
		{
			timeToHold += Time.fixedDeltaTime;
		}
		else
		{
			timeToHold = 0f;
		}
	}

	private void CheckEndOfZipline()
	{
		// Jump only sets a flag here, and the jump itself is made in ExitZipline.
		if (inputHandler.GetInputValue(DA_InputType.Jump))
		{
			performNormalJumpOnInput = true;
			StateMachine.TransitionTo("NormalMovement");
		}
		if (inputHandler.GetInputValue(DA_InputType.Skill))
		{
			dashhandler.PerformDash();
		}
		// Rising above endPoint.y plus the offset ends the ride with the exit jump; hitting the
		// roof, or dropping below the start while moving down, ends it without one, and because
		// that check comes later it clears a flag set here in the same frame.
		if (controller.transform.position.y > endPoint.y + ziplineData.generalYOffsetAtEndPoint)
		{
			performJumpInExit = true;
			StateMachine.TransitionTo("NormalMovement");
		}
		if (patternDetector.IsHeadHittingRoof() || (controller.transform.position.y < startingPoint.y + ziplineData.generalYOffsetAtStartingpPoint && dir == -1))
		{
			performJumpInExit = false;
			StateMachine.TransitionTo("NormalMovement");
		}
	}

	private void EndOfZiplineMovement()
	{
		// The end condition multiplies the last key time by the duration while the sample divides
		// elapsed time by it, so both use the same scale.
		if (performJumpTime <= ziplineData.ExitJumpCurve.keys[ziplineData.ExitJumpCurve.length - 1].time * ziplineData.ExitJumpCurveDuration)
		{
			// Horizontal velocity follows the horizontal stick, and vertical velocity follows the
			// exit curve scaled by yVelExitJump.
			mov.AddMovement(new Vector2(ziplineData.xVelExitJump * inputHandler.GetAxisInputValue(DA_InputType.Horizontal), ziplineData.ExitJumpCurve.Evaluate(performJumpTime / ziplineData.ExitJumpCurveDuration) * ziplineData.yVelExitJump));
		}
		else
		{
			isPerformingJump = false;
		}
		performJumpTime += Time.deltaTime;
	}

	public void ExitZipline()
	{
		isInZipline = false;
		grav.RemoveGravityModifier(0f);
		ziplineData.OnEndZipline(this);
		ziplineData.UpdatableGameAction.StopAll(this);
		// gpeZipline is assigned only by SetParamFromZipline, which has to run before the ride.
		gpeZipline.playerExitedThiszipline = true;
		if (performJumpInExit)
		{
			isPerformingJump = true;
		}
		if (performNormalJumpOnInput)
		{
			((JumpController)jumpHandler).PerformJump(0);
		}
		foreach (Collider2D item in col)
		{
			MagicGameObject.IgnoreCollisionBetweenColliders(mov.physicColComps, item, ignore: false);
		}
		// Fires the out trigger and resets it after three fixed steps.
		anim.SetTriggerAndReset(animTriggerparam, Time.fixedDeltaTime * 3f);
	}

	/// <summary>
	/// Called before SetupPlayerParam, which reads startingPoint for the centering check.
	/// </summary>
	public void SetParamFromZipline(Vector2 startingpoint, Vector2 endpoint, int direction, float multiplicatorspeed, GPEZipLineHandler zipline)
	{
		endPoint = endpoint;
		dir = direction;
		multiplicatorSpeed = multiplicatorspeed;
		gpeZipline = zipline;
		startingPoint = startingpoint;
	}
}
