/*
 * Animation event hook that tells the door teleporter to show the real player.
 */
using UnityEngine;

public class FakePlayer_SpecialTeleporterEventHandler : AnimationEventHandler
{
	public GPEDoorTeleporter teleporter;

	public void SpawnRealPlayer()
	{
		teleporter.ShowPlayer();
	}
}
