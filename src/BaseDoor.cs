using System.Collections.Generic;
using Magic.RoomEditor;
using UnityEngine;

/// <summary>
/// A door of a room. Closed, its collider blocks and the room's cells under it are solid tiles;
/// open, the collider is off and the cells hold again what they held before.
/// </summary>
public class BaseDoor : MagicBehavior
{
    public Collider2D doorCollider;

    public Animator animator;

    public RoomData room;

    public DoorState doorState = DoorState.CLOSED;

    public int openAnimIndex = 0;

    public int closeAnimIndex = 1;

    public string animTriggerName = "Door";

    public string openDirectionName = "OpenDir";

    public bool startOpen;

    protected List<Vector3> allDoorTile = new List<Vector3>();

    private readonly Dictionary<Vector2Int, TileType> savedTiles = new Dictionary<Vector2Int, TileType>();

    public bool IsDoorOpen => doorState == DoorState.OPEN;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (doorCollider == null)
            doorCollider = GetComponentInChildren<Collider2D>();
        if (animator == null)
            animator = GetComponentInChildren<Animator>();
    }

    public new virtual void Awake()
    {
        base.Awake();
    }

    public new virtual void Start()
    {
        base.Start();
        if (room == null)
            room = RoomHandler.GetRoomFromPosition(transform.position);
        GetAllDoorTilesPos();
        if (doorState != DoorState.IDLE)
            OpenDoor(startOpen, 0f, true);
    }

    public new virtual void OnEnable()
    {
        base.OnEnable();
    }

    public new virtual void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// The whole cells that the door's collider covers.
    /// </summary>
    protected virtual void GetAllDoorTilesPos()
    {
        allDoorTile = new List<Vector3>();
        if (doorCollider == null)
            return;
        Bounds bounds = doorCollider.bounds;
        for (int y = Mathf.FloorToInt(bounds.min.y); y < Mathf.CeilToInt(bounds.max.y); y++)
        {
            for (int x = Mathf.FloorToInt(bounds.min.x); x < Mathf.CeilToInt(bounds.max.x); x++)
                allDoorTile.Add(new Vector3(x, y, 0f));
        }
        if (room)
            EffectiveFillSavedTiles();
    }

    /// <summary>
    /// Keeps what the room held under the door, to give it back when the door opens.
    /// </summary>
    protected void EffectiveFillSavedTiles()
    {
        savedTiles.Clear();
        foreach (Vector3 pos in allDoorTile)
        {
            Vector2Int cell = room.WorldToCell(pos);
            if (!savedTiles.ContainsKey(cell))
                savedTiles[cell] = room.GetTile(cell);
        }
    }

    /// <summary>
    /// Does nothing when the door is already in the asked state, unless forceCheck.
    /// </summary>
    public virtual void OpenDoor(bool openDoor, float openDir = 0f, bool forceCheck = false)
    {
        DoorState wanted = openDoor ? DoorState.OPEN : DoorState.CLOSED;
        if (doorState == wanted && !forceCheck)
            return;
        doorState = wanted;
        if (doorCollider)
            doorCollider.enabled = !openDoor;
        if (room)
        {
            foreach (KeyValuePair<Vector2Int, TileType> saved in savedTiles)
                room.SetTile(saved.Key, openDoor ? saved.Value : TileType.TILE);
        }
        InterractWithDoor(openDoor ? openAnimIndex : closeAnimIndex, openDir);
    }

    protected virtual void InterractWithDoor(int _animtrigg, float _openDir)
    {
        if (animator == null)
            return;
        animator.SetFloat(openDirectionName, _openDir);
        animator.SetInteger(animTriggerName, _animtrigg);
    }
}
