using System.Collections.Generic;
using Magic.GPE.Link;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The camera part of a boss room: the trigger that draws the game camera toward the boss
    /// while the fight is on, and the zone whose link switches it; the first scene's camera parts.
    /// </summary>
    public static class WorldCamera
    {
        /// <summary>A boss camera influence toward point, switched by the room's activable events.</summary>
        public static BossInfluenceCamOnTrigger BossInfluence(Vector3 point, float weight)
        {
            GameObject root = new GameObject("BossInfluenceCam");
            root.AddComponent<MagicCustomController>();
            GameObject target = new GameObject("InfluenceTarget");
            target.transform.SetParent(root.transform);
            target.transform.position = point;
            BossInfluenceCamOnTrigger trigger = root.AddComponent<BossInfluenceCamOnTrigger>();
            trigger.influence = new InfluenceTarget { influenceTarget = target.transform, influence = weight };
            return trigger;
        }

        /// <summary>
        /// A camera zone: an area watched for enemies, linked to the camera influence, which it
        /// switches once the area has been clear of enemies for a second.
        /// </summary>
        public static CheckEnemyInTrigger Zone(Vector3 center, Vector2 size, BossInfluenceCamOnTrigger influence)
        {
            GameObject area = new GameObject("CameraZone", typeof(BoxCollider2D));
            area.SetActive(false);
            area.transform.position = center;
            BoxCollider2D zone = area.GetComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = size;
            CollidingEnumerator colliding = area.AddComponent<CollidingEnumerator>();
            colliding.controllerTypes.Add("Enemy");
            CheckEnemyInTrigger check = area.AddComponent<CheckEnemyInTrigger>();
            check.collidingCol = colliding;
            influence.transform.SetParent(area.transform, true);
            LevelLink link = area.AddComponent<LevelLink>();
            link.sender = check;
            link.receivers = new List<MonoBehaviour> { influence };
            area.SetActive(true);
            return check;
        }

        /// <summary>
        /// What the first scene's cameras hold besides the follow camera: the switching between the
        /// game's and the cinematics' cameras on the player camera, and on the main camera its brain, its clip
        /// planes kept at world depths (from the foreground on), with the particles' camera under it.
        /// </summary>
        public static void AddToCameras(GameObject camera, GameObject playerCamera)
        {
            playerCamera.AddComponent<CameraSwitching>();
            // The brain moves the main camera to a live virtual camera, such as an arena's frame.
            camera.AddComponent<Cinemachine.CinemachineBrain>();
            CameraWorldClipPlanes planes = camera.AddComponent<CameraWorldClipPlanes>();
            planes.particulesCam = WorldMore.Child("ParticlesCamera", camera).transform;
            planes.clipPlaneWorldSpaces = new[]
            {
                new CameraWorldClipPlanes.ClipPlaneWorldSpace { camera = camera.GetComponent<Camera>(), near = planes.foreground, far = 100f },
            };
        }
    }
}
