/*
 * Runs the player's dash from start to finish. CanDashNow decides whether a dash may start, and
 * PerformDash starts one: it switches the state machine to "Dash", picks a direction from input,
 * spends an air-dash charge and can zero gravity. FixedUpdateDash then moves the controller each
 * fixed step from the dashMove curve and switches to exitState once dashTime reaches the duration.
 * ExitDash undoes that setup and starts the cooldown, which OnUpdate counts down. Listeners added
 * through RegisterOnDashEvent receive true when a dash starts and false when it ends.
 */
using System;
using Game;
using Magic.Helpers;
using Magic.RoomEditor;
using Magic.StateMachine;
using Sirenix.OdinInspector;
using Spine.Unity.Modules;
using UnityEngine;

[Serializable]
public class ClassicDashHandler : DashHandler, IOnAwake, IOnUpdate
{
    /// <summary>
    /// State the state machine moves to once FixedUpdateDash has run for the full dash duration.
    /// </summary>
    [StateName]
    public string exitState = "NormalMovement";
    public StateMachine StateMachine;
    public ControllerMovement mov;
    [SerializeField] public GenericGravityHandler grav;
    public ControllerAnimation anim;
    public UturnHandler uturn;
    public PlayerMeleeFightComponent fight;
    public GroundControllerMovement groundMov;
    public GroundCheck groundCheck;
    public GenericInputHandler inputHandler;
    public CustomSkeletonGhost ghost;
    public InputBuffer inputBuffer;
    public PatternDetector pattern;


    /// <summary>
    /// Seconds left before another dash is allowed. ExitDash sets it, OnUpdate counts it down by
    /// frame time, and CanDashNow requires it to be at or below zero.
    /// </summary>
    float cooldownDash = 0f;
    /// <summary>
    /// Zero-gravity modifier added by PerformDash when the dash ignores gravity. The previous one
    /// is removed before a new one is added, so repeated dashes do not stack modifiers. ExitDash
    /// clears it.
    /// </summary>
    GenericGravityHandler.GravityModifier gravMod;
    /// <summary>
    /// Seconds since the dash began, advanced by fixedDeltaTime after each movement step.
    /// </summary>
    float dashTime = 0;
    bool lastWasAirDash = false;
    /// <summary>
    /// Dash direction. A non-zero y sends FixedUpdateDash down the AddMovement path instead of
    /// NormalMovement.
    /// </summary>
    Vector2 dir = Vector2.zero;
    const float SPEED_RATIO_NORMAL = 0.2f;
    bool passThroughEnemy;
    public override bool IsDashing { get; set; }
    public bool DisableDash { get; set; }

    public delegate void OnDashEventDelegate( bool begin );

    private OnDashEventDelegate dashEventListeners;
    /// <summary>
    /// Remaining air-dash charges, decremented by PerformDash. ResetAvailableAirDash refills them
    /// to maxAirDash on awake and whenever groundCheck reports touching ground.
    /// </summary>
    public int CurrentAvailableAirDash { get; private set; }

