using UnityEngine;

/// <summary>
/// Has no behavior; empty Start and Update.
/// </summary>
public class SpineDisabler : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
