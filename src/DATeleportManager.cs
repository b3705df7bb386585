/*
 * Adds to the base teleport so the first player's attached book moves to the same point and the
 * camera jumps above the target by verticalOffset. For example, with the default 15, pos (10, 0)
 * puts the camera at (10, 15).
 */
using UnityEngine;

public class DATeleportManager : TeleporterManager
{
    public Vector2 nathaliePos;
    public float verticalOffset = 15f;

    protected override void DoTeleport(Vector2 pos)
    {
        base.DoTeleport(pos);

        BookHolder bookHolder = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<BookHolder>(ref bookHolder)
            && bookHolder.AttachedBook)
        {
            bookHolder.AttachedBook.controller.transform.position = pos;
        }

        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.TeleportCamTo(pos + Vector2.up * verticalOffset);
    }

    public void TeleportToNathalie()
    {
        // Sends the player to the position set in the inspector field, through the same overridden
        // DoTeleport.
        var nathaliePos = this.nathaliePos;
        DoTeleport(nathaliePos);
    }
}
