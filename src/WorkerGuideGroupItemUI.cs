/*
 * A list row for one guide group, built like the entry row. A group counts as unlocked when any of
 * its entries is, and the row records the result in IsLock. Selecting asks the parent to accept
 * the group before playing Select. Unselecting returns to New while the group still has unlocked
 * entries that have not been seen.
 */
using I2.Loc;
using Magic;
using Magic.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class WorkerGuideGroupItemUI : MonoBehaviour
{
    public WorkerGuideUI mainUI { get; set; }
    public WorkerGuideEntriesData.WorkerGuideGroup associatedGroup { get; set; }

    public Localize text;
    public Animator animator;
    public UnityEngine.UI.Button button;
    public bool IsLock{ get; private set; }

    [I2Term]
    public string lockGroupTerm;

    public void SelectItem()
    {
        if(mainUI != null &&mainUI.SelectGroup(this))
        {
            animator.ResetTrigger("Select");
            animator.ResetTrigger("Unselect");
            animator.SetTrigger("Select");
        }
    }

    public void UnSelect()
    {
        animator.ResetTrigger("Select");
        animator.ResetTrigger("Unselect");
        // A group with unseen unlocked entries goes back to the New state rather than playing
        // Unselect.
        if (associatedGroup.AsUnseenEntries())
        {
            animator.Play("New");
        }
        else
        {
            animator.SetTrigger("Unselect");
        }
    }

    public void Init(WorkerGuideEntriesData.WorkerGuideGroup workerGuideGroup, WorkerGuideUI workerGuideUI)
    {
        associatedGroup = workerGuideGroup;
        mainUI = workerGuideUI;
        // A group with no unlocked entries, including an empty group, is shown locked with its
        // button disabled.
        bool unlock = associatedGroup.AsUnlockEntries();
        if (unlock)
        {
            text.Term = associatedGroup.IGGroupName;
            if(associatedGroup.AsUnseenEntries() )
            {
                animator.Play("New");
            }
            button.interactable = true;
            IsLock = false;
        }
        else
        {
            text.Term = lockGroupTerm;
            animator.Play("Lock");
            button.interactable = false;
            IsLock = true;
        }
    }

    public void Reset()
    {
        associatedGroup = null;
    }
}