    /// <summary>
    /// Fills each reference left unset by searching every child under the controller's root
    /// transform. References assigned in the inspector are kept.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if ( groundMov == null )
            groundMov = controller.transform.root.GetComponentInChildren<GroundControllerMovement>();
        if ( groundCheck == null )
            groundCheck = controller.transform.root.GetComponentInChildren<GroundCheck>();
        if ( StateMachine == null )
            StateMachine = controller.transform.root.GetComponentInChildren<StateMachine>();
        if ( mov == null )
            mov = controller.transform.root.GetComponentInChildren<ControllerMovement>();
        if ( grav == null )
            grav = controller.transform.root.GetComponentInChildren<GenericGravityHandler>();
        if ( anim == null )
            anim = controller.transform.root.GetComponentInChildren<ControllerAnimation>();
        if ( uturn == null )
            uturn = controller.transform.root.GetComponentInChildren<UturnHandler>();
        if ( inputHandler == null )
            inputHandler = controller.transform.root.GetComponentInChildren<GenericInputHandler>();
        if ( ghost == null )
            ghost = controller.transform.root.GetComponentInChildren<CustomSkeletonGhost>();
        if ( fight == null )
            fight = controller.transform.root.GetComponentInChildren<PlayerMeleeFightComponent>();
        if ( inputBuffer == null )
            inputBuffer = controller.transform.root.GetComponentInChildren<InputBuffer>();
        if ( pattern == null )
            pattern = controller.transform.root.GetComponentInChildren<PatternDetector>();
    }

    /// <summary>
    /// Adds the method to the start/end listeners, or removes it when register is false.
    /// </summary>
    public void RegisterOnDashEvent( OnDashEventDelegate method, bool register = true )
    {
        MagicDelegate.RegisterDelegate( ref dashEventListeners, method, register );
    }

    /// <summary>
    /// An attack in progress blocks the dash unless the current attack data lets a dash cancel it.
    /// Otherwise the player needs ground or a spare air dash, an expired cooldown and DisableDash
    /// off. Example: airborne with 0 charges gives false.
    /// </summary>
    public override bool CanDashNow()
    {
        if ( fight && fight.IsInAtk && !fight.CanCancelAttack( fight.playerMeleeData.CurrentData.dashCancelAttackType ) )
            return false;

        return ( mov.GetIsGrounded() || CurrentAvailableAirDash > 0 ) && cooldownDash <= 0 && !DisableDash;
    }

    public override bool PerformDash()
    {
        IsDashing = true;
        passThroughEnemy = false;
        StateMachine.TransitionTo( "Dash" );

        // Only dashes configured to ignore gravity swap in a zero-gravity modifier, and only those
        // remove a modifier again in ExitDash.
        if ( !allData.CurrentData.affectByGravity )
        {
            grav.RemoveGravityModifier( gravMod );
            gravMod = grav.AddGravityModifier( 0 );
        }

        anim.PlayAnim( AnimToHashCode.dash );
        dashTime = 0;
        lastWasAirDash = !mov.GetIsGrounded();


        // A dash started on the ground while a jump is still flagged resets the jump manager, so
        // the jump state does not carry into or past the dash.
        if ( mov.GetIsGrounded() && groundCheck.jumpManager && groundCheck.jumpManager.IsJumping )
        {
            groundCheck.jumpManager.ResetAvailableJumps();
            groundCheck.jumpManager.IsJumping = false;
            groundCheck.jumpManager.OnNotGroundedAnymore();
        }

        mov.IntertiaActive = false;

        // Default direction is horizontal, toward the way the sprite faces; input below can
        // replace it.
        dir = Vector2.right * uturn.GetSpriteDirection();
        if ( inputHandler )
        {
            float horizontal = inputHandler.GetAxisInputValue( (int)GenericInputHandler.AxisType.Horizontal );
            float vertical = inputHandler.GetAxisInputValue( (int)GenericInputHandler.AxisType.Vertical );
            // Input pointing against the facing flips the character and blocks further flips for
            // the whole dash duration.
            if ( horizontal != 0 && Mathf.Sign( horizontal ) != uturn.GetSpriteDirection() )
            {
                uturn.FlipCharacter( true );
                uturn.NoCanFlipTime = allData.CurrentData.duration.GetValue( controller );
            }

            // A charge is spent on any airborne dash, and also on a grounded dash with vertical
            // input above 0.1 unless the type is horizontal-only. Because this sits inside the
            // inputHandler check, no charge is spent when there is no input handler.
            if ( ( allData.CurrentData.directionType != DashHandlerData.DirectionType.INPUT_ONLY_HORIZONTAL &&
                   Mathf.Abs( vertical ) > 0.1f ) || !mov.GetIsGrounded() )
            {
                CurrentAvailableAirDash--;
            }

            // Below a combined input of 0.1, and for any other direction type, the facing
            // direction stays.
            if ( Mathf.Abs( horizontal ) + Mathf.Abs( vertical ) > 0.1f )
            {
                switch ( allData.CurrentData.directionType )
                {
                    case DashHandlerData.DirectionType.INPUT:
                        dir = new Vector2( horizontal, vertical ).normalized;
                        break;
                    case DashHandlerData.DirectionType.SNAP_BY_INPUT:
                        dir = new Vector2( horizontal, vertical ).normalized;
                        float angle = MagicGeometry.AngleFromVector2( dir );
                        // Snaps to the nearest multiple of 45. Example: an angle of 60 gives 60/45
                        // = 1.33, which rounds to 1, so the result is 45.
                        float angleRounded = 45 * Mathf.Round( angle / 45 );
                        dir = MagicGeometry.Vector2FromAngle( angleRounded );
                        break;
                }
            }
        }

        if ( ghost )
        {
            ghost.ghostingEnabled = true;
        }


        if ( fight )
        {
            fight.StopAllAttacks();
            mov.IntertiaActive = false;
        }


        if ( inputBuffer )
        {
            inputBuffer.ClearBuffer();
        }


        // Lets the dash data react first, then sets the camera follow speeds to the dash
        // multiplier. ExitDash puts them back to 1.
        allData.CurrentData.OnBeginDash( this );

        MainCamera.Cam.FollowX = allData.CurrentData.camSpeedMultiplier;
        MainCamera.Cam.FollowY = allData.CurrentData.camSpeedMultiplier;

        dashEventListeners?.Invoke( true );

        OnDashStartGameRunEvent gameRunEvent = new OnDashStartGameRunEvent();
        DA_GameRunManager.singleton.SendGameRunEvent( gameRunEvent );
        
        // Returns false on every path.
        return false;
    }

    public override void ResetAvailableAirDash()
    {
        CurrentAvailableAirDash = allData.CurrentData.maxAirDash;
    }

    /// <summary>
    /// The finished hook fires only if a cooldown was still running. OnUpdate fires it itself when
    /// the count reaches zero, so this avoids calling it a second time for the same cooldown.
    /// </summary>
    public void ResetDashCD()
    {
        if ( cooldownDash > 0 )
        {
            allData.CurrentData.OnDashCooldownFinished( this );
        }

        cooldownDash = 0;
    }

    public void OnAwake()
    {
        ResetAvailableAirDash();
        if ( groundCheck )
            groundCheck.OnTouchGround += ResetAvailableAirDash;
    }

    /// <summary>
    /// Order matters here: the position is corrected first, then the controller is moved, then time
    /// is advanced, and only then is the end of the dash tested.
    /// </summary>
    public override void FixedUpdateDash()
    {
        AdjustDashHigherOrLower();

        float speed;
        {
            // Speed is the curve's change between the previous and current normalized time,
            // divided by fixedDeltaTime, times data speed. Example: speed 10, duration 0.2, step
            // 0.02, linear curve: at dashTime 0.1 this is (0.5−0.4)×10×50 = 50.
            speed = allData.CurrentData.speed *
                    ( allData.CurrentData.dashMove.Evaluate( dashTime / allData.CurrentData.duration.GetValue( controller ) ) -
                      allData.CurrentData.dashMove.Evaluate( ( dashTime - Time.fixedDeltaTime ) / allData.CurrentData.duration.GetValue( controller ) ) ) *
                    ( 1f / Time.fixedDeltaTime );
        }

        float maxLerpedSpeedCap = 0.5f;
        // Rescales by step size: 0.02/fixedDeltaTime plus (1−that)×0.5. Example: step 0.02 gives
        // 1, step 0.01 gives 2−0.5 = 1.5, step 0.04 gives 0.5+0.25 = 0.75.
        float dashAtMaxSpeedRatio = ( 1f / ( Time.fixedDeltaTime / 0.02f ) );
        float dashOneFramePerFrame = ( 1f - dashAtMaxSpeedRatio ) * maxLerpedSpeedCap;

        speed *= dashAtMaxSpeedRatio + dashOneFramePerFrame;
        speed *= SPEED_RATIO_NORMAL;

        // A purely horizontal dash goes through NormalMovement. The sign of speed times the facing
        // picks its side, so a falling curve pushes the player backward.
        if ( Mathf.Abs( dir.y ) > 0 )
        {
            mov.AddMovement( dir * speed );
        }
        else
        {
            mov.NormalMovement( ( speed >= 0 ? 1 : -1 ) * uturn.GetSpriteDirection(), 0, Mathf.Abs( speed ), -1f );
        }

        dashTime += Time.fixedDeltaTime;
        if ( dashTime >= allData.CurrentData.duration.GetValue( controller ) )
        {
            StateMachine.TransitionTo( exitState );
        }
    }

    /// <summary>
    /// Each step here undoes one part of PerformDash's setup.
    /// </summary>
    public override void ExitDash()
    {
        IsDashing = false;
        if ( !allData.CurrentData.affectByGravity )
        {
            grav.RemoveGravityModifier();
        }

        gravMod = null;

        // Air inertia override is zeroed now and zeroed again one fixed frame later through
        // NoAirIntertia.
        if ( groundMov )
        {
            groundMov.overrideNextAirInertia = 0;
            MagicUtility.RunAfterOneFixedFrame( NoAirIntertia );
        }

        // Replaces the dash velocity with a near-zero vector that still points the way the sprite
        // faces.
        mov.SetMovement( Vector2.right * uturn.GetSpriteDirection() * 0.000001f );
        mov.IntertiaActive = true;

        uturn.ResetUturn();

        // The cooldown starts at the end of the dash, so it is measured from exit, not from start.
        cooldownDash = allData.CurrentData.cooldown.GetValue( controller );
        if ( ghost )
        {
            // The ghost trail stays on for two more fixed steps after the dash ends.
            MagicUtility.RunAfter( DisableGhost, 2 * Time.fixedDeltaTime );
        }

        MainCamera.Cam.FollowX = 1;
        MainCamera.Cam.FollowY = 1;

        dashEventListeners?.Invoke( false );
    }

    public void NoAirIntertia()
    {
        groundMov.overrideNextAirInertia = 0;
    }

    public void DisableGhost()
    {
        ghost.ghostingEnabled = false;
    }

    /// <summary>
    /// Counts down in frame time and calls the finished hook once, on the frame the count crosses
    /// zero.
    /// </summary>
    public void OnUpdate()
    {
        if ( cooldownDash > 0 )
        {
            cooldownDash -= Time.deltaTime;
            if ( cooldownDash <= 0 )
            {
                allData.CurrentData.OnDashCooldownFinished( this );
            }
        }
    }

    public override bool CanUseNow()
    {
        return CanDashNow();
    }

    /// <summary>
    /// During a charge attack the fight component performs its charge dash instead of a normal
    /// dash.
    /// </summary>
    public override void Use()
    {
        if ( fight )
        {
            if ( !fight.IsInChargeAtk )
            {
                PerformDash();
            }
            else
            {
                fight.PerformChargeDash();
            }
        }
        else
        {
            PerformDash();
        }
    }

    public override void UpdateSkill()
    {
     
    }

    public override void FixedUpdateSkill()
    {
        
    }

    public override SkillData GetSkillData()
    {
        return allData.CurrentData;
    }

    public override void UpdateSkillWithInput()
    {
    }

    /// <summary>
    /// Nudges the controller vertically past a step one unit ahead. Solid ground at the bottom
    /// probe with a free top means move up by upTranslate; the reverse means move down. Ground only
    /// at the center moves up if the top is free, otherwise down if the bottom is free. It repeats
    /// while a move happened, up to maxOccurenceByFrame passes, so 3 passes of 0.25 move at most
    /// 0.75.
    /// </summary>
    private void AdjustDashHigherOrLower()
    {
        // Without a pattern detector no block tests are possible, so no correction is made.
        if ( pattern == null )
        {
            return;
        }

        int counter = 0;
        bool hasTranslatedOnce = false;

        do
        {
            hasTranslatedOnce = false;
            
            // Convert to Vector2 so minus Vector2.zero still gives a Vector2 where Vector3.zero would only give a Vector3
            Vector2 backBotPos = ( Vector2 )mov.GetControllerBottomFront( uturn ) + ( uturn.GetSpriteDirection() >= 0 ? Vector2.right : Vector2.left )
                                 + Vector2.up * allData.CurrentData.deltaBotPositionDetection;
            Vector2 backBotPosNoDelta = ( Vector2 )mov.GetControllerBottomFront( uturn ) + ( uturn.GetSpriteDirection() >= 0 ? Vector2.right : Vector2.left );

            Vector2 backCenterPos = ( Vector2 )mov.GetControllerCenterFront( uturn ) + ( uturn.GetSpriteDirection() >= 0 ? Vector2.right : Vector2.left );
            
            Vector2 backTopPos = ( Vector2 )mov.GetControllerTopFront( uturn ) + ( uturn.GetSpriteDirection() >= 0 ? Vector2.right : Vector2.left )
                                 + Vector2.up * allData.CurrentData.deltaTopPositionDetection;
            Vector2 backTopPosNoDelta = ( Vector2 )mov.GetControllerTopFront( uturn ) + ( uturn.GetSpriteDirection() >= 0 ? Vector2.right : Vector2.left );

            Vector2 translateVec = Vector2.zero;
            
            if ( ( pattern.IsBlocGround( backBotPos ) && pattern.IsBlocNoneOrOneWay( backTopPos ) ) ||
                 ( pattern.IsBlocGround( backBotPosNoDelta ) && pattern.IsBlocNoneOrOneWay( backTopPosNoDelta ) ) )
            {
                hasTranslatedOnce = true;
                translateVec = Vector2.up * allData.CurrentData.upTranslate;
            }
            else if ( ( pattern.IsBlocGround( backTopPos ) && pattern.IsBlocNoneOrOneWay( backBotPos ) ) ||
                      ( pattern.IsBlocGround( backTopPosNoDelta ) && pattern.IsBlocNoneOrOneWay( backBotPosNoDelta ) ) )
            {
                hasTranslatedOnce = true;
                translateVec = Vector2.down * allData.CurrentData.upTranslate;
            }
            else if ( pattern.IsBlocGround( backCenterPos ) )
            {
                if ( pattern.IsBlocNoneOrOneWay( backTopPos ) )
                {
                    hasTranslatedOnce = true;
                    translateVec = Vector2.up * allData.CurrentData.upTranslate;
                }
                else if ( pattern.IsBlocNoneOrOneWay( backBotPos ) )
                {
                    hasTranslatedOnce = true;
                    translateVec = Vector2.down * allData.CurrentData.upTranslate;
                }
            }

            if ( hasTranslatedOnce )
            {
                mov.Translate( translateVec );
            }
            // The do-while always runs once, even when maxOccurenceByFrame is 1 or less.
            counter++;
        }
        while ( hasTranslatedOnce && counter < allData.CurrentData.maxOccurenceByFrame );
    }
}
