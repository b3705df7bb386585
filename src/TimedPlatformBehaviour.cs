/*
 * A platform that alternates between solid and passable on two timers counted in fixed steps:
 * while active its collider is on, and after data.timeStaysActive seconds it turns off for
 * data.timeStaysDeactivated seconds, then back on. Each switch swaps the on and off visual effects
 * and runs the matching GameAction list. For one-way platforms the collider is marked for an
 * effector and tagged "OneWay" on the first fixed step, and effector tiles along five positions
 * are added when it turns on and removed when it turns off. OnEnableBehavior resets both timers
 * and applies data.startingState.
 */
using Magic.RoomEditor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

public class TimedPlatformBehaviour : MagicBehavior, IOnEnable, IOnFixedUpdate {
    public Collider2D platformCollider;
    public ChangeTileTypeBehavior changeTileType;
    public VisualEffect VFX_On;
    public VisualEffect VFX_Off;
    public GameAction[] OnActivate;
    public GameAction[] OnDeactivate;
    public TimedPlatformData data;

    private bool isActivated;
    float currentActiveTimer;
    float currentDeactivatedTimer;
    /// <summary>
    /// Set once the one-way setup has run.
    /// </summary>
    private bool setUpOneWay;
    /// <summary>
    /// Filled once by GetAllGroundPos and reused on every switch.
    /// </summary>
    private List<Vector3> tilesPos = new List<Vector3>();

    protected override void LinkAllDependencies() {
        if (changeTileType == null) {
            changeTileType = controller.GetComponentInChildren<ChangeTileTypeBehavior>();
        }
    }

    private void OneWaySetup() {
        if (data.isOneWay) {
            platformCollider.usedByEffector = true;
            platformCollider.gameObject.tag = "OneWay";
            SetupOneWayTiles(true);
            }
        else {
            platformCollider.usedByEffector = false;
            platformCollider.gameObject.tag = "Untagged";
            SetupOneWayTiles(false);
        }

        setUpOneWay = true;
    }

    public void SetupOneWayTiles(bool add) {
        GetAllGroundPos();

        for (int i = 0; i < tilesPos.Count; i++) {
            if (add) {
                changeTileType.AddTileAtPos(Magic.RoomEditor.TileType.EFFECTOR, tilesPos[i], false);
            }

            else {
                changeTileType.RemoveTileAtPos(tilesPos[i], Magic.RoomEditor.TileType.EFFECTOR);
            }
        }
    }

    private void GetAllGroundPos() {
        if (tilesPos.Count > 0) {
            return;
        }

        // Five cells from x-4 to x at the platform's own height, e.g. x = 10 gives 6, 7, 8, 9, 10;
        // cached, so later moves of the platform are not followed.
        for (int i = -4; i < 1; i++) {
            tilesPos.Add(new Vector3(transform.position.x + i, transform.position.y, 0));
        }
    }

    public void OnEnableBehavior() {
        isActivated = data.startingState;
        platformCollider.enabled = isActivated;
        currentDeactivatedTimer = 0;
        currentActiveTimer = 0;
        SetVFX();
    }

    public void OnFixedUpdate() {
        
        // The one-way setup runs at most once, since setUpOneWay is not reset in this class.
        if(data.isOneWay && setUpOneWay ==false) {
            OneWaySetup();
        }
        
        if (isActivated) {
            // The check comes before the increment, so with timeStaysActive 1 and a 0.02 step the
            // switch lands about 51 steps in: roughly 50 to reach 1, one more to act.
            if (currentActiveTimer >= data.timeStaysActive) {                
                isActivated = false;
                currentActiveTimer = 0;
                platformCollider.enabled = false;

                if (data.isOneWay) {
                    SetupOneWayTiles(false);
                }
                SetVFX();
                foreach (GameAction action in OnDeactivate) {
                    action.Action(this);
                }
            }

            else {
                currentActiveTimer += Time.fixedDeltaTime;
            }
        }

        else {
            if(currentDeactivatedTimer >= data.timeStaysDeactivated) {
                isActivated = true;
                currentDeactivatedTimer = 0;
                platformCollider.enabled = true;
                if (data.isOneWay) {
                    SetupOneWayTiles(true);
                }
                SetVFX();
                foreach (GameAction action in OnActivate) {
                    action.Action(this);
                }
            }

            else {
                currentDeactivatedTimer += Time.fixedDeltaTime;
            }
        }
    }

    public void SetVFX() {
        if (isActivated == true) {
            VFX_Off.Stop();
            VFX_On.Play();
        }
        else {
            VFX_Off.Play();
            VFX_On.Stop();
        }
    }
}
