using System;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.RoomEditor;
using MParallax;
using SelneTor;
using UnityEngine;

/// <summary>
/// Door teleporter that walks a fake player (and fake book when the player holds one) into the
/// elevator, hides the real player and hands off to the linked door.
/// </summary>
public class GPEDoorTeleporter : GpeTeleporter, Magic.GPE.Link.ILinkedObject, IOnFixedUpdate
{


    public CollidingEnumerator enumerator;

    // Determines if the teleporter can be used multiple times
    public bool canBeTakenMultipleTimes;

    // Determines if the game will save on arrival
    public bool saveGameOnArrival;

    // The fake player and the final position of the player before entering the elevator
    public GameObject fakePlayer;
    public GameObject endPositionInElevator;
    public GameObject endPositionBeforeElevator;

    // Positions for the book
    public GameObject bookPosition;
    public GameObject fakeBook;
    public Vector3 bookBaseScale { get; set; }

    // Mask object
    public GameObject mask;

    // Animation controllers
    public ControllerAnimation animCtrl;
    public ControllerAnimation fakePlayerAnimCtrl;
    public ControllerAnimation fakeBookAnimCtrl;

    // Animation parameters
    public float animMultiplierSpeed = 1;
    /// <summary>
    /// Hashes are computed once at field initialisation so the animator lookups in OnEnable and the
    /// arrival step avoid rehashing strings.
    /// </summary>
    int animSpeedMultiplierParam = Animator.StringToHash("SpeedMultiplier");
    int animBookSpawning = Animator.StringToHash("ElevatorSpawning");

    // Speed multipliers for lerping function
    public float lerpSpeed = 2;
    public float lerpSpeedToInside = 5;

    // "In" position size for the player's sprite
    public Vector3 InPositionFinalSize = new Vector3(0.75f, 0.75f, 0.75f);
    public Vector3 InPositionBookFinalSize = new Vector3(0.6f, 0.6f, 0.6f);

    public System.Action onUseTeleporter;
    public System.Action onTeleport;


    // Animation names for player and elevator movement
    public string PlayerAnimToPlay = "";
    public string ElevatorAnimArrivalToPlay = "";
    public string ElevatorAnimDiggingToPlay = "";
    public string specificElevatorAnimToPlay = "";
    public string specificFakePlayerAnimToPlay = "";
    
    public float delayBeforePlayingArrivalAnim = 1.5f;

    public float timeActivationAfterArrival = 1f;
    public float timeAfterLeavingWhenPlayerIsInPlace = 1f;

    public bool isInTransition { get; set; }

    public System.Action onStartReceiveTP;

    // Actions when the input happens
    public List<GameAction> onInputAction = new List<GameAction>();

    public bool IsReceivingTP { get; set; }

    /// <summary>
    /// Booleans
    /// </summary>

    bool teleportDone; // Boolean indicating if the teleport has been done
    bool canLerp; // Boolean indicating if the player's sprite can be lerped
    bool playerHavingBook;


    // Values used for lerping the player
    float lerpJourney; // The current lerp value
    private Vector3 baseScale; // Base scale of the player's sprite before lerping
    private Vector3 basePos; // Base position of the player before lerping
    // And for the book
    private Vector3 bookBasePos;

    // Direction from which the teleporter is used
    int direction;

    // Animation name indices
    int elevatorAnimDiggingNameIndex;
    int specificElevatorAnimIndexToPlay;
    int specificFakePlayerAnimIndexToPlay;

    public override void OnEnable()
    {
        if (animCtrl)
        {
            animCtrl.SetFloat(animSpeedMultiplierParam, animMultiplierSpeed);
        }


        // Names are hashed on enable, so changing the animation strings at runtime only takes
        // effect after the object is re-enabled.
        elevatorAnimDiggingNameIndex
            = Animator.StringToHash(ElevatorAnimDiggingToPlay);
        specificElevatorAnimIndexToPlay
            = Animator.StringToHash(specificElevatorAnimToPlay);
        specificFakePlayerAnimIndexToPlay
            = Animator.StringToHash(specificFakePlayerAnimToPlay);

        // Add the teleporter to the manager for teleporters
        TeleporterManager.singleton.AddTeleporter(this);

        if (inputNeed != null)
        {
            inputNeed.toRunOnPress += InputDone;
        }


        if (enumerator)
        {
            enumerator.StartCollidingEvent += OnCollidingEnter;
        }
    }

