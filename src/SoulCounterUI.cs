/*
 * Shows the manager's counter value as a row of digits and rolls the digits that change. Unless
 * the counter is DISABLED, OnEnable draws the value without animation and subscribes to the count
 * event; a DISABLED counter has its digits blanked. Each change formats the value to nine
 * zero-padded digits and compares it with the previously shown string. The configured actions then
 * run whenever the value is at or above maxValue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoulCounterUI : MonoBehaviour
{
    /// <summary>
    /// Only affects animated updates, since the initial draw always sets every digit.
    /// </summary>
    public bool rerollOnlyChangedNumbers = true;
    public float deltaBetweenReroll = 0.2f;
    public float updateNumberStep = 0.1f;
    public float rollTime = 1.5f;

    public int maxValue = 999999999;
    /// <summary>
    /// Run on every change that leaves the value at or above maxValue, not just the first one.
    /// </summary>
    public GameAction[] onMaxCounter;
    
    public List<SoulCounterNumberUI> counterNumbers = new List<SoulCounterNumberUI>();

    /// <summary>
    /// Compared position by position with the new value to find changed digits.
    /// </summary>
    string lastNumber = "000000000";
    
    void OnEnable()
    {
        switch (SoulCounterManager.singleton.save.soulCounterState)
        {
            case SoulCounterManager.EState.DISABLED:
                // Set - au cas ou on etait frozen (donc bloqué en current number e.g : 987)
                foreach (SoulCounterNumberUI soulCounterNumber in counterNumbers)
                    soulCounterNumber.SetNumber(-1);
                break;
            case SoulCounterManager.EState.FROZEN:
            case SoulCounterManager.EState.RUNNING: // Allow to display values even if it doesnt count
                // Set
                StartCoroutine(UpdateCounterNumber(false));
                
                // Subscribing only outside DISABLED keeps a disabled counter's display blank.
                SoulCounterManager.singleton.OnCurrentCountChanged += OnCounterChanged;
                break;
        }
    }
    
    /// <summary>
    /// Also runs after a DISABLED enable, where nothing was added. Removing an absent handler from
    /// a delegate does nothing.
    /// </summary>
    void OnDisable()
    {
        // UnRegister event
        SoulCounterManager.singleton.OnCurrentCountChanged -= OnCounterChanged;
    }

    /// Called by soulCounterManager event
    void OnCounterChanged(int beforeValue, int newValue)
    {
        // Start rerolling the counter numbers
        StartCoroutine(UpdateCounterNumber(true));

        // Reads the saved value rather than newValue. They are the same number, because the event
        // is raised after the value is stored.
        if (SoulCounterManager.singleton.save.soulCounterValue >= maxValue)
        {
            onMaxCounter?.Execute(this);
        }
    }

    IEnumerator UpdateCounterNumber(bool withAnim)
    {
        // Zero-pads to nine characters, so 1234 becomes "000001234". counterNumbers[i] shows
        // character i, so index 0 is the leftmost digit.
        string currentCount = string.Format("{0:000000000}", SoulCounterManager.singleton.save.soulCounterValue);
        
        // Walks from the last index down, so animated rolls start at the rightmost digit and each
        // next one starts deltaBetweenReroll later. Going from 000001234 to 000001240 rolls only
        // positions 7 and 8.
        for (int i = counterNumbers.Count -1; i >= 0 ; i--)
        {
            // On update juste les nombres qui ont changé ( on economise des calculs )
            if (withAnim && rerollOnlyChangedNumbers && currentCount[i] == lastNumber[i])
                continue;
            
            // Turns the digit character into its number, for example '7' into 7.
            int currentNumber = (int) char.GetNumericValue(currentCount[i]);
           
            if (withAnim)
            {
                counterNumbers[i].LaunchRollAnim(currentNumber, rollTime, updateNumberStep);
                yield return new WaitForSeconds(deltaBetweenReroll);
            }
            else
            {
                counterNumbers[i].SetNumber(currentNumber);
            }
        }

        // Set only after all staggered rolls have started, so a change arriving meanwhile is
        // compared against the older string.
        lastNumber = currentCount;
    }
}
