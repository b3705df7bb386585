/*
 * Base behavior for a pooled object that a player collects, with three pick-up modes chosen by
 * Data.pickUpType: attracted toward the first player, picked by pressing an input nearby, or
 * picked on entering a trigger. OnEnable resets per-activation state, activates the trigger that
 * matches the mode, subscribes to its events and arms canBePickedUp, either after
 * Data.minimumTimeBeforeCanBeTaken or at once. Events that arrive before that are remembered in
 * isNear and isInTrigger and replayed once pick-up is allowed. PickUpObject runs once per
 * activation, fires the pick actions and OnPicked, then by default returns the object to the pool.
 * Coroutines also drive scripted movement for loot and arena rewards.
 */
using Magic.UI;
using Magic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System;
using System.Collections;
using UnityEngine;

public abstract class PickableObjectBehavior : MagicBehavior
{
    public CollidingEnumerator triggerCollider = null;
    public InputListener listenerTrigger = null;
    public EjectionManager ejectionManager;
    public GroundCheck groundCheck = null;
    public GenericGravityHandler gravityHandler;
    public BaseControllerMovement movement = null;
    public CheapControllerAnimation animationController = null;
    public OverlapTriggerBehavior overlapBehavior = null;
    /// <summary>
    /// Invoked from PickUpObject with this instance, at most once per activation.
    /// PickableChooserGPE subscribes to it to count picks.
    /// </summary>
    public Action<PickableObjectBehavior> OnPicked;
    protected abstract UIModule UIModule { get; }
    public abstract PickableObjectData Data { get; }

    /// <summary>
    /// Seconds of attraction movement so far. MoveToPlayer evaluates Data.accelerationSpeed at this
    /// time to scale its step.
    /// </summary>
    private float timeSinceMoving = 0.0f;

    /// <summary>
    /// Set when the UI should appear while the object is airborne. FixedUpdate shows the UI on the
    /// first grounded tick and clears the flag.
    /// </summary>
    private bool shouldDisplayUIonceGrounded = false;
    private MagicCustomController firstPlayer = null;
    /// <summary>
    /// Position from before the previous attraction step, used by the overshoot test in
    /// MoveToPlayer.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// Set by WaitGroundedAndTimerBeforeAttraction once its delay ends. FixedUpdate only moves the
    /// object toward the player after that.
    /// </summary>
    private bool canBeAttracted = false;
    private bool pickedUp = false; /// Prevent multi-pick. Should be releayed put false in OnEnable when recycling.
    private bool canBePickedUp = false;
    private bool isNear = false; /// If true, means a near check have been done and that a place trigger stopped it before activating UI, so register an OnPressEvent at the next !canBePickedUp -> canBePickedUp transition
    private bool isInTrigger = false; /// If true, means an enter trigger did happen while can be picked up was still false, so autopick at next !canBePickedUp -> canBePickedUp transition

    protected virtual void OnEnable()
    {
        // Every per-use field is reset here because pooled instances are re-enabled rather than
        // recreated.
        timeSinceMoving = 0.0f;
        pickedUp = false;
        isInTrigger = false;
        isNear = false;
        canBePickedUp = false;
        movement.IntertiaActive = false;
        // Cached for attraction. It is null when no player exists yet, and MoveToPlayer fetches it
        // lazily.
        firstPlayer = PlayerSpawner.GetFirstPlayer()?.controller;
        // Both triggers are switched off first; RegisterListeners then reactivates the one that
        // matches the mode.
        triggerCollider?.gameObject.SetActive(false);
        listenerTrigger?.gameObject.SetActive(false);

        canBeAttracted = shouldDisplayUIonceGrounded = false;
        gravityHandler.ShouldApplyGravity = true;

        DisplayUI(false);
        RegisterListeners(true);

        // With a delay, pick-up is armed later with checkTriggers true, so a Near or trigger entry
        // seen during the wait is replayed. Without a delay no event can have been recorded yet,
        // because the flags were just reset, so no replay is needed.
        if(Data.minimumTimeBeforeCanBeTaken > 0.0f)
        {
            MagicUtility.RunAfter(() =>
            {
                EnableCanBePickedUp(true);
            }, Data.minimumTimeBeforeCanBeTaken);
        }
        else
        {
            EnableCanBePickedUp(false);
        }

        if (Data.pickUpType == PickableObjectData.EPickUpType.ATTRACTED)
        {
            StartCoroutine(WaitGroundedAndTimerBeforeAttraction());
        }
    }