    public override void OnDisable()
    {
        if (TeleporterManager.singleton)
        {
            TeleporterManager.singleton.RemoveTeleporter(this);

        }

        if (inputNeed != null)
        {
            inputNeed.toRunOnPress -= InputDone;
        }

        if (enumerator) enumerator.StartCollidingEvent -= OnCollidingEnter;
    }


    /// <summary>
    /// Sets the transition flag on both this door and its destination so neither accepts input
    /// while the player travels between them.
    /// </summary>
    public void ChangeTransitionState(bool state)
    {
        GpeTeleporter destination = TeleporterManager.singleton.GetTeleportDestination(this);
        GPEDoorTeleporter teleporter;
        if (destination.controller.TryGetSpecificBehavior(out teleporter))
        {
            teleporter.isInTransition = state;
        }

        isInTransition = state;
    }

    // Update function used to manage player sprite lerping
    public void OnFixedUpdate()
    {
        if (canLerp) // If the sprite can be lerped
        {
            // Increase the lerp journey value
            lerpJourney += lerpSpeed * animMultiplierSpeed * Time.fixedDeltaTime;

            // Lerp the player position and scale through the journey
            fakePlayer.transform.position = Vector3.Lerp(basePos, endPositionBeforeElevator.transform.position, lerpJourney);


            // Lerp the book position
            if (fakeBook && playerHavingBook) fakeBook.transform.position = Vector3.Lerp(bookBasePos, bookPosition.transform.position, lerpJourney);

            // Lerp the player position after 
            lerpJourney += lerpSpeedToInside * animMultiplierSpeed * Time.fixedDeltaTime;
            fakePlayer.transform.position
                = Vector3.Lerp(basePos, endPositionInElevator.transform.position, lerpJourney);
            // Scale is driven by how far the fake player is along basePos to the inside point, so
            // it shrinks from the base size to InPositionFinalSize in step with movement; the x
            // sign is then reapplied from direction.
            fakePlayer.transform.localScale
                = Vector3.Lerp(new Vector3(Mathf.Abs(baseScale.x), baseScale.y, baseScale.z),
                               new Vector3(InPositionFinalSize.x, InPositionFinalSize.y, InPositionFinalSize.z),
                               MagicGeometry.InverseLerpOnVector3(basePos,
                                                                  endPositionInElevator.transform.position,
                                                                  fakePlayer.transform.position));
            // Mathf.Abs above strips any flip from the base scale; multiplying by direction
            // restores facing, e.g. base x -1 with direction -1 gives final x -0.75.
            fakePlayer.transform.localScale = new Vector3(fakePlayer.transform.localScale.x * direction,
                                                          fakePlayer.transform.localScale.y,
                                                          fakePlayer.transform.localScale.z);

            // Lerp the book position and size in the elevator
            if (fakeBook && playerHavingBook)
            {
                fakeBook.transform.localScale
                    = Vector3.Lerp(bookBaseScale,
                                   InPositionBookFinalSize,
                                   MagicGeometry.InverseLerpOnVector3(bookBasePos,
                                                                      bookPosition.transform.position,
                                                                      fakePlayer.transform.position));
            }

            // If the player is close enough to the final position
            if (Vector2.Distance(fakePlayer.transform.position, endPositionInElevator.transform.position) < 0.1f)
            {
                // Stop lerping and update base position and scale and reset journey value
                canLerp = false;
                basePos = fakePlayer.transform.position;
                
                // Start elevator transition animations
                fakePlayerAnimCtrl.SetBool(Animator.StringToHash("IsInPlace"), true);
                lerpJourney = 0;
                StartElevatorTransition();
            }
        }

        // While in transition the real player's renderer is forced off every tick, since other
        // code may re-enable it during the move.
        if (isInTransition
         && PlayerSpawner.GetFirstPlayer().anim.GetCurrentRendererObject().activeInHierarchy)
        {
            PlayerSpawner.GetFirstPlayer().anim.GetCurrentRendererObject().SetActive(false);
        }
    }

