/*
 * Keeps one static list of position targets shared by every instance, filled by Register and
 * emptied by Unregister or Clear. The lookup methods pass a predicate to Find, which first drops
 * destroyed targets and can narrow the search to one room. The name and category lookups return
 * the earliest registered match, and the random lookup returns any match.
 */
using System.Collections.Generic;
using Magic.RoomEditor;

/// <summary>
/// The registered in-game targets, found by name or category, and when asked only in a room.
/// </summary>
public class InGamePositionTargetManager : SingletonMagic<InGamePositionTargetManager>
{
    private static readonly List<InGamePositionTarget> targets = new List<InGamePositionTarget>();

    public static void Register(InGamePositionTarget target)
    {
        // The engine's null check rejects destroyed targets as well as null, and Contains keeps
        // one entry per target.
        if (target && !targets.Contains(target))
            targets.Add(target);
    }

    public static void Unregister(InGamePositionTarget target)
    {
        targets.Remove(target);
    }

    public static bool IsRegistered(InGamePositionTarget target)
    {
        return targets.Contains(target);
    }

    /// <summary>
    /// Forgets every target, as their level is unloaded.
    /// </summary>
    public static void Clear()
    {
        targets.Clear();
    }

    public InGamePositionTarget GetTargetByName(string targetName, bool inRoom = false, RoomData room = null)
    {
        List<InGamePositionTarget> found = Find(target => target.targetName == targetName, inRoom, room);
        return found.Count > 0 ? found[0] : null;
    }

    public InGamePositionTarget GetTargetByCategory(string category, bool inRoom = false, RoomData room = null)
    {
        List<InGamePositionTarget> found = Find(target => target.category == category, inRoom, room);
        return found.Count > 0 ? found[0] : null;
    }

    public InGamePositionTarget GetRandomTargetByCategory(string category, bool inRoom = false, RoomData room = null)
    {
        List<InGamePositionTarget> found = Find(target => target.category == category, inRoom, room);
        // Range with ints excludes the upper bound, so 3 matches give an index of 0, 1 or 2.
        return found.Count > 0 ? found[UnityEngine.Random.Range(0, found.Count)] : null;
    }

    private static List<InGamePositionTarget> Find(System.Predicate<InGamePositionTarget> match, bool inRoom, RoomData room)
    {
        // Destroyed targets compare equal to null in the engine, so they are purged here before
        // matching.
        targets.RemoveAll(target => target == null);
        // With inRoom false, or room null, the room test passes for every target.
        return targets.FindAll(target => match(target) && (!inRoom || room == null || target.Room == room));
    }
}