    protected void EnableCanBePickedUp(bool checkTriggers = false)
    {
        canBePickedUp = true;

        if (checkTriggers)
        {
            // Near(null) reruns the UI check now that canBePickedUp is true.
            if (isNear && Data.pickUpType == PickableObjectData.EPickUpType.INTERACTABLE)
            {
                Near(null);
            }

            if (Data.pickUpType == PickableObjectData.EPickUpType.TRIGGER && isInTrigger)
            {
                // With a null object, OnEnterPickTrigger passes a null user to PickUpObject.
                OnEnterPickTrigger(null, null);
            }
        }
    }

    protected virtual void OnDisable()
    {
        // An attracted object disabled before collection still runs PickUpObject for the first
        // player.
        if(!pickedUp && Data.pickUpType == PickableObjectData.EPickUpType.ATTRACTED)
        {
            PickUpObject(PlayerSpawner.GetFirstPlayer());
        }

        // Stops the attraction and reward-movement coroutines, since they run on this behavior.
        StopAllCoroutines();
        RegisterListeners(false);
        firstPlayer = null;
    }

    protected void RegisterListeners(bool register)
    {
        // ATTRACTED subscribes to nothing and only deactivates both triggers. Its pick-up comes
        // from the coroutine and MoveToPlayer.
        switch (Data.pickUpType)
        {
            case PickableObjectData.EPickUpType.ATTRACTED:

                triggerCollider?.gameObject.SetActive(false);
                listenerTrigger?.gameObject.SetActive(false);
                break;

            case PickableObjectData.EPickUpType.INTERACTABLE:
                if (listenerTrigger == null)
                {
                    MagicDebug.DebugLogError("Can't register on null attraction trigger ! " + controller.name, this);
                    return;
                }

                triggerCollider?.gameObject.SetActive(false);
                listenerTrigger?.gameObject.SetActive(true);

                if (register)
                {
                    listenerTrigger.toRunOnPress += OnPressPickUp;
                    listenerTrigger.toRunOnPlayerNear += Near;
                    listenerTrigger.toRunOnPlayerLeave += Leave;
                }
                else
                {
                    listenerTrigger.toRunOnPress -= OnPressPickUp;
                    listenerTrigger.toRunOnPlayerNear -= Near;
                    listenerTrigger.toRunOnPlayerLeave -= Leave;
                }

                break;

            case PickableObjectData.EPickUpType.TRIGGER:

                triggerCollider?.gameObject.SetActive(true);
                listenerTrigger?.gameObject.SetActive(false);
                // The trigger objects are activated before the null check, so a missing collider
                // only logs and skips subscription.
                if (triggerCollider == null)
                {
                    MagicDebug.DebugLogError("Can't register on null trigger ! " + controller.name, this);
                    return;
                }

                if(register)
                {
                    triggerCollider.StartCollidingEvent += OnEnterPickTrigger;
                    triggerCollider.ExitCollidingEvent += OnExitPickTrigger;
                }
                else
                {
                    triggerCollider.StartCollidingEvent -= OnEnterPickTrigger;
                    triggerCollider.ExitCollidingEvent -= OnExitPickTrigger;
                }
                break;
        }
    }

