/*
 * Formats a time in seconds into fixed char buffers without building strings: "H:MM:SS" goes into
 * timerText and two sub-second digits into milliTimerText.
 */
using TMPro;
using UnityEngine;

public class TimerUI : MonoBehaviour
{
	public TextMeshProUGUI timerText;
	public TextMeshProUGUI milliTimerText;

	private bool displayHours = true;
	private bool displayMilisec = true;

	/// <summary>
	/// Reused on every call, so updating the display allocates no new arrays.
	/// </summary>
	private char[] timerChar = new char[8];
    private char[] millSecTimerChar = new char[2];

    public void UpdateTimerText(float timer)
	{
		float timeLeft = timer;

		// Only one hour digit is shown (hours % 10). Under one hour, the first two chars are
		// spaces.
		int hours = displayHours ? (int)(timeLeft / 3600) : 0;
		if (hours > 0)
		{
			timerChar[0] = (char)('0' + (hours % 10));
			timerChar[1] = ':';
		}
		else
		{
			timerChar[0] = ' ';
			timerChar[1] = ' ';
		}

		timeLeft -= hours * 3600f;
		int minute = (int)(timeLeft / 60);
		// Example: 3725.5 s gives hours 1 with 125.5 left, minute 2 ("02") with 5.5 left, and
		// second 5 ("05"), so the main text is "1:02:05".
		timerChar[2] = (char)('0' + ((minute / 10) % 10));
		timerChar[3] = (char)('0' + ((minute % 10)));

		timerChar[4] = ':';

		timeLeft -= minute * 60f;
		int second = (int)(timeLeft);
		timerChar[5] = (char)('0' + ((second / 10) % 10));
		timerChar[6] = (char)('0' + ((second % 10)));

		// The fractional part becomes whole milliseconds, and the two shown digits are hundreds
		// and tens. For example, 0.5 gives 500, shown as "50".
		int milliSec = (int)(((timeLeft % 1) * 1000));
		millSecTimerChar[0] = (char)(displayMilisec ? ('0' + ((milliSec / 100) % 10)) : ' ');
		millSecTimerChar[1] = (char)(displayMilisec ? ('0' + ((milliSec % 100) / 10) % 10) : ' ');

		timerText.SetCharArray(timerChar);
		milliTimerText.SetCharArray(millSecTimerChar);
	}
}
