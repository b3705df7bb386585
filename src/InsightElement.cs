/*
 * A timed popup panel that hides itself. DisplayUI restarts the countdown from displayDuration,
 * shows the input hint only when linkToGuideEntry is set and runs the display actions. Update
 * counts the timer down each frame and calls HideUI once it reaches zero. HideUI sets isClosing,
 * which stops the countdown, and then runs the hide actions.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Magic.UI;
using Magic.Helpers;
using I2.Loc;

public class InsightElement : UIModule
{
    public Localize titleText;
    public Localize descriptionText;
    public GameObject inputUI;
    public GameAction[] onDisplayAction;
    public GameAction[] onHideAction;

    public bool linkToGuideEntry = true;
    public float displayDuration = 3f;
    private float displayTimer;

    private bool isClosing = false;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);
        displayTimer = displayDuration;
        isClosing = false;
        if (inputUI != null)
        {
            inputUI.SetActive(linkToGuideEntry);
        }
        if (onDisplayAction != null)
        {
            onDisplayAction.Execute(this);
        }
    }

    public override void HideUI(bool instant = true)
    {
        isClosing = true;
        base.HideUI(instant);

        if (onHideAction != null)
        {
            onHideAction.Execute(this);
        }
    }

    /// <summary>
    /// Update
    /// </summary>
    public void Update()
    {
        // isClosing stays true after a hide until the next DisplayUI, so a hidden panel does not
        // call HideUI again on every later frame.
        if (isClosing)
        {
            return;
        }

        if (displayTimer <= 0)
        {
            // With displayDuration 3 the timer starts at 3 and drops by each frame's delta, so the
            // panel hides about three seconds after display, animated rather than instant.
            HideUI(false);
        }
        else
        {
            displayTimer -= Time.deltaTime;
        }
    }
}