    /// <summary>
    /// elapsedTime is shared across all phases, so time spent waiting to land counts toward
    /// beforeAttractionTimer and maxAttractionTime. For example, landing after 0.3 s with a timer
    /// of 0.5 and a max of 2 starts attraction 0.2 s after landing and forces the pick at about 2
    /// s.
    /// </summary>
    System.Collections.IEnumerator WaitGroundedAndTimerBeforeAttraction()
    {
        gravityHandler.ShouldApplyGravity = true;

        // Waits one frame and one physics step, so ground and velocity are sampled only after
        // physics has run since enable.
        yield return null;
        yield return new WaitForFixedUpdate();

        float elapsedTime = 0.0f;
        if(Data.waitGroundedToMove)
        { 
            bool hasGround = groundCheck.IsGrounded;
            bool isMoving = movement.Velocity != Vector2.zero || movement.NextMovementToAdd != Vector2.zero;
            // Waits only while the object is both airborne and moving; landing or stopping ends
            // the wait.
            while(!hasGround && isMoving)
            {
                yield return new WaitForFixedUpdate();
                elapsedTime += Time.fixedDeltaTime;

                hasGround = groundCheck.IsGrounded;
                isMoving = movement.Velocity != Vector2.zero || movement.NextMovementToAdd != Vector2.zero;
            }

            movement.Velocity = new Vector2(0.0f, 0.0f);
        }
        
        while(elapsedTime < Data.beforeAttractionTimer)
        {
            yield return new WaitForFixedUpdate();
            elapsedTime += Time.fixedDeltaTime;
        }

        canBeAttracted = true;
        // Gravity is switched off while FixedUpdate moves the object straight toward the player.
        gravityHandler.ShouldApplyGravity = false;

        while (elapsedTime < Data.maxAttractionTime)
        {
            yield return new WaitForFixedUpdate();
            elapsedTime += Time.fixedDeltaTime;
        }

        // Runs whatever the distance once maxAttractionTime passes. The pickedUp guard makes this
        // a no-op if MoveToPlayer already picked the object.
        PickUpObject(PlayerSpawner.GetFirstPlayer());
    }

    /// <summary>
    /// FixedUpdate.
    /// </summary>
    protected void FixedUpdate()
    {
        // With no transform, the object is returned to the pool. If that throws, the GameObject is
        // deactivated, or this behavior is disabled when no GameObject exists. The rest of the
        // tick is skipped either way.
        if (controller.transform == null)
        {
            try
            {
                PoolManager.Release(controller.pooled);
            }
            catch
            {
                if (controller.gameObject)
                {
                    controller.gameObject.SetActive(false);
                }
                else
                {
                    enabled = false;
                }
            }

            return;
        }

        if(shouldDisplayUIonceGrounded && groundCheck.IsGrounded)
        {
            DisplayUI(true);
            shouldDisplayUIonceGrounded = false;
        }

        // Attraction advances once per physics step after the coroutine sets canBeAttracted, and
        // stops once the object is picked.
        if(Data.pickUpType == PickableObjectData.EPickUpType.ATTRACTED && canBeAttracted && !pickedUp)
        {
            MoveToPlayer();
            Data.duringAttractionsActions?.Execute(this);
            timeSinceMoving += Time.fixedDeltaTime;
        }
    }

    private void LateUpdate()
    {
        // Velocity is zeroed only when an overlap behavior exists, nothing overlaps, the object is
        // not ejected and it is grounded, so a resting object does not slide.
        if(overlapBehavior == null || overlapBehavior.IsOverlaping || ejectionManager.IsEjected || !gravityHandler.groundCheck.IsGrounded)
        {
            return;
        }

        movement.Velocity = Vector2.zero;
    }

    virtual protected void OnEnterPickTrigger(GameObject obj, Collider2D collider)
    {
        isInTrigger = true;
        if (canBePickedUp)
        {
            // The user is searched from the root of the entering object. A null obj gives a null
            // user.
            PickUpObject(obj?.transform.root.GetComponentInChildren<UserControllableSimple>());
        }
    }

    virtual protected void OnExitPickTrigger(GameObject go)
    {
        isInTrigger = false;
    }

    virtual protected void Near(UserControllableSimple user)
    {
        isNear = true;
        CheckIfCanDisplayUI(true);
    }

    virtual protected void Leave(UserControllableSimple user)
    {
        isNear = false;
        CheckIfCanDisplayUI(false);
    }

    /// <summary>
    /// Nothing changes before pick-up is allowed. A show request while airborne is deferred, and a
    /// hide request while airborne only cancels that pending show. Every other case applies the
    /// request at once.
    /// </summary>
    virtual protected void CheckIfCanDisplayUI(bool display)
    {
        if (UIModule == null || !canBePickedUp)
        {
            return;
        }

        if(display && !groundCheck.IsGrounded)
        {
            shouldDisplayUIonceGrounded = true;
            return;
        }

        if(!groundCheck.IsGrounded && shouldDisplayUIonceGrounded && !display)
        {
            shouldDisplayUIonceGrounded = false;
            return;
        }

        DisplayUI(display);
    }

