/*
 * Called after a cinematic to activate the boss object and swap the Animator controller on graph.
 * It also moves the first player and the controller held by refBoss to their marker positions.
 */
using MagicUI;
using UnityEngine;

public class SpawnFakeBossAfterCine : MonoBehaviour
{
    public GameObject boss;
    public GameObject playerPosition;
    public GameObject graph;
    public GameObject bossPosition;
    public RuntimeAnimatorController AnimatorOverride;
    public TimelineControllerStateSignal refBoss;
    public bool playerFacingBoss = true;

    public void SpawnFakeBoss()
    {
        boss.SetActive(true);
        graph.GetComponent<Animator>().runtimeAnimatorController = AnimatorOverride;
        if (PlayerSpawner.GetFirstPlayer() != null)
        {
            PlayerSpawner.GetFirstPlayer().controller.transform.position = playerPosition.transform.position;
        }
        // Flips the player to face a boss marker on its left. The check uses the player object's
        // transform, read after the controller was moved.
        if(playerFacingBoss && PlayerSpawner.GetFirstPlayer() != null && bossPosition.transform.position.x < PlayerSpawner.GetFirstPlayer().transform.position.x)
        {
            PlayerSpawner.GetFirstPlayer().uturnHandler.FlipCharacter(true);
        }
        refBoss.controller.transform.position = bossPosition.transform.position;
    }
}
