/*
 * Room generation step that runs only in scenes whose names start with "A_". It moves each arena
 * controller's object onto its first start collider while keeping every child at its world
 * position. The target is the BoxCollider2D bounds centre when one exists, and otherwise the
 * collider object's transform position.
 */
using System.Collections.Generic;
using Magic.RoomEditor;
using UnityEngine;

public class CenterArenaGenerator : Magic.RoomEditor.RoomGenerator
{
    public override void Generate(RoomData roomData, EditorRoomData editorRoomData)
    {
        string currentSceneName = roomData.gameObject.scene.name;
        if (!currentSceneName.StartsWith("A_"))
        {
            return;
        }

        GPEArenaManager[] allArenaManagers = GameObject.FindObjectsOfType<GPEArenaManager>();

        foreach (GPEArenaManager arenaManager in allArenaManagers)
        {
            GPEArenaManager manager = arenaManager as GPEArenaManager;

            // Skipping arenas with no start colliders also keeps the StartColliders[0] reads below
            // in range.
            if (manager.StartColliders.Count == 0)
                continue;

            GameObject currentArenaGO = manager.controller.gameObject;

            BoxCollider2D startBox = manager.StartColliders[0].GetComponent<BoxCollider2D>();
            Vector3 colliderPos = startBox != null ? startBox.bounds.center : manager.StartColliders[0].transform.position;

            // Children move with their parent, so their world positions are saved before the move
            // and restored after it. Index i still matches because the child count does not change
            // between the two loops.
            List<Vector3> spawnPositions = new List<Vector3>();
            for (int i = 0; i < currentArenaGO.transform.childCount; i++)
            {
                spawnPositions.Add(currentArenaGO.transform.GetChild(i).position);
            }

            currentArenaGO.transform.position = colliderPos;

            for (int i = 0; i < currentArenaGO.transform.childCount; i++)
            {
                currentArenaGO.transform.GetChild(i).position = spawnPositions[i];
            }
        }
    }
}