    virtual protected void DisplayUI(bool display)
    {
        if (UIModule == null)
        {
            return;
        }

        if (display)
        {
            UIModule.DisplayUI();
        }
        else
        {
            UIModule.HideUI();
            // Hiding also cancels any deferred show, so the UI cannot reappear on landing.
            shouldDisplayUIonceGrounded = false;
        }
    }

    virtual protected void PickUpObject(UserControllableSimple user)
    {
        // Guards against multiple picks; OnEnable clears the flag for the next pooled use.
        if(pickedUp)
        {
            return;
        }
        pickedUp = true;
        // Order: the pick actions run, then OnPicked, which may make the chooser release other
        // pickables, and only then this object's own release.
        Data.onPickActions?.Execute(this);
        OnPicked?.Invoke(this);

        if (ReleaseOnPickUp)
        {
            ReleaseObject();
        }
    }

    private void OnPressPickUp(UserControllableSimple user)
    {
        if (canBePickedUp)
        {
            PickUpObject(user);
        }
    }

    /// <summary>
    /// Subclasses return false to keep the object alive after it is picked.
    /// </summary>
    protected virtual bool ReleaseOnPickUp { get => true; }

    public void EjectPickableObject(EjectionData ejectionData)
    {
        ejectionManager.basicEjection(
            ejectionData.ejectionDirection,
            ejectionData.ejectionForce,
            ejectionData.ejectionTime,
            ejectionData.ejectionCurve,
            ejectionData.ejectionFreeze,
            ejectionData.ejectionPriority);
    }

    public void EjectPickableObjectInDir(EjectionData ejectionData, Vector3 direction)
    {
        ejectionManager.basicEjection(
            direction,
            ejectionData.ejectionForce,
            ejectionData.ejectionTime,
            ejectionData.ejectionCurve,
            ejectionData.ejectionFreeze,
            ejectionData.ejectionPriority);
    }

    /// <summary>
    /// An empty playAnim skips the animation trigger.
    /// </summary>
    public void EjectFromLootManagerReward(Vector3 direction, AnimationCurve xCurve, AnimationCurve yCurve, bool disableGravity = false, string playAnim = "")
    {
        if(disableGravity)
        {
            gravityHandler.ShouldApplyGravity = false;
        }

        if(playAnim != "")
        {
            animationController.Animator.SetTrigger(playAnim);
        }

        StartCoroutine(EjectionLootManager(direction, xCurve, yCurve));
    }

    public void EjectFromArenaReward(bool disableGravity, string animToPlay, float distanceToTravel, float timeToTravel, float totalTime)
    {
        StartCoroutine(GoUpAfterArena(disableGravity, animToPlay, distanceToTravel, timeToTravel,totalTime));
    }

    private IEnumerator EjectionLootManager(Vector3 direction, AnimationCurve xCurve, AnimationCurve yCurve)
    {
        float elapsedTime = 0.0f;
        Vector3 basePosition = controller.transform.position;

        // Runs until the time of xCurve's last key; yCurve is sampled over the same span. Only
        // direction.x is used: the x position is base plus xCurve(t) times direction.x, and the y
        // position is base plus yCurve(t).
        while (elapsedTime <= xCurve.keys[xCurve.length - 1].time)
        {
            float xSetForThisFrame = basePosition.x + xCurve.Evaluate(elapsedTime) * direction.x;
            float ySetForThisFrame = basePosition.y + yCurve.Evaluate(elapsedTime);
            Vector3 positionForThisFrame = new Vector3(xSetForThisFrame, ySetForThisFrame, basePosition.z);
            movement.InstantMoveTo(positionForThisFrame);

            // elapsedTime grows after the yield, so the first frame places the object at curve
            // time 0.
            yield return null;

            elapsedTime += Time.deltaTime;
        }

        // Gravity is switched on at the end even when disableGravity was false.
        gravityHandler.ShouldApplyGravity = true;
    }

