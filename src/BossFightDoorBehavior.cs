/*
 * Boss-fight door that adds a visual effect and timed opening actions to BaseDoor. Its tile list
 * stays empty until ReallyActivate is called, and only then does the collider get enabled and its
 * bounds get turned into tile positions. Opening the door triggers the open effect, then
 * deactivates the effect object after a delay and stops the opening actions after a time based on
 * the door height. Closing the door reactivates the effect object and plays it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
using Magic.Helpers;

public class BossFightDoorBehavior : BaseDoor
{
    // ------------------------------------------

    public VisualEffect vfxDoor;
   
    public float offsetTimerForHeight = 0.05f;
    public string openDoorVfxEventName = "DoorOpen";
    public float timerBeforeEffectiveDeloadVfxDoor = 2.0f;
    public string heightDoorVfxEventName = "DoorHeight";
    /// <summary>
    /// Replaced in Awake by the collider height, which also sets the effect height and the length
    /// of the opening actions.
    /// </summary>
    private float doorHeight = 5;

    public UpdatableGameActionGroup updatableActionOnOpeningDoor;

    public float offsetEndDoorTimerForSound = 0;
    private bool reallyActivate = false;

    // ------------------------------------------

    public override void Awake()
    {
        base.Awake();
        // The door is forced to idle after the base setup.
        doorState = DoorState.IDLE;

        doorHeight = doorCollider.bounds.size.y;
    }

    public override void OnEnable()
    {
        base.OnEnable();

        if (vfxDoor)
        {
            vfxDoor.SetFloat(heightDoorVfxEventName, doorHeight);
        }
    }

    public void ReallyActivate()
    {
        reallyActivate = true;
        GetAllDoorTilesPos();
    }

    protected override void GetAllDoorTilesPos()
    {
        allDoorTile = new List<Vector3>();

        // Before activation the list is left empty, so the base class sees no tiles.
        if (!reallyActivate)
        {
            return;
        }
            
        doorCollider.enabled = true;

        Vector3 _center = doorCollider.bounds.center;
        // Bounds are truncated to ints, and the upper bounds are exclusive. For example, a centre
        // y of 2.5 with an extent of 2.5 gives rows 0 to 4.
        int _minY = (int)(_center.y - doorCollider.bounds.extents.y);
        int _maxY = (int)(_center.y + doorCollider.bounds.extents.y);

        int _minX = (int)(_center.x - doorCollider.bounds.extents.x);
        int _maxX = (int)(_center.x + doorCollider.bounds.extents.x);

        for (int _i = _minY; _i < _maxY; _i++)
        {
            for (int _j = _minX; _j < _maxX; _j++)
            {
                allDoorTile.Add(new Vector3(_j, _i, 0));
            }
        }

        // Saved tiles are filled only when a room is linked.
        if (room)
        {
            base.EffectiveFillSavedTiles();
        }
    }

    protected override void InterractWithDoor(int _animtrigg, float _openDir)
    {
        base.InterractWithDoor(_animtrigg, _openDir);

        if (vfxDoor)
        {
            // The effect plays only for the close trigger, and any other trigger stops it.
            if(_animtrigg == closeAnimIndex)
            {
                vfxDoor.Play();
            } else
            {
                vfxDoor.Stop();
            }
        }
    }

    public override void OpenDoor(bool openDoor, float openDir = 0f, bool forceCheck = false)
    {
        base.OpenDoor(openDoor, openDir, forceCheck);

        if (vfxDoor)
        {
            if (openDoor)
            {
                // The effect object is switched off after the delay, giving the open event time to
                // play out.
                MagicUtility.RunAfter(EffectiveDisableDoor, timerBeforeEffectiveDeloadVfxDoor);
                vfxDoor.SendEvent(openDoorVfxEventName);
            }
            else
            {
                vfxDoor.gameObject.SetActive(true);
            }
        }

        if (updatableActionOnOpeningDoor != null)
        {
            if (openDoor)
            {
                updatableActionOnOpeningDoor.StartAll(this);
                // With the defaults of 0.05 and a door height of 5, the actions stop after 0.25 s
                // plus the sound offset.
                Invoke("StopDoorOpening", (offsetTimerForHeight * doorHeight) + offsetEndDoorTimerForSound);
            }
        }
    }

    private void EffectiveDisableDoor()
    {
        vfxDoor.gameObject.SetActive(false);
    }

    private void StopDoorOpening()
    {
        updatableActionOnOpeningDoor.StopAll(this);
    }
}
