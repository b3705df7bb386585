/*
 * Lets the player ride a zipline between two linked points, with only the starting point doing any
 * work each fixed step. It sizes the rope VFX, clears pending checks when the player attacks, and
 * polls the player's position and upward input every timeBetweenCheck seconds. Once upward input
 * has been held past timeToHoldJoystick, it configures the player's ClassicZiplineHandler and
 * moves the player into the Zipline state. A cooldown clears playerUsedZipline before another ride
 * can start, and DisableInDoor hides or releases both ends together.
 */
using Magic.GPE.Link;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.Video;
using Magic.RoomEditor;
using UnityEngine.Serialization;
using UnityEngine.VFX;


public class GPEZipLineHandler : MagicBehavior, ILinkedObject, IOnFixedUpdate, IDoorDisable
{
    //Required Components
    public ControllerAnimation anim;
    public SpriteRenderer spriteRenderer;
    public RuntimeAnimatorController overrideAnimatorBase;
    public RuntimeAnimatorController overrideAnimatorTop;
    public Animator overrideAnimator;
    [HideInInspector]
    public GPEZipLineHandler associateZipline;
    public GPEZipLineHandlerData zipLineData;
    public Sprite baseSprite;
    public Sprite topSprite;


    //VFX 
    public VisualEffect ziplineRopeVFX;

    [HideInInspector]
    public bool isStartingPoint = false;
    [HideInInspector]
    public GameObject linkedPoint;
    [HideInInspector]
    public bool playerExitedThiszipline;

    //Behaviour

    private Vector3 playerPosition;
    /// <summary>
    /// timeToCheck counts toward the next position poll, timeCheckingAxis measures how long upward
    /// input has been held, and timeCooldown grows only after a ride.
    /// </summary>
    private float timeToCheck;
    private float timeCheckingAxis;
    private float timeCooldown;
    /// <summary>
    /// continuousCheck marks the player as standing at the base with upward input, which arms
    /// CheckToUseZipline. playerUsedZipline blocks a second start until Cooldown clears it.
    /// </summary>
    private bool continuousCheck = false;
    private bool playerUsedZipline = false;

    private ClassicZiplineHandler classicZiplineHandler;

    private PlayerMeleeFightComponent playerMelee;

    public void Connect(ILinkedObject connectedObject)
    {
    }
    public void OnFixedUpdate()
    {
        // CancelOnPlayerAttack zeroes timeToCheck before the poll runs, so an attack delays the
        // next poll by a full timeBetweenCheck.
        if (isStartingPoint)
        {
            UpdateVFXHeight();
            CancelOnPlayerAttack();
            CheckPlayerInputAndPlacement();
            CheckToUseZipline();
            Cooldown();
        }
    }

    private void UpdateVFXHeight()
    {
        if (associateZipline == null)
        {
            return;
        }

        // Height from this point up to the associated end, plus a visual offset; for example, a
        // base at y 2, an end at y 7 and an offset of 0.5 give 5.5.
        float lineHeight = associateZipline.controller.transform.position.y - controller.transform.position.y  + zipLineData.yVisualOffsetAtEnd;

        if ((bool)ziplineRopeVFX && ziplineRopeVFX.HasFloat("LineHeight"))
        {
            ziplineRopeVFX.SetFloat("LineHeight", lineHeight);
        }

    }

