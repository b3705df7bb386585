using UnityEngine;

namespace Host
{
    /// <summary>
    /// A level's damage zone as its prefab holds it: a trigger that turns the zone on when the
    /// player enters it, and the zone's fight collider with its attack VFX, on for a while after
    /// a start delay, then off for a cooldown.
    /// </summary>
    public static class FightZone
    {
        /// <summary>A zone hitting the controllers of the target type, its hits running onHit on them.</summary>
        public static ActivatableFightCollider Build(Vector3 position, float damage, float startDelay, float timeStaysActive, float cooldown, string target, params GameAction[] onHit)
        {
            GameObject root = new GameObject("FightZone");
            root.SetActive(false);
            root.transform.position = position;
            MagicCustomController controller = root.AddComponent<MagicCustomController>();
            controller.controllerType = "GPE";
            // A fight component for the collider to hit with; the zone itself never attacks.
            ClassicFightComponent fight = root.AddComponent<ClassicFightComponent>();
            fight.allAttackSetGroups = ScriptableObject.CreateInstance<ASG_Group>();
            fight.allAttackSetGroups.allData.SetDefaultData(ScriptableObject.CreateInstance<AttackSetGroup>());
            fight.AdditionnalOnApplyDamageActions.AddRange(onHit);

            BoxCollider2D detector = root.AddComponent<BoxCollider2D>();
            detector.isTrigger = true;
            detector.size = new Vector2(4f, 2f);
            detector.offset = new Vector2(0f, 1f);
            root.AddComponent<TriggerPlayerDetectActivatorBehaviour>().detector = detector;

            GameObject cols = new GameObject("FightCollider");
            cols.transform.SetParent(root.transform, false);
            FightCollider fightCol = cols.AddComponent<FightCollider>();
            FightColliderData colData = ScriptableObject.CreateInstance<FightColliderData>();
            colData.targetControllerTypes.Add(target);
            colData.hitCooldown = 1f;
            fightCol.allData.SetDefaultData(colData);
            fightCol.CurrentDamage = damage;
            BoxCollider2D box = cols.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = detector.size;
            box.offset = detector.offset;
            fightCol.atkCols.Add(box);
            cols.SetActive(false);
            GameObject vfx = new GameObject("AttackVFX");
            vfx.transform.SetParent(root.transform, false);
            vfx.SetActive(false);

            ActivatableFightCollider zone = root.AddComponent<ActivatableFightCollider>();
            zone.fightColliderGO = cols;
            zone.attackVFX = vfx;
            zone.data = ScriptableObject.CreateInstance<ActivatableFightColliderData>();
            zone.data.startDelay = startDelay;
            zone.data.timeStaysActive = timeStaysActive;
            zone.data.cooldownTime = cooldown;
            root.SetActive(true);
            return zone;
        }
    }
}
