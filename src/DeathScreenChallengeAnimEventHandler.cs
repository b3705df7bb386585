/*
 * Forwards the FinishChallengeDisplay animation event to the linked challenge UI, which starts its
 * counter fill. It does nothing if no challenge UI is set.
 */
using UnityEngine;

public class DeathScreenChallengeAnimEventHandler : AnimationEventHandler
{
	public DeathScreenChallengeUI challengeUI;

	public void FinishChallengeDisplay()
	{
		if ((bool)challengeUI)
		{
			challengeUI.FinishDisplay();
		}
	}
}