    /// <summary>
    /// Called on the destination door: plays the arrival clip, freezes it on the next frame by
    /// zeroing speed, then resumes after delayBeforePlayingArrivalAnim.
    /// </summary>
    public void StartReceiveTP()
    {
        IsReceivingTP = true;
        animCtrl.PlayAnim(ElevatorAnimArrivalToPlay);

        MagicUtility.RunNextFrame(() =>
        {
            animCtrl.SetFloat(animSpeedMultiplierParam, 0);
        });

        // Wait a little bit before playing the arrival animation
        MagicUtility.RunAfter(() =>
        {
            EffectiveStartReceiveTP();
        }, delayBeforePlayingArrivalAnim);
        if (fakeBook && playerHavingBook)
        {
            fakeBook.SetActive(true);
        }

        // Real player is reset to unit scale and locked in Wait until ShowPlayer releases it.
        PlayerSpawner.GetFirstPlayer().controller.transform.localScale = Vector3.one;
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("Wait");

        onStartReceiveTP?.Invoke();

    }

    void EffectiveStartReceiveTP()
    {
        fakePlayerAnimCtrl.SetBool(Animator.StringToHash("IsStart"), true);
        animCtrl.SetFloat(animSpeedMultiplierParam, animMultiplierSpeed);

        if (fakeBookAnimCtrl && playerHavingBook)
        {
            fakeBookAnimCtrl.PlayAnim(animBookSpawning, 0);
        }

        if (PlayerSpawner.GetFirstPlayer().controller
                         .TryGetSpecificBehavior(out DamageReceiver damageReceiver))
        {
            // Clears the invincibility added in InputDone on the source door; passing this works
            // because both doors are the same type, but the source key is the destination door,
            // not the source.
            damageReceiver.RemoveInvincibleSource(this, true);
        }

        if (saveGameOnArrival)
        {
            // Saving is deferred one physics step so the teleport state has settled before it is
            // written.
            MagicUtility.RunAfter(
                () => { SaveManager.SaveNormalSave(); }, Time.fixedDeltaTime);

        }
    }

