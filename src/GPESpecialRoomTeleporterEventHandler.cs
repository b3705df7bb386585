/*
 * Animation-event receiver for a GPEDoorTeleporter. HideFakePlayer hides the departing fake player
 * and fake book, then starts the teleport. On the receiving door, StartLevel shows the fake player
 * again and plays its arrival animation.
 */
using Magic.Helpers;
using Magic.RoomEditor;
using UnityEngine;

public class GPESpecialRoomTeleporterEventHandler : AnimationEventHandler
{
    public GPEDoorTeleporter teleporter;

    // Function to hide the fake player at the end of the animation
    public void HideFakePlayer()
    {
        teleporter.fakePlayer.SetActive(false);
        // Disable fake book

        if (teleporter.fakeBook)
        {
            teleporter.fakeBook.SetActive(false);
        }


        teleporter.Teleport();
    }

    public void StartLevel() //Called in Animation
    {
        if (teleporter.IsReceivingTP)
        {
            teleporter.fakePlayer.SetActive(true);

            teleporter.fakePlayerAnimCtrl.PlayAnim(
                Animator.StringToHash
                    (teleporter.PlayerAnimToPlay)
                );

            // Renderers are hidden on this frame and turned back on next frame, so the fake player
            // is drawn only from the next frame, after the new animation has started.
            teleporter.fakePlayerAnimCtrl.DisableRenderersAndLock();
            MagicUtility.RunNextFrame(() =>
            {
                teleporter.fakePlayerAnimCtrl.EnableRendererAndUnlock();
            });

            teleporter.IsReceivingTP = false;
        }
    }
}
