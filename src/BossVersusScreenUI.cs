/*
 * Drives an Animator that highlights the left speaker, the right speaker or both on a versus
 * screen, using trigger hashes computed once in Awake. HightlightCharacter clears all three
 * triggers before setting one, so a trigger queued by an earlier call cannot fire after a newer
 * choice. Any exception is logged against this component instead of being thrown to the caller.
 */
using Magic.Helpers;
using UnityEngine;

public class BossVersusScreenUI : MonoBehaviour
{
    public string leftTrigger = "Left";
    public string rightTrigger = "Right";
    public string bothTrigger = "Both";

    public Animator versusTalkAnimator;

    /// <summary>
    /// Hashes of the trigger names, filled in Awake; changing the string fields after Awake has no
    /// effect.
    /// </summary>
    int leftTriggerIndex;
    int rightTriggerIndex;
    int bothTriggerIndex;

    public void Awake()
    {
        leftTriggerIndex = Animator.StringToHash(leftTrigger);
        rightTriggerIndex = Animator.StringToHash(rightTrigger);
        bothTriggerIndex = Animator.StringToHash(bothTrigger);
    }

    public void HightlightCharacter(DA_TimelineDialogBehaviour.CharacterToHighlight character)
    {
        try
        {
            // All three triggers are cleared first so that only the newly chosen one stays
            // pending.
            versusTalkAnimator.ResetTrigger(leftTriggerIndex);
            versusTalkAnimator.ResetTrigger(rightTriggerIndex);
            versusTalkAnimator.ResetTrigger(bothTriggerIndex);
            switch (character)
            {
                // A value outside Left, Right and Both leaves every trigger cleared and sets none.
                default: return;
                case DA_TimelineDialogBehaviour.CharacterToHighlight.Left:
                    versusTalkAnimator.SetTrigger(leftTriggerIndex);
                    break;
                case DA_TimelineDialogBehaviour.CharacterToHighlight.Right:
                    versusTalkAnimator.SetTrigger(rightTriggerIndex);
                    break;
                case DA_TimelineDialogBehaviour.CharacterToHighlight.Both:
                    versusTalkAnimator.SetTrigger(bothTriggerIndex);
                    break;
            }

        }
        catch (System.Exception e)
        {
            MagicDebug.DebugLogException(e, this);
        }
    }
}
