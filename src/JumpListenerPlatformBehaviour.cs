/*
 * Toggles a platform between solid and passable each time the first player is about to jump. It
 * starts in the configured state, is white with its collider on while solid, and is black with its
 * collider off while passable. One-way platforms also add or remove one-way tiles at five ground
 * positions. The player's jump handler is found when the player spawns, with a FixedUpdate
 * fallback that retries about once a second.
 */
using Magic.Helpers;
using Magic.RoomEditor;
using System.Collections.Generic;
using UnityEngine;
using Magic.GeneratorSystem;

public class JumpListenerPlatformBehaviour : MagicBehavior, IOnEnable, IOnDisable
{
    public Collider2D platformCollider;
    public SpriteRenderer platformSprite;
    public ChangeTileTypeBehavior changeTileType;

    public JumpListenerPlatformData data;

    private bool isActivated;
    DAJumpHandler jumpHandler;

    List<Vector3> tilesPos = new List<Vector3>();
    private bool activated;
    private bool oneWaySetup;
    /// <summary>
    /// These two fields space the FixedUpdate fallback to one check per second of accumulated time.
    /// </summary>
    private float checkDelay = 1f;
    private float currentDelay = 0f;
    private bool setJumpHandler;

    public void OnEnableBehavior()
    {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;

        // Each enable resets the toggle to the configured starting state and discards any earlier
        // toggles.
        isActivated = data.startingState;
        if(isActivated)
        {
            platformSprite.color = Color.white;
            platformCollider.enabled = true;
        }
        else
        {
            platformSprite.color = Color.black;
            platformCollider.enabled = false;
        }
    }

    void OneWaySetup()
    {
        if (data.isOneWay)
        {
            // With usedByEffector set, an attached effector drives this collider, and the tag
            // marks it as one-way.
            platformCollider.usedByEffector = true;
            platformCollider.gameObject.tag = "OneWay";
            SetOneWayTiles(true);
        }
        else
        {
            platformCollider.usedByEffector = false;
            platformCollider.gameObject.tag = "Untagged";
            SetOneWayTiles(false);
        }

        oneWaySetup = true;
    }

    public void OnPlayerSpawned()
    {
        if (jumpHandler == null)
        {
            UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
            if (player)
            {
                player.controller.TryGetSpecificBehavior(out jumpHandler);
            }
        }


        if (jumpHandler)
        {
            jumpHandler.ToDoJustBeforeJump += Activate;
        }
        else
        {
            MagicDebug.DebugLogError("Could not find DAJumpHandler");
        }
        OneWaySetup();
    }

    public void OnDisableBehavior()
    {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;

        if (jumpHandler)
        {
            jumpHandler.ToDoJustBeforeJump -= Activate;
        }
    }

    private void GetAllGroundPos()
    {
        // The positions are computed once from the transform at the first call, so later moves
        // aren't reflected.
        if (tilesPos.Count > 0)
        {
            return;
        }

        Vector3 tdPos = this.transform.position;
        // Five tiles at x offsets -4 to 0, so a transform x of 10.5 gives 6.5, 7.5, 8.5, 9.5 and
        // 10.5 at the same y, with z set to 0.
        for (int i = -4; i < 1; i++)
        {
            tilesPos.Add(new Vector3((tdPos.x + i), tdPos.y, 0));
        }
    }

    private void SetOneWayTiles(bool add)
    {
        GetAllGroundPos();
        foreach (Vector3 pos in tilesPos)
        {
            if (add)
            {
                changeTileType.AddTileAtPos(TileType.OneWayPlatform, pos);
            }
            else
            {
                changeTileType.RemoveTileAtPos(pos, TileType.OneWayPlatform);
            }
        }
    }

    public void Activate()
    {
        // Several calls within one frame toggle the platform only once, because the flag is
        // cleared only at the end of the frame.
        if (!activated)
        {
            activated = true;
            MagicUtility.RunAtEndOfFrame(delegate() { activated = false; });
            if (isActivated)
            {
                platformSprite.color = Color.black;
                platformCollider.enabled = false;

                // One-way tiles follow the collider: they are removed when the platform turns
                // passable and added when it turns solid.
                if (data.isOneWay)
                {
                    SetOneWayTiles(false);
                }
            }
            else
            {
                platformSprite.color = Color.white;
                platformCollider.enabled = true;

                if (data.isOneWay)
                {
                    SetOneWayTiles(true);
                }
            }
            // The state flips after the visuals change, so each branch above describes the state
            // being left.
            isActivated = !isActivated;
        }
    }

    protected override void LinkAllDependencies()
    {
    }

    private void FixedUpdate()
    {
        // Polling stops as soon as a jump handler is known, whether this method or OnPlayerSpawned
        // found it.
        if (jumpHandler)
            return;

        // With the default 0.02 s fixed step, the first check comes after 50 physics steps (about
        // one second).
        if (currentDelay >= checkDelay)
        {
            if (!setJumpHandler)
            {
                UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
                if (player)
                {
                    player.controller.TryGetSpecificBehavior(out jumpHandler);
                }

                if (jumpHandler)
                {
                    jumpHandler.ToDoJustBeforeJump += Activate;
                }

                // This flag is set even when the lookup fails, so the fallback searches only once;
                // after that, only OnPlayerSpawned can find the handler.
                setJumpHandler = true;
            }

            if (!oneWaySetup)
            {
                OneWaySetup();
            }

            currentDelay = 0;
        }

        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so the counter
        // advances once per physics step.
        currentDelay += Time.deltaTime;
    }
}
