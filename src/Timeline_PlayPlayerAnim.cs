/*
 * Timeline hooks that drive the first player's visuals. One plays an animator state by name; the
 * other shows or hides the player's renderer, status VFX, emitted FX and any attached book's
 * renderer. Both do nothing when there is no first player.
 */
using MagicUI;
using UnityEngine;

public class Timeline_PlayPlayerAnim : MonoBehaviour
{
    public void PlayPlayerAnim(string anim)
    {
        if (PlayerSpawner.GetFirstPlayer() != null)
        {
            // Before Idle plays, DesiredSpeedX and Horizontal are set to zero, so the animator
            // reads no movement while in Idle.
            if(anim == "Idle")
            {
                PlayerSpawner.GetFirstPlayer().anim.SetFloat(Animator.StringToHash("DesiredSpeedX"), 0 );
                PlayerSpawner.GetFirstPlayer().anim.SetFloat(Animator.StringToHash("Horizontal"), 0);
            }
            PlayerSpawner.GetFirstPlayer().anim.PlayAnim(Animator.StringToHash(anim));
        }
    }
    public void DisplayPlayer(bool display)
    {
        if (PlayerSpawner.GetFirstPlayer() != null)
        {
            PlayerSpawner.GetFirstPlayer().anim.GetCurrentRendererObject().SetActive(display);
            StatusFeedbackHandler statusFeedback;
            // Each optional behavior is toggled only if the controller has it; the book also needs
            // an attached book.
            if(PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out statusFeedback))
            {
                statusFeedback.DisplayVFXFeedbacks(display);
            }
            FXEmitter emitter;
            if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<FXEmitter>(out emitter))
            {
                emitter.DisplayFX(display);
            }
            BookHolder bookHolder;
            if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<BookHolder>(out bookHolder) && bookHolder.AttachedBook)
            {
                bookHolder.AttachedBook.anim.GetCurrentRendererObject().SetActive(display);
            }
        }
    }
}
