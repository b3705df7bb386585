/*
 * Shows one digit of the soul counter and can animate it by flashing random digits before settling
 * on the final one. SoulCounterUI drives one instance per digit position.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class SoulCounterNumberUI : MonoBehaviour
{
    public TextMeshProUGUI counterNumber;
    /// <summary>
    /// Stays -1 until a digit has been shown. The roll uses it to avoid showing the same digit
    /// twice in a row.
    /// </summary>
    int currentNumber = -1;
    
    public void LaunchRollAnim(int endNumber, float rollTime, float updateNumberStep)
    {
        StartCoroutine(RollAndSetNumber(endNumber, rollTime, updateNumberStep));
    }

    public void SetNumber(int number)
    {
        // -1 blanks the text and leaves currentNumber unchanged.
        if(number != -1)
        {
            counterNumber.SetText(number.ToString());
            currentNumber = number;
        }
        else
        {
            counterNumber.SetText("");
        }
    }
    
    /// <summary>
    /// Takes about rollTime divided by updateNumberStep steps, so 1.5 and 0.1 give 15 random digits
    /// before endNumber. Elapsed time is summed from the step length rather than measured.
    /// </summary>
    IEnumerator RollAndSetNumber(int endNumber, float rollTime, float updateNumberStep)
    {
        float elapsedTime = 0;
        
        while (elapsedTime < rollTime)
        {
            int randNumber;
            // Redraws until the digit differs from the one shown, which SetNumber keeps current.
            do randNumber = Random.Range(0, 9);
            while (randNumber == currentNumber);
            
            SetNumber(randNumber);

            yield return new WaitForSeconds(updateNumberStep);

            elapsedTime += updateNumberStep;
        }
        
        SetNumber(endNumber);
    }
}
