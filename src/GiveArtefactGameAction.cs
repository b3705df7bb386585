/*
 * Game action that increments the artefact count in saved artefact data slot 0, and does nothing
 * when no data exists.
 */
using Magic;
using UnityEngine;

public class GiveArtefactGameAction : GameAction
{
    public override void Action(MonoBehaviour actionCaller)
    {
        DeathApPlayerData.ArtefactsData artefactsData = DeathApPlayerData.Instance.GetArtefactData(0);
        if (artefactsData != null)
        {
            artefactsData.artefactAmount++;
        }
    }
}
