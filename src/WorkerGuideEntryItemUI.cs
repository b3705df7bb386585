/*
 * A list row for one guide entry. Init binds the entry and the parent guide UI. An unlocked entry
 * shows its title, plays New if not yet seen and enables the button. A locked entry shows the lock
 * term, plays Lock and disables the button. Reset drops the entry binding so the row can be
 * reused.
 */
using I2.Loc;
using Magic;
using Magic.Helpers;
using Magic.UI;
using UnityEngine;
using UnityEngine.UI;

public class WorkerGuideEntryItemUI : MonoBehaviour
{
    public WorkerGuideUI mainUI { get; set; }
    public WorkerGuideEntriesData.WorkerGuideEntry associatedEntry { get; set; }

    public Localize text;
    public Animator animator;
    public UnityEngine.UI.Button button;
    public UnityEngine.RectTransform rectTransform;

    [I2Term]
    public string lockEntryTerm;

    public void SelectItem( bool instant)
    {
        // The Select trigger fires only when mainUI is set and SelectEntry accepts this row, so a
        // refused selection leaves the animation as it was.
        if(mainUI != null &&mainUI.SelectEntry(this, instant))
        {
            // Both triggers are cleared first, so a trigger still pending from an earlier click
            // cannot fire after this one.
            animator.ResetTrigger("Select");
            animator.ResetTrigger("Unselect");
            animator.SetTrigger("Select");
        }
    }

    public void UnSelect()
    {
        animator.ResetTrigger("Select");
        animator.ResetTrigger("Unselect");
        animator.SetTrigger("Unselect");
    }

    /// <summary>
    /// Init WorkerGuideEntryItemUI with an data entry.
    /// </summary>
    /// <param name="workerGuideEntry"></param>
    /// <param name="workerGuideUI"></param>
    public void Init(WorkerGuideEntriesData.WorkerGuideEntry workerGuideEntry, WorkerGuideUI workerGuideUI)
    {
        associatedEntry = workerGuideEntry;
        mainUI = workerGuideUI;
        // A locked entry never exposes its real title; the lock term stands in its place.
        bool unlock = associatedEntry.IsUnlock();
        if ( unlock )
        {
            text.Term = associatedEntry.IGEntryTitle;
            if( !associatedEntry.AlreadySeen )
            {
                animator.Play("New");
            }
            button.interactable = true;

        }
        else
        {
            text.Term = lockEntryTerm; 
            animator.Play("Lock");
            button.interactable = false; 
        }
    }

    /// <summary>
    /// Reset WorkerGuideEntryItemUI for reuse purpose.
    /// </summary>
    public void Reset()
    {
        associatedEntry = null;
    }
}
