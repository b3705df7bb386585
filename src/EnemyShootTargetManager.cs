using UnityEngine;

/// <summary>
/// Aims at the nearest player within range. Each physics step it saves that player's centre,
/// which stays as it was while no player is in range.
/// </summary>
public class EnemyShootTargetManager : BasicShootTargetManager, IOnFixedUpdate
{
    public float range = 12f;

    private Vector2 lastSavedPosition;
    private bool hasSavedPosition;

    public void OnFixedUpdate()
    {
        SaveNearestPlayerPosition();
    }

    public Vector2 GetLastSavePositionOfNearestPlayer()
    {
        if (!hasSavedPosition)
            SaveNearestPlayerPosition();
        return lastSavedPosition;
    }

    /// <summary>
    /// Saves the centre of the nearest visible living player within range; false when there is none.
    /// </summary>
    public bool SaveNearestPlayerPosition()
    {
        Vector2 origin = controller.transform.position;
        float bestDistance = range;
        bool found = false;
        foreach (UserControllableSimple player in PlayerSpawner.SpawnedPlayers)
        {
            if (player == null || !player.isActiveAndEnabled || player.InvisibleFromEnemies
                || (player.healthManager != null && player.healthManager.IsDead))
                continue;
            Vector2 center = player.movementHandler ? (Vector2)player.movementHandler.GetControllerCenter() : (Vector2)player.controller.transform.position;
            float distance = Vector2.Distance(origin, center);
            if (distance <= bestDistance)
            {
                bestDistance = distance;
                lastSavedPosition = center;
                found = true;
            }
        }
        hasSavedPosition |= found;
        return found;
    }

    public override Vector2 GetNextDirection(ProjectileAttackData data)
    {
        SaveNearestPlayerPosition();
        return base.GetNextDirection(data);
    }

    public override Vector2 GetWeaponDirection()
    {
        if (!hasSavedPosition)
            return base.GetWeaponDirection();
        Vector3 from = weaponPivot ? weaponPivot.position : controller.transform.position;
        return (lastSavedPosition - (Vector2)from).normalized;
    }
}
