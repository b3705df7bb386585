using UnityEngine;

/// <summary>
/// The trail of afterimages behind a character, drawn while ghostingEnabled.
/// </summary>
public class CustomSkeletonGhost : MonoBehaviour
{
    public bool ghostingEnabled;
}
