/*
 * Exposes the safe's EffectiveSpawn as a parameterless method, and finds the safe among the
 * controller's children when it is unassigned.
 */
using Magic;

public class ArtefactSafeTimingHelper : MagicBehavior
{
  public ArtefactSafeBehaviour safeBehaviour;

  protected override void LinkAllDependencies()
  {
    if (safeBehaviour == null)
    {
      safeBehaviour = controller.GetComponentInChildren<ArtefactSafeBehaviour>();
    }
  }

  public void SpawnArtefact()
  {
    safeBehaviour.EffectiveSpawn();
  }
}
