using System;
using UnityEngine;

/// <summary>
/// Hands the engine's trigger messages of its collider on to whoever listens.
/// </summary>
public class TriggerListener : MonoBehaviour
{
    public Action<Collider2D> OnTriggerEnter;

    private void OnTriggerEnter2D(Collider2D other)
    {
        OnTriggerEnter?.Invoke(other);
    }
}
