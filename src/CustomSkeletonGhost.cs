using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trail of afterimages behind a character while ghostingEnabled: every spawnInterval seconds
/// it leaves a ghost where the character is, which fades out over ghostLifetime seconds.
/// </summary>
public class CustomSkeletonGhost : MonoBehaviour
{
    public struct Ghost
    {
        public Vector3 position;
        public Vector3 scale;
        public float spawnTime;
    }

    public bool ghostingEnabled;
    public float spawnInterval = 0.05f;
    public float ghostLifetime = 0.2f;

    private readonly List<Ghost> ghosts = new List<Ghost>();
    private float nextSpawnTime;

    public IReadOnlyList<Ghost> Ghosts => ghosts;

    private void Update()
    {
        float now = Time.time;
        ghosts.RemoveAll(ghost => now - ghost.spawnTime > ghostLifetime);
        if (ghostingEnabled && now >= nextSpawnTime)
        {
            ghosts.Add(new Ghost { position = transform.position, scale = transform.lossyScale, spawnTime = now });
            nextSpawnTime = now + spawnInterval;
        }
    }
}
