/*
 * Counts display requests so the black bars appear on the first DisplayUI and hide only when every
 * DisplayUI has a matching HideUI.
 */
using Magic.UI;

public class CinematicBlackBarUI : UIModule
{

    int displayCount = 0;
    public override void DisplayUI(bool instant = true)
    {
        if (displayCount == 0)
            base.DisplayUI(instant);
        displayCount++;
    }

    public override void HideUI(bool instant = true)
    {
        displayCount--;
        if (displayCount <= 0)
        {
            displayCount = 0;
            base.HideUI(instant);
        }
    }

    /// <summary>
    /// Disabling resets the count, so the next DisplayUI shows the bars again.
    /// </summary>
    public void OnDisable()
    {
        displayCount = 0;
    }



}