    // Function to show the player at the end of the animation
    public void ShowPlayer()
    {
        // Allow the player to move
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("NormalMovement");

        // Check if the player has a PlayerControllerAnimation behavior
        PlayerControllerAnimation playerControllerAnimation;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out playerControllerAnimation))
        {
            playerControllerAnimation.EnableRendererAndUnlock();
        }

        // Disable the fake player
        fakePlayer.SetActive(false);

        // Enable book
       
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out BookHolder bookHolderBehaviour))
        {
            if (bookHolderBehaviour.AttachedBook)
            {
                playerHavingBook = bookHolderBehaviour.BookUnlocked();
                if (playerHavingBook)
                {
                    bookHolderBehaviour.AttachedBook.anim.GetCurrentRendererObject().SetActive(true);
                    bookHolderBehaviour.AttachedBook.controller.transform.position = bookPosition.transform.position;

                    if (fakeBook)
                    {
                        fakeBook.transform.localScale = bookBaseScale;
                        fakeBook.SetActive(false);
                    }
                }
            }
        }

        // Reset the scale of the fake player
        fakePlayer.transform.localScale = new Vector3(1f, 1f, 1f);

        // Mark the lerping as complete
        ChangeTransitionState(false);
    }

    // Function to start the elevator transition animations
    public void StartElevatorTransition()
    {
        // An empty specific name means the default digging clip, delayed by
        // timeAfterLeavingWhenPlayerIsInPlace and shown through the mask.
        if (specificElevatorAnimToPlay == "")
        {
            MagicUtility.RunAfter(() =>
            {
                animCtrl.PlayAnim(
                    elevatorAnimDiggingNameIndex);
            }, timeAfterLeavingWhenPlayerIsInPlace);
            mask.SetActive(true);
        }
        else
        {
            animCtrl.PlayAnim(specificElevatorAnimIndexToPlay);
        }

        if (specificFakePlayerAnimToPlay != "")
        {
            fakePlayerAnimCtrl.PlayAnim(specificFakePlayerAnimIndexToPlay);
        }
    }

    void OnCollidingEnter(GameObject arg1, Collider2D arg2)
    {
        // Collision only teleports when no input is required; with canBeTakenMultipleTimes false
        // it fires once per instance lifetime.
        if (teleportDone == false && inputNeed == null)
        {
            DoTeleport();

            if (canBeTakenMultipleTimes == false)
                teleportDone = true;
        }
    }

    // Method called when input is provided
    public void InputDone(UserControllableSimple controller)
    {
        // Ignores repeated presses while either linked door is mid-transition.
        if (isInTransition) // If the player is currently in transition, do nothing
            return;

        // Get other teleporter
        var otherTp = TeleporterManager.singleton.GetTeleportDestination(this);
        if (otherTp == null) // Check if the teleporter is in invalid state
        {
            MagicDebug.DebugLogError($"GPEDoorTeleporter : Cannot find other teleport with idReference : " +
                                     $"{idReference}");
            return;
        }

        // Add an invincible source to player
        if (PlayerSpawner.GetFirstPlayer().controller
                         .TryGetSpecificBehavior(out DamageReceiver damageReceiver))
        {
            damageReceiver.AddInvincibleSource(this, true);
        }

        // Set scale, direction and start lerping the player to the destination
        if (PlayerSpawner.GetFirstPlayer().transform.position.x > endPositionInElevator.transform.position.x)
        {
            fakePlayer.transform.localScale = new Vector3(-1, 1, 1);
            direction = -1;
        }
        else
        {
            fakePlayer.transform.localScale = new Vector3(1, 1, 1);
            direction = 1;
        }


        canLerp = true;
        UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
        baseScale = player.controller.transform.localScale; // Save base scale
        basePos
            = player.fight.GetCenterOfController(); // Save base position

        // The fake player starts exactly where the real one is so the swap is not visible.
        fakePlayer.transform.position = basePos;

        lerpJourney = 0;


        // Get the book holder and change for fake book
        if (PlayerSpawner.GetFirstPlayer().controller
                         .TryGetSpecificBehavior(out BookHolder bookHolderBehaviour))
        {
            if (bookHolderBehaviour.AttachedBook)
            {
                playerHavingBook = bookHolderBehaviour.BookUnlocked();
                if (playerHavingBook)
                {
                    bookBasePos = bookHolderBehaviour.AttachedBook.controller.transform.position;
                    bookBaseScale = bookHolderBehaviour.AttachedBook.controller.transform.localScale;

                    if (fakeBook)
                    {
                        fakeBook.transform.position = bookBasePos;
                        fakeBook.SetActive(true);
                    }

                    // The real book is hidden while the fake book stands in for it.
                    bookHolderBehaviour.AttachedBook.anim.GetCurrentRendererObject().SetActive(false);
                }
            }
        }


        for (int i = 0; i < onInputAction.Count; i++)
        {
            onInputAction[i].Action(this);
        }

        //Lock Player during EnterDoor
        PlayerSpawner.GetFirstPlayer().Statemachine.TransitionTo("Wait");

        // Enable fake player
        fakePlayer.SetActive(true);

        // Hide other models
        PlayerControllerAnimation player_controller_animation;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out player_controller_animation))
        {
            player_controller_animation.GetCurrentRendererObject().SetActive(false);
        }

        // If the other teleporter is a door, pass it the book scale
        GPEDoorTeleporter otherDoor;
        if (otherTp.controller.TryGetSpecificBehavior(out otherDoor))
        {
            if (playerHavingBook)
            {
                // The destination uses this scale to restore the fake book after arrival.
                otherDoor.bookBaseScale = bookBaseScale;
            }
        }

        ChangeTransitionState(true);

        // Reset the camera influences
        (MainCamera.Cam as ClassicPlayerCamera).ClearAllInfluences();
        onUseTeleporter?.Invoke();
    }


    /// <summary>
    /// Triggered from the leaving animation; the destination must start receiving before DoTeleport
    /// moves the player.
    /// </summary>
    public void Teleport()
    {
        GpeTeleporter destination = TeleporterManager.singleton.GetTeleportDestination(this);


        //Set Destination Teleporter to WaitingArrival
        GPEDoorTeleporter destinationTeleporter;
        if (destination.controller.TryGetSpecificBehavior(out destinationTeleporter))
        {
            destinationTeleporter.StartReceiveTP();
        }


        // Execute the teleportation
        DoTeleport();

        onTeleport?.Invoke();
    }

    protected override void DoTeleportAndUnblockPlayer(GpeTeleporter tp)
    {
        base.DoTeleportAndUnblockPlayer(tp);
    }
}
