using Magic.RoomEditor;
using UnityEngine;

/// <summary>
/// Reads the blocs (cells of a world unit) around its controller: a bloc is what its room's tile
/// grid holds there, or, where the grid holds nothing, what solid collider stands there (one
/// used by an effector being a one-way platform; a character's body is none). Front and back
/// follow the controller's facing.
/// </summary>
public class PatternDetector : MagicBehavior
{
    /// <summary>How far down GetDistanceFromGround looks, in blocs.</summary>
    public int maxGroundSearch = 30;
    public RoomChangeDetector room;
    public ControllerMovement movement;
    public UturnHandler uturn;

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        Transform root = controller.transform.root;
        if (room == null)
        {
            room = root.GetComponentInChildren<RoomChangeDetector>();
        }
        if (movement == null)
        {
            movement = root.GetComponentInChildren<ControllerMovement>();
        }
        if (uturn == null)
        {
            uturn = root.GetComponentInChildren<UturnHandler>();
        }
    }

    private float Facing => uturn != null ? uturn.GetSpriteDirection() : 1f;

    private RoomData RoomAt(Vector2 position)
    {
        if (room != null && room.myRoom != null && room.myRoom.Contains(position))
        {
            return room.myRoom;
        }
        return RoomHandler.GetRoomFromPosition(position);
    }

    private TileType BlocAt(Vector2 position, RoomData roomData = null)
    {
        RoomData inRoom = roomData != null && roomData.Contains(position) ? roomData : RoomAt(position);
        TileType tile = inRoom != null ? inRoom.GetTile(inRoom.WorldToCell(position)) : TileType.NONE;
        if (tile != TileType.NONE)
        {
            return tile;
        }
        foreach (Collider2D col in Physics2D.OverlapPointAll(position))
        {
            MagicCustomController owner = col.GetComponentInParent<MagicCustomController>();
            if (col.isTrigger || (movement != null && movement.physicColComps.Contains(col)) || owner == controller
                || (owner != null && owner.GetComponentInChildren<ControllerMovement>() != null))
            {
                continue;
            }
            if (!col.usedByEffector)
            {
                return TileType.TILE;
            }
            tile = TileType.OneWayPlatform;
        }
        return tile;
    }

    private Vector2 CellCenter(Vector2Int cell, Vector2 fallback)
    {
        RoomData inRoom = room != null ? room.myRoom : null;
        return inRoom != null ? (Vector2)inRoom.CellToWorld(cell) : fallback;
    }

    public bool IsBlocGround(Vector2 position)
    {
        return BlocAt(position) == TileType.TILE;
    }

    public bool IsBlocNoneOrOneWay(Vector2 position)
    {
        return !IsBlocGround(position);
    }

    /// <summary>True when the bloc at the position is a one-way platform and nothing else.</summary>
    public bool IsBlocOnewayUnique(Vector2 position, RoomData roomData)
    {
        return BlocAt(position, roomData) == TileType.OneWayPlatform;
    }

    public bool CheckCell(Vector2Int cell, TileType type)
    {
        return BlocAt(CellCenter(cell, new Vector2(cell.x + 0.5f, cell.y + 0.5f))) == type;
    }

    /// <summary>True when a ground or one-way bloc lies within distance + tolerance units under the cell's center.</summary>
    public bool CheckGroundUnderWithDistance(Vector2Int cell, float distance, float tolerance)
    {
        Vector2 start = CellCenter(cell, new Vector2(cell.x + 0.5f, cell.y + 0.5f));
        for (float down = 0.5f; down <= distance + tolerance; down += 0.5f)
        {
            if (BlocAt(start + Vector2.down * down) != TileType.NONE)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The units from the cell's center down to the top of the ground under it; 0 when none is found.</summary>
    public float GetDistanceFromGround(Vector2Int cell)
    {
        Vector2 start = CellCenter(cell, new Vector2(cell.x + 0.5f, cell.y + 0.5f));
        for (int i = 1; i <= maxGroundSearch; i++)
        {
            if (BlocAt(start + Vector2.down * i) != TileType.NONE)
            {
                return i - 0.5f;
            }
        }
        return 0f;
    }

    /// <summary>True when ground lies within distance + extraDistance units above the controller's top.</summary>
    public bool IsHeadHittingRoof(float distance = 0.1f, float extraDistance = 0f)
    {
        Bounds bounds = movement.GetBounds();
        float y = bounds.max.y + distance + extraDistance;
        return IsBlocGround(new Vector2(bounds.center.x, y)) || IsBlocGround(new Vector2(bounds.min.x + 0.05f, y)) || IsBlocGround(new Vector2(bounds.max.x - 0.05f, y));
    }

    /// <summary>True when ground stands in one of the cellCount blocs ahead, at head height, or at mid height too with checkCenterCell.</summary>
    public bool HasWallInFront(bool checkCenterCell, int cellCount = 1)
    {
        Bounds bounds = movement.GetBounds();
        float frontX = Facing > 0f ? bounds.max.x : bounds.min.x;
        for (int i = 0; i < cellCount; i++)
        {
            float x = frontX + Facing * (i + 0.5f);
            if (IsBlocGround(new Vector2(x, bounds.max.y - 0.5f)) || (checkCenterCell && IsBlocGround(new Vector2(x, bounds.center.y))))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>As HasWallInFront, and a bloc at the feet ahead counts as a wall too.</summary>
    public bool HasSmallWallInFront(bool checkCenterCell)
    {
        Bounds bounds = movement.GetBounds();
        float x = (Facing > 0f ? bounds.max.x : bounds.min.x) + Facing * 0.5f;
        return HasWallInFront(checkCenterCell) || IsBlocGround(new Vector2(x, bounds.min.y + 0.5f));
    }

    public bool HasWallInBack()
    {
        Bounds bounds = movement.GetBounds();
        float x = (Facing > 0f ? bounds.min.x : bounds.max.x) - Facing * 0.5f;
        return IsBlocGround(new Vector2(x, bounds.center.y));
    }

    /// <summary>True when no bloc carries the feet one bloc ahead.</summary>
    public bool HasCliffInFront()
    {
        Bounds bounds = movement.GetBounds();
        float x = (Facing > 0f ? bounds.max.x : bounds.min.x) + Facing * 0.5f;
        return BlocAt(new Vector2(x, bounds.min.y - 0.5f)) == TileType.NONE;
    }

    public bool IsOnGround()
    {
        Bounds bounds = movement.GetBounds();
        return BlocAt(new Vector2(bounds.center.x, bounds.min.y - 0.5f)) != TileType.NONE;
    }

    /// <summary>True when a bloc lies right under the feet: under their middle with center, else under either side.</summary>
    public bool HasGroundUnderSimple(bool center)
    {
        Bounds bounds = movement.GetBounds();
        float y = bounds.min.y - 0.5f;
        if (center)
        {
            return BlocAt(new Vector2(bounds.center.x, y)) != TileType.NONE;
        }
        return BlocAt(new Vector2(bounds.min.x, y)) != TileType.NONE || BlocAt(new Vector2(bounds.max.x, y)) != TileType.NONE;
    }
}