    private IEnumerator GoUpAfterArena(bool disableGravity, string animToPlay, float distanceToTravel, float timeToTravel, float totalTime)
    {
        if (disableGravity)
        {
            gravityHandler.ShouldApplyGravity = false;
        }

        if (animToPlay != "")
        {
            animationController.Animator.SetTrigger(animToPlay);
        }

        float elapsedTime = 0.0f;
        Vector3 beginPos = controller.transform.position;
        Vector3 endPos = controller.transform.position + Vector3.up * distanceToTravel;

        // Rises along Slerp for timeToTravel, then holds still until totalTime. For example, with
        // distance 2, travel 0.5 and total 1.5, the object rises 2 units in 0.5 s, waits 1 s, and
        // then gravity returns.
        while (elapsedTime < totalTime)
        {
            if(elapsedTime <= timeToTravel)
            {
                movement.InstantMoveTo(Vector3.Slerp(beginPos, endPos, elapsedTime / timeToTravel));
            }

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        gravityHandler.ShouldApplyGravity = true;
    }

    public void EnableGravity()
    {
        gravityHandler.ShouldApplyGravity = true;
    }

    private void MoveToPlayer()
    {
        // Without a spawned player the object stays where it is this tick.
        if(!PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            return;
        }

        if(firstPlayer == null)
        {
            firstPlayer = PlayerSpawner.GetFirstPlayer().controller;
        }

        try
        {
            
            Vector3 currentPosition = controller.transform.position;
            Vector3 targetPosition = firstPlayer.transform.position + Data.playerTargetOffset;

            Vector3 directionToMove = targetPosition - currentPosition;
            // Step length is baseAttractSpeed × curve(timeSinceMoving) × fixedDeltaTime. For
            // example, 10 × 0.5 × 0.02 gives 0.1 units.
            float distanceToMove = Data.baseAttractSpeed * Data.accelerationSpeed.Evaluate(timeSinceMoving) * Time.fixedDeltaTime;
            Vector3 newPosition = currentPosition + directionToMove.normalized * distanceToMove;

            // Writes the transform directly instead of going through the movement component.
            controller.transform.position = newPosition;

            float distancePickAtBeginningOfFrame = Vector3.Distance(currentPosition, newPosition);
            float distanceToPlayerAtCurrentPos = Vector3.Distance(targetPosition, newPosition);
            float distancePickAtEndOfLastFrame = Vector3.Distance(lastPosition, newPosition);

            /// We also check last frame distance in case of overshoot
            if(distanceToPlayerAtCurrentPos <= Data.distanceToTake || (distancePickAtEndOfLastFrame <= Data.distanceToTake && distancePickAtBeginningOfFrame > Data.distanceToTake))
            {
                // The pick goes to the first player, matching the target of the attraction.
                PickUpObject(PlayerSpawner.GetFirstPlayer());
            }

            lastPosition = currentPosition;
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogException(e);
        }
    }

    public virtual void ReleaseObject()
    {
        StopAllCoroutines();
        // A delayDespawn of zero or more goes through RunAfter, including 0; only a negative value
        // uses RunNextFrame.
        if(Data.delayDespawn >= 0.0f)
        {
            MagicUtility.RunAfter(() => { PoolManager.Release(controller.pooled); }, Data.delayDespawn);
        }
        else
        {
            MagicUtility.RunNextFrame(() => { PoolManager.Release(controller.pooled); });
        }
    }

    override protected void LinkAllDependencies()
    {
        // Each lookup searches from the hierarchy root, so these components may sit on sibling
        // objects. triggerCollider is not linked here.
        listenerTrigger = controller?.transform.root.GetComponentInChildren<InputListener>();
        ejectionManager = controller?.transform.root.GetComponentInChildren<EjectionManager>();
        groundCheck = controller?.transform.root.GetComponentInChildren<GroundCheck>();
        gravityHandler = controller?.transform.root.GetComponentInChildren<GenericGravityHandler>();
        movement = controller?.transform.root.GetComponentInChildren<BaseControllerMovement>();
        animationController = controller?.transform.root.GetComponentInChildren<CheapControllerAnimation>();
        overlapBehavior = controller?.transform.root.GetComponentInChildren<OverlapTriggerBehavior>();
    }
}