    void CancelOnPlayerAttack()
    {
        if (PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            if (playerMelee == null)
            {
                PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out playerMelee);
            }

            if (playerMelee != null)
            {
                if (playerMelee.IsInAtk)
                {
                    continuousCheck = false;
                    timeCheckingAxis = 0f;
                    timeToCheck = 0f;
                }
            }

        }
    }
    private void CheckPlayerInputAndPlacement()
    {
        if (timeToCheck > zipLineData.timeBetweenCheck)
        {
            UserControllableSimple player = null;
            if (PlayerSpawner.AtLeastOneSpawnedPlayer())
            {
                player = PlayerSpawner.GetFirstPlayer();

                if (player && player.movementHandler != null)
                {
                    playerPosition = player.movementHandler.GetControllerCenter();
                }
            }

            // Returning here skips the reset of timeToCheck, so while the player is far away the
            // poll repeats on every fixed step instead of waiting a full interval.
            if (Mathf.Abs(controller.transform.position.x - playerPosition.x) > zipLineData.ActiveBehaviourWhenPlayerisNear)
            {
                return;
            }

            // The player counts as at the base when within colliderXSize on either side, no more
            // than 0.05 below this point, and below the linked point. For example, a base at x 10
            // with colliderXSize 1 accepts x strictly between 9 and 11.
            if (playerPosition.x > controller.transform.position.x - zipLineData.colliderXSize &&
                playerPosition.x < controller.transform.position.x + zipLineData.colliderXSize &&
                playerPosition.y > controller.transform.position.y - 0.05f &&
                playerPosition.y < linkedPoint.transform.position.y &&
                !playerExitedThiszipline)
            {
                if (player && player.inputHandler.GetAxisInputValue(DA_InputType.Vertical) > zipLineData.minimumYInputToCheck && !player.Statemachine.IsStateActive("Zipline"))
                {
                    continuousCheck = true;
                }
            }
            else
            {
                // Any failed test lands here, including a set playerExitedThiszipline, and clears
                // that flag, so the flag blocks arming for one poll only.
                playerExitedThiszipline = false;
                continuousCheck = false;
            }

            timeToCheck = 0;
        }
        else
        {
            timeToCheck += Time.fixedDeltaTime;
        }
    }
    private void CheckToUseZipline()
    {
        if (!playerUsedZipline && continuousCheck && !playerExitedThiszipline && PlayerSpawner.AtLeastOneSpawnedPlayer())
        {
            UserControllableSimple player = PlayerSpawner.GetFirstPlayer();

            if (player != null && player.inputHandler.GetAxisInputValue(DA_InputType.Vertical) > zipLineData.minimumYInputToCheck)
            {
                // The hold is measured in accumulated fixed steps; with the default 0.5 and a 0.02
                // step, roughly 26 steps of held input are needed before the ride starts.
                if (timeCheckingAxis > zipLineData.timeToHoldJoystick && !player.Statemachine.IsStateActive("Zipline"))
                {
                    if (classicZiplineHandler == null)
                    {
                        player.controller.TryGetSpecificBehavior<ClassicZiplineHandler>(out classicZiplineHandler);
                    }

                    if (classicZiplineHandler != null)
                    {
                        // The ride path runs from this point to the linked point, raised by
                        // yOffsetAtEndPointOnThisZipline, using the speed multiplier from data.
                        classicZiplineHandler.SetParamFromZipline((Vector2)controller.transform.position,
                                        (Vector2)linkedPoint.transform.position + new Vector2(0, zipLineData.yOffsetAtEndPointOnThisZipline),
                                        1,
                                        zipLineData.ziplineMultiplocatorSpeed, this);
                    }             
                    player.Statemachine.TransitionTo("Zipline");

                    playerUsedZipline = true;
                    continuousCheck = false;
                    timeCheckingAxis = 0f;

                }
            }
            else
            {
                continuousCheck = false;
                timeCheckingAxis = 0f;
            }

            // This increment also runs after either reset, so timeCheckingAxis restarts at one
            // fixed step rather than at zero.
            timeCheckingAxis += Time.fixedDeltaTime;
        }
    }
    private void Cooldown()
    {
        // timeCooldown grows only while playerUsedZipline is set. With the default 0.05 and a 0.02
        // step, a new ride is allowed about four fixed steps after the last one started.
        if (timeCooldown > zipLineData.cooldownTimer)
        {
            playerUsedZipline = false;
            timeCooldown = 0;
        }
        else
        {
            if (playerUsedZipline)
            {
                timeCooldown += Time.fixedDeltaTime;
            }
        }

    }
    public void ReceiveEvent(MagicEvent magicEvent)
    {
    }
    public MagicEvent SendEvent()
    {
        return null;
    }
    protected override void LinkAllDependencies()
    {
        if (anim == null)
        {
            anim = controller.transform.root.GetComponentInChildren<ControllerAnimation>();
        }

        if (spriteRenderer == null)
        {
            spriteRenderer = controller.transform.root.GetComponentInChildren<SpriteRenderer>();
        }
    }
    public void UseEvent()
    {
    }

    /// <summary>
    /// In secret rooms both ends are only deactivated, which EnableInDoor reverses; otherwise both
    /// are released back to the pool.
    /// </summary>
    public void DisableInDoor(RoomData roomData, bool isSecret = false)
    {
        if (isSecret)
        {
            controller.gameObject.SetActive(false);

            if (associateZipline != null && associateZipline.controller != null)
            {
                associateZipline.controller.gameObject.SetActive(false);
            }

            return;
        }
        
        PoolManager.Release(controller.pooled, false, true);

        if (associateZipline != null && associateZipline.controller != null)
        {
            PoolManager.Release(associateZipline.controller.pooled, false, true);
        }
    }

    public void EnableInDoor(RoomData roomData)
    {
        controller.gameObject.SetActive(true);
        associateZipline.controller.gameObject.SetActive(true);
    }
}
